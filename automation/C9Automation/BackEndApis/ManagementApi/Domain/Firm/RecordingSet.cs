/*
 * One switch per region for a connection kind. Each is nullable, so a region missing from the JSON
 * stays null; the last key is aamer.
 */
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.ManagementApi.Domain.Firm
{
    public class RecordingSet
    {
        [JsonProperty("apacSingapore")]
        public bool? ApacSingapore { get; set; }

        [JsonProperty("apacSydney")]
        public bool? ApacSydney { get; set; }
        
        [JsonProperty("emea")]
        public bool? Emea { get; set; }
        
        [JsonProperty("aamer")]
        public bool? Aamer { get; set; }
    }
}
