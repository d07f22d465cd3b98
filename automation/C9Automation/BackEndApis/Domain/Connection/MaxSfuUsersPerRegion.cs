/*
 * Holds one nullable user limit for each of four fixed JSON keys, unlike the open dictionary used
 * in VirtualCircuitReferenceDataDto.
 */
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.Domain.Connection
{
    public class MaxSfuUsersPerRegion
    {
        [JsonProperty("use1")]
        public int? Use1 { get; set; }

        [JsonProperty("euc1")]
        public int? Euc1 { get; set; }

        [JsonProperty("apse1")]
        public int? Apse1 { get; set; }

        [JsonProperty("apse2")]
        public int? Apse2 { get; set; }
    }

}
