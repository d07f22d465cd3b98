/*
 * Holds extension settings exchanged as camel-case JSON, extending ConnectionLevelRecording with
 * divert, call-forward, registration and media options. Each field maps to an explicit JSON name,
 * so renaming a C# property leaves the wire format unchanged. Nullable members can carry JSON
 * null. The non-nullable ones, Id, LineAppearance, NoiseGate and Aec, stay 0 when their field is
 * absent, and a JSON null in any of them makes deserialization fail.
 */
using C9Automation.BackEndApis.Domain.Connection;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace C9Automation.BackEndApis.Domain.Cdt
{
    public class CdtExtension : ConnectionLevelRecording
    {
        /// <summary>
        /// Id is non-nullable, so a new instance serializes with id 0 until a value is assigned.
        /// </summary>
        [JsonProperty("id")]
        public long Id { get; set; }
        [JsonProperty("pbxId")]
        public long? PbxId { get; set; }
        [JsonProperty("firmId")]
        public long? FirmId { get; set; }
        [JsonProperty("extensionNum")]
        public string ExtensionNum { get; set; }
        [JsonProperty("directInwardDial")]
        public string DirectInwardDial { get; set; }
        [JsonProperty("displayName")]
        public string DisplayName { get; set; }
        [JsonProperty("voicemailTargetNumber")]
        public string VoicemailTargetNumber { get; set; }
        /// <summary>
        /// DivertType, like the other numeric codes in this class, is a bare int?. Its values are
        /// not mapped to an enum here.
        /// </summary>
        [JsonProperty("divertType")]
        public int? DivertType { get; set; }
        [JsonProperty("divertAfterNumRings")]
        public int? DivertAfterNumRings { get; set; }
        [JsonProperty("divertTarget")]
        public string DivertTarget { get; set; }
        [JsonProperty("localUriUser")]
        public string LocalUriUser { get; set; }
        [JsonProperty("authPassword")]
        public string AuthPassword { get; set; }
        [JsonProperty("lineBehaviorId")]
        public int? LineBehaviorId { get; set; }
        [JsonProperty("enableThirdPartyVmail")]
        public bool? EnableThirdPartyVmail { get; set; }
        [JsonProperty("enableEarlyMedia")]
        public bool? EnableEarlyMedia { get; set; }
        [JsonProperty("enableSessionTimer")]
        public bool? EnableSessionTimer { get; set; }
        [JsonProperty("registerExpires")]
        public int? RegisterExpires { get; set; }
        [JsonProperty("callForwardNoAnswer")]
        public string CallForwardNoAnswer { get; set; }
        [JsonProperty("callForwardNoAnswerNumberOfRing")]
        public int? CallForwardNoAnswerNumberOfRing { get; set; }
        [JsonProperty("callForwardBusyTarget")]
        public string CallForwardBusyTarget { get; set; }
        [JsonProperty("callForwardNotRegisteredTarget")]
        public string CallForwardNotRegisteredTarget { get; set; }
        /// <summary>
        /// Unlike the neighbouring int? settings, LineAppearance is sent as 0 rather than null when
        /// it is unset.
        /// </summary>
        [JsonProperty("lineAppearance")]
        public int LineAppearance { get; set; }
        [JsonProperty("enableCh")]
        public bool? EnableCh { get; set; }
        [JsonProperty("serverHostname")]
        public string ServerHostname { get; set; }
        /// <summary>
        /// The hostname and its update time are separate fields, and nothing in this class keeps
        /// them in step.
        /// </summary>
        [JsonProperty("serverHostnameLastUpdated")]
        public DateTime? ServerHostnameLastUpdated { get; set; }
        [JsonProperty("notes")]
        public string Notes { get; set; }
        [JsonProperty("lastUpdated")]
        public DateTime? LastUpdated { get; set; }
        [JsonProperty("monitor")]
        public bool? Monitor { get; set; }
        [JsonProperty("noDisconnect")]
        public bool? NoDisconnect { get; set; }
        [JsonProperty("remoteUriUser")]
        public string RemoteUriUser { get; set; }
        [JsonProperty("meetingId")]
        public int? MeetingId { get; set; }
        [JsonProperty("passcode")]
        public int? Passcode { get; set; }
        [JsonProperty("cdtExtensionTypeId")]
        public int? CdtExtensionTypeId { get; set; }
        [JsonProperty("speeddialTargetNumber")]
        public string SpeeddialTargetNumber { get; set; }
        /// <summary>
        /// The list starts empty, so a new instance serializes it as [] rather than null. When
        /// deserializing, Newtonsoft's default handling reuses this list and appends the JSON
        /// items, while a JSON null replaces it with null.
        /// </summary>
        [JsonProperty("divertTargetList")]
        public List<string> DivertTargetList { get; set; } = new List<string>();
        [JsonProperty("created")]
        public DateTime? Created { get; set; }
        [JsonProperty("mapDivertTarget")]
        public string MapDivertTarget { get; set; }
        [JsonProperty("preRecordedAnnouncement")]
        public string PreRecordedAnnouncement { get; set; }
        /// <summary>
        /// NoiseGate and Aec are non-nullable ints. An unset value is therefore sent as 0 and
        /// cannot be told apart from an explicit 0.
        /// </summary>
        [JsonProperty("noiseGate")]
        public int NoiseGate { get; set; }
        [JsonProperty("aec")]
        public int Aec { get; set; }
    }
}
