// Stands in for Hp.CdmTelemetry.TelemetrySender (the outside CDM telemetry uploader, not available here):
// POSTs the event JSON to the endpoint named by the TELEMETRY_SENDER_URL setting (environment variable),
// by default a listener on this machine (http://127.0.0.1:5080/telemetry/). Never a remote server.
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Hp.CdmTelemetry
{
    public class TelemetrySender
    {
        private const string DefaultEndpoint = "http://127.0.0.1:5080/telemetry/";

        /// <summary>
        /// Returns true on a 2xx reply. The credential goes in "x-api-key", or in a Basic
        /// Authorization header when useBasicAuth is set; the stack travels as a query value.
        /// </summary>
        public bool UploadData(string json, string credential, bool useBasicAuth, string stackType, string proxy)
        {
            try
            {
                string endpoint = Environment.GetEnvironmentVariable("TELEMETRY_SENDER_URL") ?? DefaultEndpoint;
                var request = (HttpWebRequest)WebRequest.Create(endpoint + "?stack=" + Uri.EscapeDataString(stackType ?? ""));
                request.Method = "POST";
                request.ContentType = "application/json";
                request.Proxy = null;
                if (useBasicAuth)
                {
                    request.Headers[HttpRequestHeader.Authorization] = "Basic " + credential;
                }
                else
                {
                    request.Headers["x-api-key"] = credential;
                }
                byte[] body = Encoding.UTF8.GetBytes(json ?? "");
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    return (int)response.StatusCode >= 200 && (int)response.StatusCode < 300;
                }
            }
            catch (WebException)
            {
                return false;
            }
        }
    }
}
