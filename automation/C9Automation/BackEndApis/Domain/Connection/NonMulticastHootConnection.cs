/*
 * Describes a hoot connection: its identity, dial-in details, SFU settings, active time frame and
 * document metadata. It inherits recordingOptionId from ConnectionLevelRecording.
 * NonMulticastHootConnectionAndUsers extends it with a firm name and invited users, and
 * NonMulticastHootConnectionsSearchView carries a list of those. Every field is nullable, so a
 * partial JSON object still deserializes.
 */
using Newtonsoft.Json;
using System;

namespace C9Automation.BackEndApis.Domain.Connection
{
    public class NonMulticastHootConnection : ConnectionLevelRecording
    {
        [JsonProperty("firmId")]
        public long? FirmId { get; set; }

        [JsonProperty("vcId")]
        public int? VcId { get; set; }

        [JsonProperty("c9RefNum")]
        public string C9RefNum { get; set; }

        [JsonProperty("vcInstId")]
        public int? VcInstId { get; set; }

        [JsonProperty("vciButtonLabel")]
        public string VciButtonLabel { get; set; }

        [JsonProperty("globalMuteExcluded")]
        public bool? GlobalMuteExcluded { get; set; }

        [JsonProperty("createdBy")]
        public string CreatedBy { get; set; }

        [JsonProperty("provisionDate")]
        public DateTime? ProvisionDate { get; set; }

        [JsonProperty("lastUpdated")]
        public DateTime? LastUpdated { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("dialInEnabled")]
        public bool? DialInEnabled { get; set; }

        [JsonProperty("regionId")]
        public int? RegionId { get; set; }

        /// <summary>
        /// Nullable, so an absent mode stays null instead of taking the enum's default value.
        /// </summary>
        [JsonProperty("sfuModeType")]
        public Hoot.SfuMode? SfuModeType { get; set; }

        /// <summary>
        /// A nested object with fixed per-region keys, whereas VirtualCircuitReferenceDataDto reads
        /// the same JSON key into a string-to-int dictionary.
        /// </summary>
        [JsonProperty("maxSfuUsersPerRegion")]
        public MaxSfuUsersPerRegion MaxSfuUsersPerRegion { get; set; }

        [JsonProperty("meetingId")]
        public int? MeetingId { get; set; }

        [JsonProperty("passcode")]
        public int? Passcode { get; set; }

        [JsonProperty("directInwardDial")]
        public string DirectInwardDial { get; set; }

        [JsonProperty("activeTimeFrameEnabled")]
        public bool? ActiveTimeFrameEnabled { get; set; }

        /// <summary>
        /// days, startTime and endTime are kept as raw strings with no parsing or validation, so
        /// their format is whatever the server sends.
        /// </summary>
        [JsonProperty("days")]
        public string Days { get; set; }

        [JsonProperty("startTime")]
        public string StartTime { get; set; }

        [JsonProperty("endTime")]
        public string EndTime { get; set; }

        [JsonProperty("documentChangedEpochMillis")]
        public long? DocumentChangedEpochMillis { get; set; }

        /// <summary>
        /// The C# name spells Es while the JSON key keeps ES. ConnectionSearchViewWithType spells
        /// its property with ES, so code copying between the two types must match these names by
        /// hand.
        /// </summary>
        [JsonProperty("documentUpsertIntoLocalESEpochMillis")]
        public long? DocumentUpsertIntoLocalEsEpochMillis { get; set; }

        [JsonProperty("documentCreatorServiceName")]
        public string DocumentCreatorServiceName { get; set; }

        [JsonProperty("documentCreatorServiceVersion")]
        public string DocumentCreatorServiceVersion { get; set; }

        [JsonProperty("documentCreatorRequestUrl")]
        public string DocumentCreatorRequestUrl { get; set; }

        [JsonProperty("applicationTransactionId")]
        public string ApplicationTransactionId { get; set; }
    }
}
