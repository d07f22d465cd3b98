/*
 * Maps a flat set of client settings from a JSON object, covering debugging, audio, secure
 * transport, STUN and TURN servers with their credentials, heartbeats, log batching and call
 * history limits. Every property is nullable, so a key absent from the JSON stays null and can be
 * told apart from an explicit false or zero. Durations and sizes are plain numbers whose units
 * appear only in the key names; nothing here converts them.
 */
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.Domain.User.UserPrefComponent
{
    public class Misc
    {
        /// <summary>
        /// Key casing varies, as in bugLogURI, soPrimarySSL and IgnoreSoftwareNetworkAdapter with
        /// its capital first letter, so keys must be copied exactly from the attribute strings
        /// rather than derived from property names.
        /// </summary>
        [JsonProperty("bugLogURI")]
        public string BugLogUri { get; set; }
        [JsonProperty("congestionControl")]
        public int? CongestionControl { get; set; }
        [JsonProperty("debug")]
        public bool? Debug { get; set; }
        [JsonProperty("debugLevel")]
        public int? DebugLevel { get; set; }
        [JsonProperty("disableChannelAgcForIntercom")]
        public bool? DisableChannelAgcForIntercom { get; set; }
        [JsonProperty("enable256Srtp")]
        public bool? Enable256Srtp { get; set; }
        [JsonProperty("enableDtls")]
        public bool? EnableDtls { get; set; }
        [JsonProperty("enableFirmLine")]
        public bool? EnableFirmLine { get; set; }
        [JsonProperty("enableForceWebsocket")]
        public bool? EnableForceWebsocket { get; set; }
        /// <summary>
        /// The JSON key is spelled enableLowLatancyLocalAudio while the property is spelled
        /// EnableLowLatencyLocalAudio. The key string is what binds, so renaming the property is
        /// harmless but changing the key breaks the mapping.
        /// </summary>
        [JsonProperty("enableLowLatancyLocalAudio")]
        public bool? EnableLowLatencyLocalAudio { get; set; }
        [JsonProperty("enablePbx")]
        public bool? EnablePbx { get; set; }
        [JsonProperty("enableRelayOpt")]
        public bool? EnableRelayOpt { get; set; }
        [JsonProperty("enableSecureTurn")]
        public bool? EnableSecureTurn { get; set; }
        [JsonProperty("globalMuteByGroup")]
        public bool? GlobalMuteByGroup { get; set; }
        [JsonProperty("iceDebug")]
        public string IceDebug { get; set; }
        [JsonProperty("IgnoreSoftwareNetworkAdapter")]
        public bool? IgnoreSoftwareNetworkAdapter { get; set; }
        [JsonProperty("jitterCapacity")]
        public int? JitterCapacity { get; set; }
        [JsonProperty("micBoostLevel")]
        public int? MicBoostLevel { get; set; }
        [JsonProperty("micBoostOverride")]
        public bool? MicBoostOverride { get; set; }
        [JsonProperty("qosIntervalRateSec")]
        public int? QosIntervalRateSec { get; set; }
        /// <summary>
        /// ForceStunHost is a flag and ForceStunHostname a string; they are separate keys, and
        /// nothing in this class requires the name when the flag is true.
        /// </summary>
        [JsonProperty("forceStunHost")]
        public bool? ForceStunHost { get; set; }
        [JsonProperty("forceStunHostname")]
        public string ForceStunHostname { get; set; }
        [JsonProperty("reloginTimeoutSec")]
        public int? ReloginTimeoutSec { get; set; }
        [JsonProperty("setWebsocketHeartbeatSec")]
        public int? SetWebsocketHeartbeatSec { get; set; }
        [JsonProperty("soPrimarySSL")]
        public string SoPrimarySsl { get; set; }
        [JsonProperty("soSecondarySSL")]
        public string SoSecondarySsl { get; set; }
        /// <summary>
        /// Each STUN and TURN server has primary and secondary entries, each held as three separate
        /// string keys for the server value, username and password, stored as received.
        /// </summary>
        [JsonProperty("stunPrimary")]
        public string StunPrimary { get; set; }
        [JsonProperty("stunPrimaryPassword")]
        public string StunPrimaryPassword { get; set; }
        [JsonProperty("stunPrimaryUsername")]
        public string StunPrimaryUsername { get; set; }
        [JsonProperty("stunSecondary")]
        public string StunSecondary { get; set; }
        [JsonProperty("stunSecondaryPassword")]
        public string StunSecondaryPassword { get; set; }
        [JsonProperty("stunSecondaryUsername")]
        public string StunSecondaryUsername { get; set; }
        [JsonProperty("turnPrimary")]
        public string TurnPrimary { get; set; }
        [JsonProperty("turnPrimaryPassword")]
        public string TurnPrimaryPassword { get; set; }
        [JsonProperty("turnPrimaryUsername")]
        public string TurnPrimaryUsername { get; set; }
        [JsonProperty("turnSecondary")]
        public string TurnSecondary { get; set; }
        [JsonProperty("turnSecondaryPassword")]
        public string TurnSecondaryPassword { get; set; }
        [JsonProperty("turnSecondaryUsername")]
        public string TurnSecondaryUsername { get; set; }
        [JsonProperty("useLowPriQ")]
        public bool? UseLowPriQ { get; set; }
        [JsonProperty("requireRtcpMux")]
        public bool? RequireRtcpMux { get; set; }
        [JsonProperty("ctiHeartBeatSecs")]
        public int? CtiHeartBeatSecs { get; set; }
        /// <summary>
        /// The two log batch limits are long rather than int, so values past 2,147,483,647 bytes or
        /// milliseconds deserialize without overflow.
        /// </summary>
        [JsonProperty("logBatchSizeInBytes")]
        public long? LogBatchSizeInBytes { get; set; }
        [JsonProperty("logBatchTimeMillis")]
        public long? LogBatchTimeMillis { get; set; }
        [JsonProperty("saveCallHistoryFrequencyMins")]
        public int? SaveCallHistoryFrequencyMins { get; set; }
        [JsonProperty("saveCallHistoryMaxDepth")]
        public int? SaveCallHistoryMaxDepth { get; set; }
    }
}
