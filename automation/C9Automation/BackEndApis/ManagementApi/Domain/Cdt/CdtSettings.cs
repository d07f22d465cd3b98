/*
 * Groups the dial-plan defaults with the per-extension list of cloud dial-tone settings.
 * ManagementExtensionsResponse carries it, and each entry of Extensions is read as a CdtExtension.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace C9Automation.BackEndApis.ManagementApi.Domain.Cdt
{
    public class CdtSettings
    {
        [JsonProperty("dialPlan")]
        public string DialPlan { get; set; }

        [JsonProperty("intrusionTone")]
        public bool? IntrusionTone { get; set; }

        /// <summary>
        /// Null when the key is absent; an empty JSON array gives an empty list.
        /// </summary>
        [JsonProperty("extensions")]
        public List<CdtExtension> Extensions { get; set; }

        [JsonProperty("defaultRingTone")]
        public string DefaultRingTone { get; set; }

        [JsonProperty("defaultRingCadence")]
        public string DefaultRingCadence { get; set; }

        /// <summary>
        /// The default volume is an int while each extension's RingVolume is a float; a missing key
        /// reads as 0.
        /// </summary>
        [JsonProperty("defaultRingVolume")]
        public int DefaultRingVolume { get; set; }

        [JsonProperty("defaultRemoteActiveFloat")]
        public bool? DefaultRemoteActiveFloat { get; set; }

        [JsonProperty("defaultHoldRecall")]
        public bool? DefaultHoldRecall { get; set; }
    }
}
