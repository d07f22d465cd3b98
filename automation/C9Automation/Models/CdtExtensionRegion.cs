/*
 * Region value nested in an extension create request, mapped to the "regionId" and "regionName"
 * keys.
 */
using Newtonsoft.Json;

namespace C9Automation.Models
{
    public class CdtExtensionRegion
    {
        [JsonProperty("regionId")]
        public int RegionId { get; set; }

        [JsonProperty("regionName")]
        public string RegionName { get; set; }
    }
}
