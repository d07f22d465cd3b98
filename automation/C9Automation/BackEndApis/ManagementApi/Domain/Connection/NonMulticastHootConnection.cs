/*
 * Connection class for the hoot type, with only a near party object, which ConnectionConverter
 * fills from the nearEnd key.
 */
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.ManagementApi.Domain.Connection
{
    public class NonMulticastHootConnection: VirtualCircuitConnection
    {
        [JsonProperty("nearEnd")]
        public NonMulticastHootConnectionParty NearEnd { get; set; }
    }
}
