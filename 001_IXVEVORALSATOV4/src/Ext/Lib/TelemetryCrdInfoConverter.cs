/*
 * Decodes a Base64 string of UTF-8 JSON into a ClientInfoForStack that lists provider, stack and
 * id records.
 */
using IXVEVO.OneDriver.Log4NetLogger;
using Newtonsoft.Json;
using System;
using System.Text;

namespace IXVEVO.RALSATO.V4.Ext.Lib
{
    /// <summary>
    /// This class Converts the ecrd values to be usable in telemetry.
    /// </summary>
    public class TelemetryCrdInfoConverter
    {
        public ClientInfoForStack ClientInfoForStack { get; set; } = new ClientInfoForStack();
        private static readonly Logger _Log = Logger.GetGeneralLogger();

        public TelemetryCrdInfoConverter(string encodedCrd)
        {
            try
            {
                // A null or malformed string, or invalid JSON, throws before the assignment, so
                // the catch only logs and the empty default object stays.
                var decodedString = Encoding.UTF8.GetString(Convert.FromBase64String(encodedCrd));
                ClientInfoForStack = JsonConvert.DeserializeObject<ClientInfoForStack>(decodedString);
            }
            catch (Exception e)
            {
                _Log.E("[Exception] TelemetryCrdInfoConverter -> " + e.Message);
            }
        }
    }
}
