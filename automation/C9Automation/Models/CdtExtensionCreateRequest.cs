/*
 * Data shape for a create-extension request, written with Newtonsoft.Json so each property goes
 * out under the camel-case key in its JsonProperty attribute. It nests a CdtExtensionRegion object
 * under "region" and has no behavior of its own.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace C9Automation.Models
{
    public class CdtExtensionCreateRequest
    {
        [JsonProperty("extensionNum")]
        public string ExtensionNum { get; set; }
        [JsonProperty("displayName")]
        public string DisplayName { get; set; }
        [JsonProperty("divertTarget")]
        public string DivertTarget { get; set; }
        [JsonProperty("directInwardDial")]
        public string DirectInwardDial { get; set; }
        [JsonProperty("callForwardNoAnswer")]
        public string CallForwardNoAnswer { get; set; }
        [JsonProperty("callForwardBusyTarget")]
        public string CallForwardBusyTarget { get; set; }
        [JsonProperty("callForwardNotRegisteredTarget")]
        public string CallForwardNotRegisteredTarget { get; set; }
        [JsonProperty("lineAppearance")]
        public int LineAppearance { get; set; }
        [JsonProperty("pbxId")]
        public long PbxId { get; set; }
        [JsonProperty("firmId")]
        public string FirmId { get; set; }
        [JsonProperty("aec")]
        public int Aec { get; set; }
        [JsonProperty("noiseGate")]
        public int NoiseGate { get; set; }
        [JsonProperty("divertTargetList")]
        public List<string> DivertTargetList { get; set; }
        [JsonProperty("region")]
        public CdtExtensionRegion Region { get; set; }
        /// <summary>
        /// Nullable, so when left unset it is written as null under "recordingOptionId" under
        /// default Newtonsoft settings, not as 0 like the int fields above.
        /// </summary>
        [JsonProperty("recordingOptionId")]
        public int? RecordingOptionId { get; set; }
        [JsonProperty("preRecordedAnnouncement")]
        public string PreRecordedAnnouncement { get; set; }
    }
}
