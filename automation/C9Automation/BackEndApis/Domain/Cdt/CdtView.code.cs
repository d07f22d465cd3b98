/*
 * Describes a server entry with its identity, primary and secondary servers, proxy endpoints and
 * domain settings, and CdtPbxView extends it. Every member is nullable or a string, so an absent
 * field stays null.
 */
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.Domain.Cdt
{
    public class CdtView
    {
        [JsonProperty("id")]
        public long? Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("regionName")]
        public string RegionName { get; set; }

        [JsonProperty("server1")]
        public string Server1 { get; set; }
        [JsonProperty("server2")]
        public string Server2 { get; set; }
        [JsonProperty("vip")]
        public string Vip { get; set; }
        /// <summary>
        /// Host and port are separate members. The secondary proxy pair below mirrors them, and
        /// either pair can be set without the other.
        /// </summary>
        [JsonProperty("remoteProxyHost")]
        public string RemoteProxyHost { get; set; }
        [JsonProperty("remoteProxyPort")]
        public int? RemoteProxyPort { get; set; }
        [JsonProperty("multiDomain")]
        public bool? MultiDomain { get; set; }
        [JsonProperty("secondaryRemoteProxyHost")]
        public string SecondaryRemoteProxyHost { get; set; }
        [JsonProperty("secondaryRemoteProxyPort")]
        public int? SecondaryRemoteProxyPort { get; set; }
        [JsonProperty("domain")]
        public string Domain { get; set; }
    }
}
