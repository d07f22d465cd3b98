/*
 * Holds one extension entry of the cloud dial-tone settings in its JSON shape. Each property maps
 * to the key named in its attribute, and most values are nullable, so a key missing from the JSON
 * stays null.
 */
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.ManagementApi.Domain.Cdt
{
    public class CdtExtension
    {
        [JsonProperty("extensionId")]
        public long? ExtensionId { get; set; }

        [JsonProperty("buttonLabel")]
        public string ButtonLabel { get; set; }

        [JsonProperty("primaryLine")]
        public bool? PrimaryLine { get; set; }

        [JsonProperty("oOutboundChannel")]
        public bool? OutboundChannel { get; set; }

        [JsonProperty("divert")]
        public bool? Divert { get; set; }

        [JsonProperty("divertTarget")]
        public string DivertTarget { get; set; }

        [JsonProperty("did")]
        public string Did { get; set; }

        [JsonProperty("ringTone")]
        public string RingTone { get; set; }

        [JsonProperty("ringCadence")]
        public string RingCadence { get; set; }

        /// <summary>
        /// Unlike the nullable flags, the volume is a plain float. A missing key reads as 0, and a
        /// new instance writes 0 unless the volume is set.
        /// </summary>
        [JsonProperty("ringVolume")]
        public float RingVolume { get; set; }

        [JsonProperty("remoteActiveFloat")]
        public bool? RemoteActiveFloat { get; set; }

        [JsonProperty("userHoldRecall")]
        public bool? UserHoldRecall { get; set; }

        [JsonProperty("teamHoldRecall")]
        public bool? TeamHoldRecall { get; set; }
    }
}
