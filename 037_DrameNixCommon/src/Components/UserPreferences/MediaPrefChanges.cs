/*
 * Plain data classes for audio device, network, codec and miscellaneous settings, shaped for
 * Json.NET and holding no behaviour of their own. Explicit property names pin JSON keys where an
 * acronym keeps its capitals. Populate paired with DefaultValue means a key missing from the JSON
 * deserializes to the listed value instead of 0, false or null. Other code reads and writes the
 * properties directly.
 */
using Newtonsoft.Json;
using System.ComponentModel;


namespace DrameNix.Common.Components.UserPreferences
{
    /// <summary>
    /// Each device name comes in a plain and an R-suffixed form, and each has a matching Guid
    /// string; nothing in this class ties a name to its Guid.
    /// </summary>
    public class Audio
    {
        public string HsInputDevice { get; set; }
        public string HsOutputDevice { get; set; }
        public string HsInputDeviceR { get; set; }
        public string HsOutputDeviceR { get; set; }

        public string HsInputDeviceGuid { get; set; }
        public string HsOutputDeviceGuid { get; set; }
        public string HsInputDeviceGuidR { get; set; }
        public string HsOutputDeviceGuidR { get; set; }

        public string RingerDevice { get; set; }
        public string HootDevice { get; set; }
        public int Aec { get; set; }
        public int Agc { get; set; }
        public int NoiseSuppression { get; set; }
        public int ExperimentalNs { get; set; }

        /// <summary>
        /// The explicit names fix the keys as hsInputDeviceWASAPI and hsOutputDeviceWASAPI,
        /// whatever casing the serializer would otherwise derive from the C# names.
        /// </summary>
        [JsonProperty(PropertyName = "hsInputDeviceWASAPI")]
        public int HsInputDeviceWasapi { get; set; }
        [JsonProperty(PropertyName = "hsOutputDeviceWASAPI")]
        public int HsOutputDeviceWasapi { get; set; }
        public int AecDelayCorrection { get; set; }
        public int AecMobile { get; set; }
        /// <summary>
        /// If the key is absent when reading, Populate assigns 90 from DefaultValue; without it the
        /// property would stay at 0.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate), DefaultValue(90)]
        public int SidetoneVolumePercent { get; set; }
    }


    public class Network
    {
        /// <summary>
        /// The key is fixed as voiceDSCP, and the value is kept as a string; it is not parsed here.
        /// </summary>
        [JsonProperty(PropertyName = "voiceDSCP")]
        public string VoiceDscp { get; set; }

        public int RtpMinPort { get; set; }
        public int RtpMaxPort { get; set; }
        public int QosReport { get; set; }
    }

    public class Codec
    {
        public int BitRate { get; set; }

        /// <summary>
        /// The keys keep VAD and FEC in capitals: opusVAD and opusFEC.
        /// </summary>
        [JsonProperty(PropertyName = "opusVAD")]
        public bool OpusVad { get; set; }

        [JsonProperty(PropertyName = "opusFEC")]
        public bool OpusFec { get; set; }
        public int AudioBitrateEst { get; set; }
    }

    /// <summary>
    /// Holds server addresses with their credentials, logging switches and transport toggles. Most
    /// later members carry Populate defaults, so partial JSON still deserializes to the listed
    /// values.
    /// </summary>
    public class Misc
    {
        public bool Debug { get; set; }

        public int DebugLevel { get; set; }

        /// <summary>
        /// The key keeps URI in capitals; the two SSL variants below follow the same pattern.
        /// </summary>
        [JsonProperty(PropertyName = "bugLogURI")]
        public string BugLogUri { get; set; }

        public string SoPrimary { get; set; }

        [JsonProperty(PropertyName = "soPrimarySSL")]
        public string SoPrimarySsl { get; set; }
        public string SoSecondary { get; set; }

        [JsonProperty(PropertyName = "soSecondarySSL")]
        public string SoSecondarySsl { get; set; }
        public string StunPrimary { get; set; }
        public string StunPrimaryUsername { get; set; }
        public string StunPrimaryPassword { get; set; }
        public string StunSecondary { get; set; }
        public string StunSecondaryUsername { get; set; }
        public string StunSecondaryPassword { get; set; }
        public string TurnPrimary { get; set; }
        public string TurnPrimaryUsername { get; set; }
        public string TurnPrimaryPassword { get; set; }
        public string TurnSecondary { get; set; }
        public string TurnSecondaryUsername { get; set; }
        public string TurnSecondaryPassword { get; set; }
        public string ForceStunHost { get; set; }
        public bool EnableSecureTurn { get; set; }
        public bool EnableRelayOpt { get; set; }
        public int CongestionControl { get; set; }
        public string IceDebug { get; set; }
        public bool MicBoostOverride { get; set; }
        public int MicBoostLevel { get; set; }
        /// <summary>
        /// If their keys are absent, QosIntervalRateSec reads as 10 and MaxQosReconnect as 20.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate), DefaultValue(10)]
        public int QosIntervalRateSec { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate), DefaultValue(20)]
        public int MaxQosReconnect { get; set; }

        [JsonProperty(PropertyName = "useLowPriQ")]
        public bool UseLowPriQ { get; set; }
        public int ReloginTimeoutSec { get; set; }

        public bool EnableDtls { get; set; }
        public bool Enable256Srtp { get; set; }

        /// <summary>
        /// Here the declared default equals bool's own default, so a missing key reads as false
        /// either way.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate), DefaultValue(false)]
        public bool EnableForceWebsocket { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate), DefaultValue(25)]
        public int SetWebsocketHeartbeatSec { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate), DefaultValue(4)]
        public int JitterCapacity { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate), DefaultValue(false)]
        public bool GlobalMuteByGroup { get; set; }
        /// <summary>
        /// A true default matters here: a missing key reads as true, not false.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate), DefaultValue(true)]
        public bool EnableLowLatancyLocalAudio { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate), DefaultValue(true)]
        public bool DisableChannelAgcForCloseField { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate), DefaultValue(false)]
        public bool EnablePrivateIpFilter { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate), DefaultValue(false)]
        public bool IgnoreSoftwareNetworkAdapter { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate), DefaultValue(false)]
        public bool SSLIgnoreBadHostName { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate), DefaultValue(true)]
        public bool SSLLoadSystemCertificate { get; set; }
        /// <summary>
        /// A missing key gives an empty array instead of null, but an explicit null in the JSON
        /// still sets null.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate), DefaultValue(new string[] { })]
        public string[] NetworkIgnorePrefixs { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate), DefaultValue(true)]
        public bool RequireRtcpMux { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate), DefaultValue(true)]
        public bool DisableDiffFirmLocalTrans { get; set; }
        /// <summary>
        /// Only DefaultValue is given here, and 0 equals int's own default, so a missing key reads
        /// as 0.
        /// </summary>
        [DefaultValue(0)]
        public int CtiHeartBeatSecs { get; set; }
        /// <summary>
        /// Populate without a DefaultValue attribute fills a missing key with the type default, 0
        /// for both of these longs.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public long LogBatchSizeInBytes { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public long LogBatchTimeMillis { get; set; }
        /// <summary>
        /// If their keys are absent, the call-history values read as 30 and 50.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate), DefaultValue(30)]
        public int SaveCallHistoryFrequencyMins { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate), DefaultValue(50)]
        public int SaveCallHistoryMaxDepth { get; set; }
    }
}
