/*
 * Maps one extension record from the service's JSON, with each property bound to its camel-case
 * key through JsonProperty; CdtExtensionCreateResponse also nests it as Data. Properties typed
 * object accept whatever token the service sends, including null, so callers must inspect or cast
 * them. Int and bool properties stay 0 or false when a key is absent, but Newtonsoft.Json throws
 * on a JSON null for them. Timestamps are kept as strings.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace C9Automation.Models
{
    public class CdtExtensionDto
    {
        /// <summary>
        /// Typed object, so a string, a number or a JSON object all bind; a nested JSON object
        /// arrives as a JObject.
        /// </summary>
        [JsonProperty("notes")]
        public object Notes { get; set; }

        [JsonProperty("callForwardNoAnswerNumberOfRing")]
        public int CallForwardNoAnswerNumberOfRing { get; set; }

        [JsonProperty("displayName")]
        public string DisplayName { get; set; }

        [JsonProperty("enableThirdPartyVmail")]
        public bool EnableThirdPartyVmail { get; set; }

        [JsonProperty("meetingId")]
        public object MeetingId { get; set; }

        [JsonProperty("totalUsersAssigned")]
        public int TotalUsersAssigned { get; set; }

        [JsonProperty("noDisconnect")]
        public bool NoDisconnect { get; set; }

        [JsonProperty("serverHostname")]
        public object ServerHostname { get; set; }

        /// <summary>
        /// Kept as the raw string from the reply; parse it before comparing times.
        /// </summary>
        [JsonProperty("lastUpdated")]
        public string LastUpdated { get; set; }

        [JsonProperty("voicemailTargetNumber")]
        public object VoicemailTargetNumber { get; set; }

        [JsonProperty("registerExpires")]
        public int RegisterExpires { get; set; }

        [JsonProperty("speeddialTargetNumber")]
        public object SpeeddialTargetNumber { get; set; }

        /// <summary>
        /// Elements are object for the same reason as Notes. An empty JSON array gives an empty
        /// list, and an absent key leaves the property null.
        /// </summary>
        [JsonProperty("divertTargetList")]
        public List<object> DivertTargetList { get; set; }

        [JsonProperty("recordingOption")]
        public string RecordingOption { get; set; }

        [JsonProperty("directInwardDial")]
        public string DirectInwardDial { get; set; }

        [JsonProperty("divertAfterNumRings")]
        public int DivertAfterNumRings { get; set; }

        [JsonProperty("pbxId")]
        public int PbxId { get; set; }

        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("remoteUriUser")]
        public string RemoteUriUser { get; set; }

        [JsonProperty("enableEarlyMedia")]
        public bool EnableEarlyMedia { get; set; }

        [JsonProperty("callForwardBusyTarget")]
        public string CallForwardBusyTarget { get; set; }

        [JsonProperty("callForwardNotRegisteredTarget")]
        public string CallForwardNotRegisteredTarget { get; set; }

        [JsonProperty("noiseGate")]
        public int NoiseGate { get; set; }

        [JsonProperty("divertType")]
        public int DivertType { get; set; }

        [JsonProperty("enableSessionTimer")]
        public bool EnableSessionTimer { get; set; }

        [JsonProperty("cdtExtensionTypeId")]
        public int CdtExtensionTypeId { get; set; }

        /// <summary>
        /// Kept as a raw string, like LastUpdated.
        /// </summary>
        [JsonProperty("created")]
        public string Created { get; set; }

        [JsonProperty("enableCh")]
        public bool EnableCh { get; set; }

        [JsonProperty("monitor")]
        public bool Monitor { get; set; }

        [JsonProperty("failedUsers")]
        public object FailedUsers { get; set; }

        [JsonProperty("preRecordedAnnouncement")]
        public string PreRecordedAnnouncement { get; set; }

        /// <summary>
        /// Holds the credential exactly as the reply returns it.
        /// </summary>
        [JsonProperty("authPassword")]
        public string AuthPassword { get; set; }

        [JsonProperty("divertTarget")]
        public string DivertTarget { get; set; }

        [JsonProperty("callForwardNoAnswer")]
        public string CallForwardNoAnswer { get; set; }

        /// <summary>
        /// Typed int here, while configuration firm ids are long, so comparing the two needs a
        /// widening conversion.
        /// </summary>
        [JsonProperty("firmId")]
        public int FirmId { get; set; }

        [JsonProperty("localUriUser")]
        public string LocalUriUser { get; set; }

        [JsonProperty("serverHostnameLastUpdated")]
        public object ServerHostnameLastUpdated { get; set; }

        [JsonProperty("mapDivertTarget")]
        public object MapDivertTarget { get; set; }

        [JsonProperty("lineBehaviorId")]
        public int LineBehaviorId { get; set; }

        [JsonProperty("extensionNum")]
        public string ExtensionNum { get; set; }

        [JsonProperty("recordingOptionId")]
        public object RecordingOptionId { get; set; }

        [JsonProperty("passcode")]
        public object Passcode { get; set; }

        [JsonProperty("aec")]
        public int Aec { get; set; }

        [JsonProperty("lineAppearance")]
        public int LineAppearance { get; set; }
    }
}
