using Newtonsoft.Json;
using System.Collections.Generic;

namespace IXVEVO.RALSATO.V4.Ext.Lib
{
    /// <summary>
    /// The typed object of the decoded value from the Extension Client Registration Record (ecrd) "crdValue".
    /// </summary>
    public sealed class ClientInfoForStack
    {
        /// <summary>
        /// The Version of Client Info For Stack.
        /// </summary>
        [JsonProperty("Version")]
        public string Version { get; set; }

        /// <summary>
        /// The Stack-ProviderId Record of Client Info For Stack.
        /// </summary>
        [JsonProperty("Clients")]
        public List<ProviderStackId> ProviderStackIdList { get; set; }
    }
}
