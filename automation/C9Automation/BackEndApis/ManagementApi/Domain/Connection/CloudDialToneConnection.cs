/*
 * Models a connection whose type text is "dialtone". ConnectionConverter builds it and copies each
 * of these properties by hand from the JSON key named in its attribute. The attribute keys and the
 * converter's switch cases must therefore change together.
 */
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.ManagementApi.Domain.Connection
{
    /// <summary>
    /// Inherits only connectionType and createdOn from Connection. The converter skips the
    /// virtual-circuit number, id and timestamp for this class, because it is not a
    /// VirtualCircuitConnection.
    /// </summary>
    public class CloudDialToneConnection : Connection
    {
        [JsonProperty("recordConnection")]
        public string RecordConnection { get; set; }

        [JsonProperty("displayName")]
        public string DisplayName { get; set; }

        /// <summary>
        /// Read as a nullable long, so a JSON null leaves it null.
        /// </summary>
        [JsonProperty("lineId")]
        public long? LineId { get; set; }

        [JsonProperty("extension")]
        public string Extension { get; set; }

        [JsonProperty("voicemailTargetNumber")]
        public string VoicemailTargetNumber { get; set; }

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

        /// <summary>
        /// Read as a non-null int by the converter.
        /// </summary>
        [JsonProperty("lineAppearance")]
        public int? LineAppearance { get; set; }

        [JsonProperty("region")]
        public string Region { get; set; }

        [JsonProperty("prerecordedAnnouncement")]
        public string PrerecordedAnnouncement { get; set; }

    }
}
