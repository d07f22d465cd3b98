/*
 * Connection class for the ringdown and shoutdown types, with near and far party objects and a
 * legacy id; ConnectionConverter fills all three by hand.
 */
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.ManagementApi.Domain.Connection
{
    public class GroupConnection: VirtualCircuitConnection
    {
        [JsonProperty("nearEnd")]
        public GroupConnectionParty NearEnd { get; set; }

        [JsonProperty("farEnd")]
        public GroupConnectionParty FarEnd { get; set; }

        [JsonProperty("legacyId")]
        public string LegacyId { get; set; }
    }
}
