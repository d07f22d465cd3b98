/*
 * Defines the plain data classes that a user-preferences JSON document is read into and written
 * from with Newtonsoft.Json. UserPref wraps a version, a user id and a UserPrefInfo, which holds
 * one object per section such as Codec, Misc, AudioSpkr, Pbx and CallAnalytics. Only CallAnalytics
 * and Pbx carry logic: one resolves a recording storage mode from two fields, the other turns its
 * text extension length into a number. A DefaultValue attribute never sets a starting value; only
 * initializers, as in Pbx and ClickToCallLineDefaults, do, so other members start at zero, false
 * or null until JSON supplies them.
 */
using System.Collections.Generic;
using System.ComponentModel;
using DrameNix.Common.Attributes;
using DrameNix.Common.Models;
using DrameNix.Common.Components.Extension;
using Newtonsoft.Json;

namespace DrameNix.Common.Components.UserPreferences
{
    /// <summary>
    /// Codec settings. The two Opus flags use the keys "opusVAD" and "opusFEC", fixed by their
    /// attributes so the contract resolver's naming does not apply to them.
    /// </summary>
    public class Codec
    {
        public int BitRate { get; set; }
        [JsonProperty(PropertyName = "opusVAD")]
        public bool OpusVad { get; set; }
        [JsonProperty(PropertyName = "opusFEC")]
        public bool OpusFec { get; set; }
        public int AudioBitrateEst { get; set; }
    }

