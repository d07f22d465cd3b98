/*
 * Holds read-only server settings for intercom, connection approval, conference type and handset
 * neighbors; UserInfo compares CdtConferenceType with "Unsupervised".
 */
using Newtonsoft.Json;

namespace DrameNix.Common.Components.Gateway
{

    public class ReadOnlySettings
    {
        public bool DynamicIntercomEnabled { get; set; }
        [JsonProperty(PropertyName = "enableConnectionApproval")]
        public bool EnableConnectionApproval { get; set; }


        public string CdtConferenceType { get; set; }
        [JsonProperty(PropertyName = "disableNeighborsForHandsets")]
        public bool DisableNeighborsForHandsets { get; set; }
    }
}
