/*
 * Subclasses pass an app service name to the constructor, and each SendCommandAsync call opens a
 * new connection to that service in the companion package, sends a ValueSet holding the command
 * and the caller's key/value pairs, and flattens the reply into a string dictionary. IsSuccess and
 * IsTrue then read that dictionary. No connection is kept between calls, so the only shared state
 * is the service name and the logger.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using IXVEVO.OneDriver.Log4NetLogger;
using IXVEVO.UCDE.Shared;
using Windows.ApplicationModel.AppService;
using Windows.Foundation.Collections;

namespace IXVEVO.RALSATO.V4.Ext.Lib
{
    /// <summary>
    /// Sends commands to one app service of the companion app and turns each reply into text
    /// pairs ("Result", "Reason", "Value" and the AppServiceCommandKey keys).
    /// </summary>
    internal abstract class AppServiceInteroperBase
    {
        #region - Private member Variables
        protected Logger _Log = Logger.GetGeneralLogger();
        private readonly string _AppServiceName;
        #endregion

        #region - Constructor
        protected AppServiceInteroperBase(string appServiceName)
        {
            _AppServiceName = appServiceName;
        }
        #endregion

        #region - Protected method
        protected AppServiceConnection CreateConnection()
        {
            return new AppServiceConnection { AppServiceName = _AppServiceName, PackageFamilyName = UCDEConstants.HPSmartPackageFamillyName };
        }

        /// <summary>
        /// Sends the command with the given name/value pairs. A connection or delivery failure
        /// gives "Result" = "Failed" with the status as "Reason".
        /// </summary>
        protected async Task<Dictionary<string, string>> SendCommandAsync(string command, params object[] pairs)
        {
            ValueSet request = new ValueSet { { AppServiceCommandKey.Command, command } };
            // Pairs are read as alternating key and value, so an odd trailing element is skipped:
            // with three items, i=0 sends items 0 and 1, then 2+1<3 fails.
            for (int i = 0; i + 1 < pairs.Length; i += 2)
            {
                // Keys must be strings or the cast throws. A repeated key overwrites the earlier
                // value, and a key equal to the command key would replace the command. A null
                // value is stored as null.
                request[(string)pairs[i]] = pairs[i + 1]?.ToString();
            }

            Dictionary<string, string> result = new Dictionary<string, string>();
            // The connection is disposed after every call, so each command pays for a fresh open.
            using (AppServiceConnection connection = CreateConnection())
            {
                AppServiceConnectionStatus status = await connection.OpenAsync();
                // On a failed open no message is sent, and the reply holds only "Result" and
                // "Reason".
                if (status != AppServiceConnectionStatus.Success)
                {
                    result["Result"] = "Failed";
                    result["Reason"] = status.ToString();
                    _Log.E("[" + _AppServiceName + "] " + command + " - connection " + status);
                    return result;
                }

                AppServiceResponse response = await connection.SendMessageAsync(request);
                if (response.Status != AppServiceResponseStatus.Success)
                {
                    result["Result"] = "Failed";
                    result["Reason"] = response.Status.ToString();
                }
                else
                {
                    // The app's keys are copied verbatim. If the app sends no "Result" key,
                    // IsSuccess returns false even though delivery succeeded.
                    foreach (KeyValuePair<string, object> pair in response.Message)
                    {
                        result[pair.Key] = pair.Value?.ToString();
                    }
                }
            }
            // This logs null when the reply has no "Result".
            _Log.D("[" + _AppServiceName + "] " + command + " - Result : {0}", result.ContainsKey("Result") ? result["Result"] : null);
            return result;
        }

        protected static bool IsSuccess(Dictionary<string, string> reply)
        {
            string result;
            // The match is exact and case-sensitive, so "success" counts as a failure.
            return reply.TryGetValue("Result", out result) && result == "Success";
        }

        protected static bool IsTrue(Dictionary<string, string> reply, string key)
        {
            string value;
            bool flag;
            // A missing key or an unparseable value gives false. bool.TryParse ignores case and
            // surrounding whitespace, so "true" and " True " pass but "1" or "yes" do not.
            return reply.TryGetValue(key, out value) && bool.TryParse(value, out flag) && flag;
        }
        #endregion
    }
}