    /// <summary>
    /// Mixed transport, logging and audio settings. Server and relay addresses come in primary and
    /// secondary sets, each relay with its own user name and password fields. Members tagged
    /// DefaultValueHandling.Include are always written, even when equal to their default, while
    /// untagged ones follow whatever default handling the serializer is configured with.
    /// </summary>
    public class Misc
    {
        public bool Debug { get; set; }
        public int DebugLevel { get; set; }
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
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        [DefaultValue(10)]        public int QosIntervalRateSec { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        [DefaultValue(20)]        public int MaxQosReconnect { get; set; }
        [JsonProperty(PropertyName = "useLowPriQ")]
        public bool UseLowPriQ { get; set; }
        public int ReloginTimeoutSec { get; set; }
        public bool EnableDtls { get; set; }
        public bool Enable256Srtp { get; set; }
        [DefaultValue(false)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public bool EnableForceWebsocket { get; set; }
        [DefaultValue(25)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public int SetWebsocketHeartbeatSec { get; set; }
        [DefaultValue(4)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public int JitterCapacity { get; set; }
        [DefaultValue(false)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public bool GlobalMuteByGroup { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        [DefaultValue(true)]
        public bool EnableLowLatancyLocalAudio { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        [DefaultValue(true)]
        public bool DisableChannelAgcForCloseField { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        [DefaultValue(false)]
        public bool EnablePrivateIpFilter { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        [DefaultValue(false)]
        public bool IgnoreSoftwareNetworkAdapter { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        [DefaultValue(true)]
        public bool SSLIgnoreBadHostName { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        [DefaultValue(true)]
        public bool SSLLoadSystemCertificate { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        [DefaultValue(new string[] { })]
        public string[] NetworkIgnorePrefixs { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        [DefaultValue(true)]
        public bool RequireRtcpMux { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        [DefaultValue(true)]
        public bool DisableDiffFirmLocalTrans { get; set; }

        /// <summary>
        /// Unlike its neighbours this member has no Include handling, so whether a value of 0 is
        /// written depends on the serializer's DefaultValueHandling setting.
        /// </summary>
        [DefaultValue(0)]
        public int CtiHeartBeatSecs { get; set; }
        /// <summary>
        /// Always written and with no DefaultValue attribute, so it reads 0 whenever JSON omits it.
        /// The same holds for LogBatchTimeMillis.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public long LogBatchSizeInBytes { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public long LogBatchTimeMillis { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)] 
        [DefaultValue(30)]
        public int SaveCallHistoryFrequencyMins { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        [DefaultValue(50)]
        public int SaveCallHistoryMaxDepth { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        [DefaultValue(false)]
        public bool MuteAudioBeforeConnected { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        [DefaultValue(30)]
        public int CtiWebSocketApplicationHeartBeatSecs { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        [DefaultValue(65)]
        public int CtiWebSocketApplicationMissedHeartBeatMaxWaitSecs { get; set; }
        /// <summary>
        /// The getter returns false and the setter discards its value, so the key is always written
        /// as false and any value read from JSON or assigned in code is dropped.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        [DefaultValue(false)]
        public bool EnableTurnProbing { get => false; set { } }
    }

    /// <summary>
    /// Call recording settings. The free-text RecordingStorage decides the mode, and the integer
    /// EnableLocalRecording is consulted only when that text is null or empty. Both Is... methods
    /// answer from the mode that GetRecordingStorage resolves.
    /// </summary>
    public class CallAnalytics
    {
        public int EnableEnhancedMetadata { get; set; }
        public int EnableLocalRecording { get; set; }
        public string LocalRecordingUri { get; set; }
        public string RecordingStorage { get; set; }

        /// <summary>
        /// True for Local and CloudAndLocal. With RecordingStorage empty, this means
        /// EnableLocalRecording is non-zero.
        /// </summary>
        public bool IsLocalRecordingEnabled()
        {
            var recordingStorage = GetRecordingStorage();

            return recordingStorage == DrameNix.Common.Models.RecordingStorage.CloudAndLocal || recordingStorage == DrameNix.Common.Models.RecordingStorage.Local;
        }

        /// <summary>
        /// Resolves the mode in three steps: empty text falls back to the integer flag, text naming
        /// an enum member gives that member, and any other text gives CloudAndLocal.
        /// </summary>
        public DrameNix.Common.Models.RecordingStorage GetRecordingStorage()
        {
            // Null or empty text. A non-zero flag such as 1 gives CloudAndLocal; 0 gives Cloud.
            if (string.IsNullOrEmpty(RecordingStorage))
            {
                if (EnableLocalRecording != 0)
                {
                    return DrameNix.Common.Models.RecordingStorage.CloudAndLocal;
                }

                return DrameNix.Common.Models.RecordingStorage.Cloud;
            }

            // The parse ignores letter case, so "local" gives Local. Enum.TryParse also accepts
            // numeric strings, and these yield that underlying value whether or not the enum
            // defines it.
            if (!System.Enum.TryParse(RecordingStorage, true, out DrameNix.Common.Models.RecordingStorage recordingStorageEnum))
            {
                return DrameNix.Common.Models.RecordingStorage.CloudAndLocal;
            }

            return recordingStorageEnum;
        }

        /// <summary>
        /// True for Cloud and CloudAndLocal. An empty mode with EnableLocalRecording at 0 therefore
        /// still reports cloud storage, and unparseable text reports both cloud and local.
        /// </summary>
        public bool IsCloudStorageEnabled()
        {
            var recordingStorage = GetRecordingStorage();

            return recordingStorage == DrameNix.Common.Models.RecordingStorage.CloudAndLocal || recordingStorage == DrameNix.Common.Models.RecordingStorage.Cloud;
        }
    }

    /// <summary>
    /// Phone system settings. The constructor and two initialized backing fields give starting
    /// values. A Pbx created in code, or read from JSON that omits those keys, therefore has an
    /// empty domain list, non-null dial plan and click-to-call objects, sort order "Newest" and 3
    /// active calls.
    /// </summary>
    [UserPrefReflectionPath("pbx")]
    public class Pbx
    {
        /// <summary>
        /// Creates the nested objects up front so callers can read Domains, DialPlanInfo and
        /// ClickToCallLineDefaults without null checks when JSON leaves them out.
        /// </summary>
        public Pbx()
        {
            Domains = new List<string>();
            DialPlanInfo = new DialPlanInfo();
            ClickToCallLineDefaults = new ClickToCallLineDefaults();
        }

        /// <summary>
        /// Read from and written to the key "autoHoldPbxEnabled" rather than a name derived from
        /// AutoHold.
        /// </summary>
        [JsonProperty(PropertyName = "autoHoldPbxEnabled")]
        public bool AutoHold { get; set; }
        public string DialPlan { get; set; }
        public string Provider { get; set; }
        public List<string> Domains { get; set; }
        public DialPlanInfo DialPlanInfo { get; set; }
        public string Port { get; set; }
        public string AuthUsername { get; set; }
        public string AuthId { get; set; }
        public string AuthPassword { get; set; }
        public string EncryptedPassword { get; set; }
        public string OutsideCallPrefix { get; set; }
        public string RecordingDeviceName { get; set; }
        public string PlaybackDeviceName { get; set; }
        public string MicVolume { get; set; }
        public string SpkVolume { get; set; }
        public string OutboundProxyDomain { get; set; }
        public string OutboundProxyPort { get; set; }
        /// <summary>
        /// Kept as text under the key "privacy"; nothing in this class converts it to a bool.
        /// </summary>
        [JsonProperty(PropertyName = "privacy")]
        public string IsPrivacyOn { get; set; }
        public string Protocol { get; set; }
        public string CiscoPhoneMacAddress { get; set; }

        [DefaultValue("Newest")]
        private string _activeCallsSortBy = "Newest"; // Setting unnecessary default removes it from the user pref file leaving voice config groups.
        public string ActiveCallsSortBy
        {
            get { return _activeCallsSortBy; }
            set { _activeCallsSortBy = value; }
        }

        /// <summary>
        /// Always written, but it starts null when JSON omits it, because "Extension" exists only
        /// as an attribute value.
        /// </summary>
        [DefaultValue("Extension")]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public string ShowExtensionOrName { get; set; }

        [DefaultValue(3)]
        private int _activeCallsAvailable = 3; // Setting unnecessary default removes it from the user pref file leaving voice config groups.
        public int ActiveCallsAvailable
        {
            get { return _activeCallsAvailable; }
            set { _activeCallsAvailable = value; }
        }
        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public int CodecProfile { get; set; }
        /// <summary>
        /// Starts at 0, not 360, when JSON omits it. Aec, Agc, NoiseSuppression and AECDelayMs
        /// behave the same way: their attribute values only describe the default.
        /// </summary>
        [DefaultValue(360)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public int RegExpireSec { get; set; }
        [DefaultValue(1)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public int Aec { get; set; }
        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public int Agc { get; set; }
        [DefaultValue(1)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public int NoiseSuppression { get; set; }
        [DefaultValue(40)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public int AECDelayMs { get; set; }
        /// <summary>
        /// Without Include handling, an empty string equals this attribute's value, so whether it
        /// is written depends on the serializer's default handling. A null value does not equal it.
        /// </summary>
        [DefaultValue("")]
        public string DefaultOutboundLine { get; set; }
        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public int ConferenceType { get; set; }


        private int _privacyEnabled;




        /// <summary>
        /// Parses ExtensionLength with int.TryParse: "4" gives 4, while null, empty or non-numeric
        /// text such as "abc" gives 5. Since ExtensionLength itself starts null, a Pbx without that
        /// JSON value resolves to 5, matching the attribute's "5".
        /// </summary>
        public int ResolvedExtensionLength
        {
            get
            {
                if (int.TryParse(ExtensionLength, out var result))
                    return result;
                else
                    return 5;
            }
        }

        [DefaultValue("5")]
        public string ExtensionLength { get; set; }

        [DefaultValue(true)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public bool CollapseDialPadOnCall { get; set; }

        [DefaultValue(false)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public bool OverridePlayingFile { get; set; }


        /// <summary>
        /// When JSON omits this key, the constructor's instance, with the initializer values set in
        /// ClickToCallLineDefaults, stays in place.
        /// </summary>
        [JsonProperty("clickToCallLineDefaults")]
        public ClickToCallLineDefaults ClickToCallLineDefaults { get; set; }


        /// <summary>
        /// No attribute of its own, so it reads 0 when JSON omits it.
        /// </summary>
        public double DigitTimer { get; set; }
    }

    /// <summary>
    /// Per-extension record. Some yes/no values are ints (IsOutboundChannel, IsVoicemailEnabled,
    /// IsPrimary) while others are bools. RingVolume and the two hold-recall flags are nullable, so
    /// a missing JSON value stays null rather than becoming 0 or false.
    /// </summary>
    public class ExtensionInfoOld
    {
        public int Id { get; set; }
        public int FirmId { get; set; }
        public int UserId { get; set; }
        public string FirmCiscoLineDisplayName { get; set; }
        public string LineType { get; set; }
        public int PbxUserCiscoLineId { get; set; }
        public int PbxUserCiscoLineDisplayNameId { get; set; }
        public int PbxUserExtensionId { get; set; }
        public int FirmCiscoLineId { get; set; }
        public string Extension { get; set; }
        public string DisplayName { get; set; }
        public string ButtonLabel { get; set; }
        public int IsOutboundChannel { get; set; }
        public int IsVoicemailEnabled { get; set; }
        public string PilotNumber { get; set; }
        public int IsPrimary { get; set; }
        public bool IsDiverting { get; set; }
        public bool IsDiverted { get; set; }
        public bool IsDivertible { get; set; }
        public bool IsDivertibleByYou { get; set; }
        public bool Divert { get; set; }
        public string DivertTarget { get; set; }
        /// <summary>
        /// The attributes on the ringing and display members fix their JSON keys;
        /// ButtonBoardFloatEnabled, for example, maps to "buttonBoardFloat".
        /// </summary>
        [JsonProperty("ringtone")]
        public string Ringtone { get; set; }
        public string RingCadence { get; set; }
        [JsonProperty("ringVolume")]
        public int? RingVolume { get; set; }
        public bool? IHoldRecallEnabled { get; set; }
        public bool? UHoldRecallEnabled { get; set; }
        [JsonProperty("buttonBoardFloat")]
        public bool ButtonBoardFloatEnabled { get; set; }
        [JsonProperty("toastMessage")]
        public bool ToastMessageEnabled { get; set; }
        [JsonProperty("priority")]
        public bool Priority { get; set; }
        [JsonProperty("privacy")]
        public bool Privacy { get; set; }
        [JsonProperty("volume")]
        public int Volume { get; set; }
        /// <summary>
        /// Singular property name read from the plural key "numberOfAppearances".
        /// </summary>
        [JsonProperty("numberOfAppearances")]
        public int NumberOfAppearance { get; set; }
    }

    /// <summary>
    /// Audio device and processing settings. Devices are identified by both a name and a GUID
    /// string. The WASAPI members come in plain, left and right variants, all mapped to keys that
    /// keep the upper-case "WASAPI".
    /// </summary>
    public class AudioSpkr
    {
        /// <summary>
        /// Both constants hold 1, the same value as the DefaultValue attributes on SpeakerEq and
        /// the handset EQ members below. Nothing here assigns them, though, so those properties
        /// start at 0 until JSON supplies a value.
        /// </summary>
        public const int HandsetEqNonCloudHubDefault = 1;
        public const int SpeakerEqDefault = 1;

        public int AecDelayCorrection { get; set; }
        public string InputDevice { get; set; }
        public string InputDeviceGuid { get; set; }
        public string OutputDevice { get; set; }
        public string OutputDeviceGuid { get; set; }
        public int Aec { get; set; }
        public int NoiseSuppression { get; set; }
        [JsonProperty(PropertyName = "inputDeviceWASAPI")]
        public int InputDeviceWasapi { get; set; }
        [JsonProperty(PropertyName = "outputDeviceWASAPI")]
        public int OutputDeviceWasapi { get; set; }
        [JsonProperty(PropertyName = "inputDeviceWASAPILeft")]
        public int InputDeviceWasapiLeft { get; set; }
        [JsonProperty(PropertyName = "outputDeviceWASAPILeft")]
        public int OutputDeviceWasapiLeft { get; set; }
        [JsonProperty(PropertyName = "inputDeviceWASAPIRight")]
        public int InputDeviceWasapiRight { get; set; }
        [JsonProperty(PropertyName = "outputDeviceWASAPIRight")]
        public int OutputDeviceWasapiRight { get; set; }
        /// <summary>
        /// These two keys keep their mixed-case unit suffixes "dBFS" and "dB", which a generated
        /// name would not produce.
        /// </summary>
        [JsonProperty(PropertyName = "agcTargetLeveldBFS")]
        public int AgcTargetLeveldBfs { get; set; }
        [JsonProperty(PropertyName = "agcCompGaindB")]
        public int AgcCompGainDb { get; set; }
        public bool PositionalAudio { get; set; }
        public bool PositionalActiveCenter { get; set; }
        public int IntelligibilityEnhance { get; set; }
        public int DelayAgnosticAec { get; set; }
        public int ExperimentalNs { get; set; }

        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public int PlayoutDeviceResyncSec { get; set; }

        [DefaultValue(true)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public bool EnableAggressiveJitterBuffer { get; set; }

        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public int PlayoutDeviceMinDelayMs { get; set; }
        [DefaultValue(false)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public bool AecConservativeNLP { get; set; }
        [DefaultValue(24)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public int AecAttenuationDb { get; set; }
        [DefaultValue(1)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public int SpeakerEq { get; set; }
        [DefaultValue(1)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public int LeftHandsetEq { get; set; }
        [DefaultValue(1)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public int RightHandsetEq { get; set; }
        [DefaultValue(1)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public int EnableAutoMicGainReduction { get; set; }
        [DefaultValue(1)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public int EnableChAgc { get; set; }
        [DefaultValue(0)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public int EnableAudioDelayDetection { get; set; }
    }

    /// <summary>
    /// Flat layout of eight groups: NameN holds the label of group N, and GrpN_1 to GrpN_10 hold
    /// its ten slots. Every member is a string whose format this class does not parse.
    /// </summary>
    public class GbtnOld
    {
        public string Name1 { get; set; }
        public string Name2 { get; set; }
        public string Name3 { get; set; }
        public string Name4 { get; set; }
        public string Name5 { get; set; }
        public string Name6 { get; set; }
        public string Name7 { get; set; }
        public string Name8 { get; set; }

        public string Grp1_1 { get; set; }
        public string Grp1_2 { get; set; }
        public string Grp1_3 { get; set; }
        public string Grp1_4 { get; set; }
        public string Grp1_5 { get; set; }
        public string Grp1_6 { get; set; }
        public string Grp1_7 { get; set; }
        public string Grp1_8 { get; set; }
        public string Grp1_9 { get; set; }
        public string Grp1_10 { get; set; }

        public string Grp2_1 { get; set; }
        public string Grp2_2 { get; set; }
        public string Grp2_3 { get; set; }
        public string Grp2_4 { get; set; }
        public string Grp2_5 { get; set; }
        public string Grp2_6 { get; set; }
        public string Grp2_7 { get; set; }
        public string Grp2_8 { get; set; }
        public string Grp2_9 { get; set; }
        public string Grp2_10 { get; set; }

        public string Grp3_1 { get; set; }
        public string Grp3_2 { get; set; }
        public string Grp3_3 { get; set; }
        public string Grp3_4 { get; set; }
        public string Grp3_5 { get; set; }
        public string Grp3_6 { get; set; }
        public string Grp3_7 { get; set; }
        public string Grp3_8 { get; set; }
        public string Grp3_9 { get; set; }
        public string Grp3_10 { get; set; }

        public string Grp4_1 { get; set; }
        public string Grp4_2 { get; set; }
        public string Grp4_3 { get; set; }
        public string Grp4_4 { get; set; }
        public string Grp4_5 { get; set; }
        public string Grp4_6 { get; set; }
        public string Grp4_7 { get; set; }
        public string Grp4_8 { get; set; }
        public string Grp4_9 { get; set; }
        public string Grp4_10 { get; set; }

        public string Grp5_1 { get; set; }
        public string Grp5_2 { get; set; }
        public string Grp5_3 { get; set; }
        public string Grp5_4 { get; set; }
        public string Grp5_5 { get; set; }
        public string Grp5_6 { get; set; }
        public string Grp5_7 { get; set; }
        public string Grp5_8 { get; set; }
        public string Grp5_9 { get; set; }
        public string Grp5_10 { get; set; }

        public string Grp6_1 { get; set; }
        public string Grp6_2 { get; set; }
        public string Grp6_3 { get; set; }
        public string Grp6_4 { get; set; }
        public string Grp6_5 { get; set; }
        public string Grp6_6 { get; set; }
        public string Grp6_7 { get; set; }
        public string Grp6_8 { get; set; }
        public string Grp6_9 { get; set; }
        public string Grp6_10 { get; set; }

        public string Grp7_1 { get; set; }
        public string Grp7_2 { get; set; }
        public string Grp7_3 { get; set; }
        public string Grp7_4 { get; set; }
        public string Grp7_5 { get; set; }
        public string Grp7_6 { get; set; }
        public string Grp7_7 { get; set; }
        public string Grp7_8 { get; set; }
        public string Grp7_9 { get; set; }
        public string Grp7_10 { get; set; }

        public string Grp8_1 { get; set; }
        public string Grp8_2 { get; set; }
        public string Grp8_3 { get; set; }
        public string Grp8_4 { get; set; }
        public string Grp8_5 { get; set; }
        public string Grp8_6 { get; set; }
        public string Grp8_7 { get; set; }
        public string Grp8_8 { get; set; }
        public string Grp8_9 { get; set; }
        public string Grp8_10 { get; set; }

        /// <summary>
        /// One checked-items string per group, paired only by number with NameN and the GrpN_
        /// slots.
        /// </summary>
        public string Group1CheckedItems { get; set; }
        public string Group2CheckedItems { get; set; }
        public string Group3CheckedItems { get; set; }
        public string Group4CheckedItems { get; set; }
        public string Group5CheckedItems { get; set; }
        public string Group6CheckedItems { get; set; }
        public string Group7CheckedItems { get; set; }
        public string Group8CheckedItems { get; set; }
    }

    /// <summary>
    /// Top-level envelope: a version number and user id around the section data, with Data null
    /// until it is set or deserialized.
    /// </summary>
    public class UserPref
    {
        public int Version { get; set; }
        public int UserId { get; set; }
        public UserPrefInfo Data { get; set; }
    }

    /// <summary>
    /// One property per section. None is created by default, so each is null when its section is
    /// missing from the JSON.
    /// </summary>
    public class UserPrefInfo
    {
        public General General { get; set; }
        public Audio Audio { get; set; }
        public Network Network { get; set; }
        public Codec Codec { get; set; }
        public Misc Misc { get; set; }
        public AudioSpkr AudioSpkr { get; set; }
        public Pbx Pbx { get; set; }
        public Broadcast Broadcast { get; set; }
        public CallAnalytics CallAnalytics { get; set; }
    }

    /// <summary>
    /// Property names are already lower camel case, so the serialized keys match them directly. The
    /// content of dialingRules is not interpreted here.
    /// </summary>
    public class DialPlanInfo
    {
        public int id { get; set; }
        public string dialPlanName { get; set; }
        public string dialingRules { get; set; }
        public int firmId { get; set; }
        public bool simple { get; set; }
    }

    /// <summary>
    /// The debugger shows a ButtonInfo as its name and latching flag instead of the type name.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Name={Name}, IsLatching={IsLatching}")]
    public class ButtonInfo
    {
        public string Name { get; set; }     
        public bool IsLatching { get; set; }   
        public bool Pinned { get; set; }    
    }

    /// <summary>
    /// Default line settings held by Pbx. The initializers give an instance built in code, or read
    /// from JSON missing a key, ringtone "Modern Ring 1", cadence "Continuous Ring", a floating
    /// button board, volume 100 and ring volume 50. The recall, toast and priority flags start
    /// false.
    /// </summary>
    public class ClickToCallLineDefaults : ILineAttributes
    {
        public string Ringtone { get; set; } = "Modern Ring 1";
        public string RingCadence { get; set; } = "Continuous Ring";
        [JsonProperty("buttonBoardFloat")]
        public bool ButtonBoardFloatEnabled { get; set; } = true;
        public int Volume { get; set; } = 100;  
        public int RingVolume { get; set; } = 50;
        /// <summary>
        /// Non-nullable here, unlike in ExtensionInfoOld, so an absent value reads as false.
        /// </summary>
        public bool IHoldRecallEnabled { get; set; } 
        public bool UHoldRecallEnabled { get; set; }
        public bool HoldRecallEnabled { get; set; }
        [JsonProperty("toastMessage")]
        public bool ToastMessageEnabled { get; set; }
        public bool Priority { get; set; }
    }

    /// <summary>
    /// Holds only a version number, shaped like UserPref's Version field, so JSON carrying just
    /// that number reads without any section data.
    /// </summary>
    public class VersionResponse
    {
        public int Version { get; set; }
    }
}
