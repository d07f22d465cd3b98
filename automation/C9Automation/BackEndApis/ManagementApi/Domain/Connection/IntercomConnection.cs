/*
 * Connection class for the intercom type, holding an intercom subtype string and one end object
 * that ConnectionConverter fills from the nearEnd key.
 */
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.ManagementApi.Domain.Connection
{
    public class IntercomConnection: VirtualCircuitConnection
    {
        [JsonProperty("intercomType")]
        public string IntercomType { get; set; }

        [JsonProperty("intercomEnd")]
        public IntercomEnd NearEnd { get; set; }
    }
}
