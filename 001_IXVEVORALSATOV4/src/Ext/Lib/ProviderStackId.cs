using Newtonsoft.Json;

namespace IXVEVO.RALSATO.V4.Ext.Lib
{
    /// <summary>
    /// The typed object of the decoded value from the Extension Client Registration Record (ecrd) "crdValue".
    /// </summary>
    public sealed class ProviderStackId
    {
        /// <summary>
        /// The Provider of Provider Stack Id.
        /// </summary>
        [JsonProperty("Provider")]
        public string Provider { get; set; }

        /// <summary>
        /// The Stack of Provider Stack Id.
        /// </summary>
        [JsonProperty("Stack")]
        public string Stack { get; set; }

        /// <summary>
        /// The Id of Provider Stack Id.
        /// </summary>
        [JsonProperty("Id")]
        public string Id { get; set; }
    }
}
