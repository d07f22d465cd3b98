/*
 * Holds the general section of user preferences as a Newtonsoft.Json model. Most settings are
 * plain auto-properties, and those marked DefaultValueHandling.Populate take their DefaultValue
 * when the JSON omits them. Four string settings keep their raw text and, in their setters,
 * translate it into a typed enum property that is JsonIgnore and has a private setter: recording
 * option, dial tone products, box-on behavior and dynamic intercom receive call. Those enums
 * change only when the string is assigned or, for the dial tone product, through the write-only
 * ForceCdt. ForceCdt must be set after DialToneProducts, because a later DialToneProducts
 * assignment recomputes the product and discards the forced value.
 */
namespace DrameNix.Common.Components.UserPreferences
{
    using DrameNix.Common.Attributes;
    using Newtonsoft.Json;
    using System.ComponentModel;
    using System.Linq;
    using static DrameNix.Common.Constants.UiConstants;
    using DrameNix.Common.DialPadState.Models;
    using DrameNix.Contracts.UserPreferences;

    /// <summary>
    /// Deserialization goes through the parameterless constructor, so the values it assigns remain
    /// for any of those keys the JSON leaves out.
    /// </summary>
    [UserPrefReflectionPath("general")]
    public class General
    {
        /// <summary>
        /// These are the exact, case-sensitive strings SetDialToneProduct matches; any other text,
        /// null included, disables the feature.
        /// </summary>
        public const string ClickToCallProduct = "CLICKTOCALL";
        public const string CloudDialToneProduct = "CLOUDDIALTONE";
        /// <summary>
        /// These are the strings SetBoxOnBehavior matches; LATCHING is the only text that yields
        /// latching, because unknown text falls back to momentary.
        /// </summary>
        public const string Momentary = "MOMENTARY";
        public const string Latching = "LATCHING";

        /// <summary>
        /// Last value given to ForceCdt; ForceCdt has no getter, so this field is the only place
        /// that value is kept.
        /// </summary>
        private bool? _forceCdt;
        /// <summary>
        /// Raw texts behind the four string-to-enum properties; each getter returns the text
        /// exactly as last assigned, even when it matched no known value.
        /// </summary>
        private string _dialToneProducts;
        private string _dynamicIntercomReceiveCall;
        private string _voiceRecordingOption;
        private string _boxOnBehavior;

        /// <summary>
        /// Defaults for settings that have no DefaultValue attribute; deserialized JSON overwrites
        /// them only for keys it contains.
        /// </summary>
        public General()
        {
            MaxButtonProfessionalLimit = 6;
            IcPopUp = false;
            HootPopUp = true;
            PingAddress = "cloud9Scripts/wsCS.php?cmd=ping";
        }

