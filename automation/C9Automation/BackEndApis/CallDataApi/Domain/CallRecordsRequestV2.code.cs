/*
 * Adds the target region, written by name through StringEnumConverter. SearchCallRecordsV2
 * overwrites it from configuration.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace C9Automation.BackEndApis.CallDataApi.Domain
{
    public class CallRecordsRequestV2: CallRecordsRequest
    {
        [JsonProperty("region")]
        [JsonConverter(typeof(StringEnumConverter))]
        public Regions Region { get; set; } 
    }
}
