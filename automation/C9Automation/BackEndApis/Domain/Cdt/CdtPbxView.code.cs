/*
 * Extends CdtView with the owning firm, the region id and the domain-active flag, all of them
 * nullable.
 */
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.Domain.Cdt
{
    public class CdtPbxView : CdtView
    {
        [JsonProperty("firmId")]
        public int? FirmId { get; set; }
        [JsonProperty("regionId")]
        public long? RegionId { get; set; }
        [JsonProperty("domainActive")]
        public bool? DomainActive { get; set; }
    }
}