        public bool IsDialTonePlaybackToneEnabled { get; set; }
        public int MaxPendingRecordingCount { get; set; }
        public bool VoiceRecording { get; set; }
        public bool VoiceRecordingEncryption { get; set; }
        public int VoiceRecordingScanSec { get; set; }
        /// <summary>
        /// Bound to "voiceRecordingAGC" and true when the key is absent.
        /// </summary>
        [JsonProperty(PropertyName = "voiceRecordingAGC", DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(true)]
        public bool VoiceRecordingAgc { get; set; }
        public bool VoiceRecordingStereo { get; set; }
        /// <summary>
        /// Assigning this also sets RecordingOnDemandOption: "InitiallyOn" gives InitiallyOn, while
        /// null or any unmatched text gives AlwaysOn.
        /// </summary>
        public string VoiceRecordingOption
        {
            get
            {
                return _voiceRecordingOption;
            }
            set
            {
                _voiceRecordingOption = value;
                SetRecordOption(value);
            }
        }
        /// <summary>
        /// Matching is exact and case-sensitive, so "initiallyoff" falls through to AlwaysOn.
        /// </summary>
        private void SetRecordOption(string recordOption)
        {
            switch (recordOption)
            {
                case "InitiallyOff":
                    RecordingOnDemandOption = RecordingOptions.InitiallyOff;
                    break;
                case "InitiallyOn":
                    RecordingOnDemandOption = RecordingOptions.InitiallyOn;
                    break;
                default:
                    RecordingOnDemandOption = RecordingOptions.AlwaysOn;
                    break;
            }

        }
        /// <summary>
        /// Publicly settable and not JsonIgnore, so it can also be set directly; whichever of it
        /// and VoiceRecordingOption is assigned last wins. If neither is ever assigned, it holds
        /// the enum type's default value and never passes through the switch's fallback.
        /// </summary>
        public RecordingOptions RecordingOnDemandOption { get; set; }
        public string OnHookRing { get; set; }
        public string OnHookRingTone { get; set; }
        public string OffHookRing { get; set; }
        public string OffHookRingTone { get; set; }
        public string ColorScheme { get; set; }
        public bool EnableSoftRelogin { get; set; }
        [JsonProperty(PropertyName = "recordingServerURI")]
        public string RecordingServerUri { get; set; }
        public string RecordingServiceGateway { get; set; }
        public bool GlobalMute { get; set; }
        public bool IntercomMute { get; set; }
        /// <summary>
        /// Bound to the JSON key "privacy", not to the property name.
        /// </summary>
        [JsonProperty(PropertyName = "privacy")]
        public int PrivacyDefault { get; set; }
        public bool EnableFastRecUploader { get; set; }
        public string SpkrAutoConnectVc { get; set; }
        public bool HideNeighborActivity { get; set; }
        public bool EnableAutoStart { get; set; }
        public bool EnableSoReconnect { get; set; }
        public bool RdPopUp { get; set; }
        public bool SdPopUp { get; set; }
        public bool IcPopUp { get; set; }
        public string LastViewedCallHistory { get; set; }
        public bool HootPopUp { get; set; }
        [JsonProperty(PropertyName = "enableIM")]
        public bool EnableIm { get; set; }
        public bool AllowModifyUserCategory { get; set; }
        public bool AllowModifyCategory { get; set; }
        public string AutoSignalItems { get; set; }
        public bool IsRemote { get; set; }
        public bool AudioHistoryEnable { get; set; }
        /// <summary>
        /// Shoutdown audio history defaults to on and intercom audio history to off when the JSON
        /// omits either key.
        /// </summary>
        [JsonProperty(PropertyName = "AudioHistoryEnableShoutdowns", DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(true)]
        public bool AudioHistoryEnableShoutdowns { get; set; }
        [JsonProperty(PropertyName = "AudioHistoryEnableIntercoms", DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(false)]
        public bool AudioHistoryEnableIntercoms { get; set; }
        public int AudioHistoryMaxRecordTimeSec { get; set; }
        public int AudioHistoryCallRecordShowTimeSec { get; set; }
        public int UiVer { get; set; }
        public int NewConnectionPeriod { get; set; }
        public int LimitInvitation { get; set; }
        public int Region { get; set; }
        /// <summary>
        /// An absent key reads as -1 instead of the int default 0.
        /// </summary>
        [JsonProperty(PropertyName = "AppType", DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(-1)]
        public int AppType { get; set; }
        public bool WarningToneEnabled { get; set; }
        public int WarningToneVolume { get; set; }
        public bool EnableEntranceTone { get; set; }
        public int IcmTonesVolume { get; set; }
        public bool WarningToneLocalNotificationEnabled { get; set; }
        public bool IcmBeepToneNotificationEnabled { get; set; }
        public bool ShoutDownNotificationEnabled { get; set; }
        /// <summary>
        /// Absent keys take -25 here and -40 for DtmfTonesVolumeDBm0 below; a key that is present,
        /// even with 0, is kept as given.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(-25)]
        public int EntranceToneVolume { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(-40)]
        public int DtmfTonesVolumeDBm0 { get; set; }
        public bool Transcription { get; set; }
        public bool Annotation { get; set; }
        /// <summary>
        /// When their keys are absent, the broadcast option and transmit filter default to on, and
        /// the noise filter defaults to off with 1334 as its frequency.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(true)]
        public bool BroadcastOpt { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(true)]
        public bool TransmitFilterEnable { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(false)]
        public bool TransmitFilterNoiseEnable { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(1334)]
        public int TransmitFilterNoiseFreqHz { get; set; }
        public bool EnableBroadcastStream { get; set; }
        public bool EnableUserAudioBroadcast { get; set; }
        public bool DefaultToHandset { get; set; }
        public bool EnableVdiReconnect { get; set; }
        public int KeepAliveTimeMs { get; set; }
        public int KeepAliveTimeoutMs { get; set; }
        /// <summary>
        /// Assigning recomputes DialToneProduct from the text, replacing anything ForceCdt set
        /// earlier. For example, "CLOUDDIALTONE" gives CloudDialTone and null gives
        /// FeatureDisabled.
        /// </summary>
        public string DialToneProducts
        {
            get
            {
                return _dialToneProducts;
            }
            set
            {
                _dialToneProducts = value;
                SetDialToneProduct(value);
            }
        }
        public int ClickToDial { get; set; }
        /// <summary>
        /// Matching is case-sensitive, so "CloudDialTone" in mixed case does not match the constant
        /// and disables the feature.
        /// </summary>
        private void SetDialToneProduct(string dialToneProduct)
        {
            switch (dialToneProduct)
            {
                case ClickToCallProduct:
                    DialToneProduct = DialPlanProduct.ClickToCall;
                    break;
                case CloudDialToneProduct:
                    DialToneProduct = DialPlanProduct.CloudDialTone;
                    break;
                default:
                    DialToneProduct = DialPlanProduct.FeatureDisabled;
                    break;
            }
        }
        /// <summary>
        /// Not serialized; changed only by the DialToneProducts setter and by ForceCdt.
        /// </summary>
        [JsonIgnore]
        public DialPlanProduct DialToneProduct { get; private set; }
        [JsonIgnore]
        public ReceiveCallMode DynamicIntercomReceiveCallMode { get; private set; }
        /// <summary>
        /// Not serialized; set only through BoxOnBehavior.
        /// </summary>
        [JsonIgnore]
        public BoxOnButtonBehavior BoxOnButtonBehavior { get; private set; }
        public bool IsMultiPressEnabled { get; set; }
        public bool DisableOnLockedScreen { get; set; }
        public bool? C2CScreenOpen { get; set; }
        public bool? AlwaysOnTop { get; set; }
        public bool? AutoLogin { get; set; }
        public bool? AutoStart { get; set; }
        public int MaxShoutdownCount { get; set; }
        public bool EnableButtonThrottle { get; set; }
        public bool EnableRemoteActiveButtonFlashing { get; set; }
        public int MaxButtons { get; set; }
        public int MaxShoutDownButtons { get; set; }
        /// <summary>
        /// Assigning maps "MOMENTARY" and "LATCHING" to their behaviors; null or any other text
        /// yields Momentary.
        /// </summary>
        public string BoxOnBehavior
        {
            get
            {
                return _boxOnBehavior;
            }
            set
            {
                _boxOnBehavior = value;
                SetBoxOnBehavior(value);
            }
        }
        /// <summary>
        /// Starts at 6 from the constructor; a JSON value replaces it.
        /// </summary>
        public int MaxButtonProfessionalLimit { get; set; }
        public bool EnableFirmLine { get; set; }
        public bool TurnPortMultiplex { get; set; }
        public int DefaultShoutDownDevice { get; set; }
        public int DefaultRingDownDevice { get; set; }
        public int DefaultPbxDevice { get; set; }
        public int DefaultIntercomDevice { get; set; }
        public int DefaultCloudDialToneDevice { get; set; }
        public bool IcmDoNotDisturb { get; set; }
        public bool? SfuEnabled { get; set; }
        /// <summary>
        /// EnableSubscribeOpt, SingleSoShout, SingleSoRing and CertificatePinningValidationEnabled
        /// all read as false when absent, the same as the plain bool default.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(false)]
        public bool EnableSubscribeOpt { get; set; }
        public bool RememberDeviceOnHeldCalls { get; set; }
        public string PingAddress { get; set; }
        public int RecordingFileExpiryInSeconds { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(false)]
        public bool SingleSoShout { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(false)]
        public bool SingleSoRing { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(false)]
        public bool CertificatePinningValidationEnabled { get; set; }

        /// <summary>
        /// Bound to "dynamicIcmAutoAnswer", so the Sip prefix appears only in the C# name.
        /// </summary>
        [JsonProperty(PropertyName = "dynamicIcmAutoAnswer")]
        public bool SipDynamicIcmAutoAnswer { get; set; }
        /// <summary>
        /// Assigning sets DynamicIntercomReceiveCallMode: "AutoAnswer" and "AutoSpeaker" map to
        /// their modes, and anything else, null included, maps to Ring.
        /// </summary>
        public string DynamicIntercomReceiveCall
        {
            get
            {
                return _dynamicIntercomReceiveCall;
            }
            set
            {
                _dynamicIntercomReceiveCall = value;
                SetDynamicIntercomReceiveCallMode(value);
            }
        }
        public string P2PIntercomCallNotification { get; set; }
        public string P2GIntercomCallNotification { get; set; }
        private void SetDynamicIntercomReceiveCallMode(string dynamicIntercomReceiveCall)
        {
            switch (dynamicIntercomReceiveCall)
            {
                case "AutoAnswer":
                    DynamicIntercomReceiveCallMode = ReceiveCallMode.AutoAnswer;
                    break;
                case "AutoSpeaker":
                    DynamicIntercomReceiveCallMode = ReceiveCallMode.AutoSpeaker;
                    break;
                default:
                    DynamicIntercomReceiveCallMode = ReceiveCallMode.Ring;
                    break;
            }
        }
        private void SetBoxOnBehavior(string boxOnBehavior)
        {
            switch (boxOnBehavior)
            {
                case Momentary:
                    BoxOnButtonBehavior = BoxOnButtonBehavior.Momentary;
                    break;
                case Latching:
                    BoxOnButtonBehavior = BoxOnButtonBehavior.Latching;
                    break;
                default:
                    BoxOnButtonBehavior = BoxOnButtonBehavior.Momentary;
                    break;

            }
        }

        /// <summary>
        /// Setting true switches DialToneProduct to CloudDialTone when it was anything else; false
        /// and null leave it unchanged. With false, the condition holds only when the product is
        /// already CloudDialTone, so the assignment changes nothing. Example: product ClickToCall
        /// with ForceCdt = true gives CloudDialTone; product CloudDialTone with ForceCdt = false
        /// stays CloudDialTone.
        /// </summary>
        [JsonIgnore]
        public bool? ForceCdt
        {
            set
            {
                if (value.HasValue && value.Value != (DialToneProduct == DialPlanProduct.CloudDialTone))
                {
                    DialToneProduct = DialPlanProduct.CloudDialTone;
                }

                // ForceCdt is oneway. config from the server will always being FaleEquivalent
                // but if forceCdt in UserPrefs is true then
                // Feature is enabled
                _forceCdt = value;
            }
        }

        public bool ExpectedCloudHub { get; set; }
        public bool RequestApprovalEnabled { get; set; }

        #region Recorder DataChannel 

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(false)]
        public bool ChannelizedRecording { get; set; }
        #endregion

        public int UseModerateAec { get; set; }
        public bool EnableAudioLvlExtForSfu { get; set; }

        public int AudioDevicePolicyPrimary { get; set; }
        public int AudioDevicePolicyLeftHandset { get; set; }
        public int AudioDevicePolicyRightHandset { get; set; }

    }
}
