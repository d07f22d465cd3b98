/*
 * Holds the "general" section of the user preferences, filled from JSON by Newtonsoft.Json
 * property setters. Several string properties translate their text into an enum as they are set:
 * recording option, dial tone product, box-on behavior and dynamic intercom receive mode. Each
 * enum therefore follows the last string assigned, and is never read from or written to the data
 * itself except RecordingOnDemandOption. ForceCdt and DialToneProducts both write DialToneProduct,
 * so the order in which their keys are applied decides the result. Defaults come from the
 * constructor for a few keys and from DefaultValue attributes with Populate handling for others.
 */
using DrameNix.Common.Attributes;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.Models;
using DrameNix.Contracts.UserPreferences;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Security.Cryptography.X509Certificates;


namespace DrameNix.Common.Components.UserPreferences
{
    [UserPrefReflectionPath("general")]
    public class General
    {
        /// <summary>
        /// These values apply only to keys absent from the loaded data, since values that are
        /// present overwrite them.
        /// </summary>
        public General()
        {
            // Only these four properties get values here. The derived enums
            // (RecordingOnDemandOption, DialToneProduct, BoxOnButtonBehavior,
            // DynamicIntercomReceiveCallMode) are not set, so they hold their enum's zero value
            // until their string is assigned, not the fallback their switch would choose.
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
        /// Populate with DefaultValue makes a missing key deserialize as true rather than as the
        /// bool default of false.
        /// </summary>
        [JsonProperty(PropertyName = "voiceRecordingAGC", DefaultValueHandling = DefaultValueHandling.Populate), DefaultValue(true)]
        public bool VoiceRecordingAgc { get; set; }
        public bool VoiceRecordingStereo { get; set; }

        /// <summary>
        /// SetDialToneProduct compares DialToneProducts with these constants: "CLICKTOCALL" gives
        /// ClickToCall, "CLOUDDIALTONE" gives CloudDialTone, and "clicktocall" gives
        /// FeatureDisabled.
        /// </summary>
        public const string ClickToCallProduct = "CLICKTOCALL";
        public const string CloudDialToneProduct = "CLOUDDIALTONE";

        /// <summary>
        /// Keeps the raw text so the getter, and so serialization, returns exactly what was
        /// assigned, while RecordingOnDemandOption holds its interpreted value.
        /// </summary>
        private string _voiceRecordingOption;
        /// <summary>
        /// The setter also updates RecordingOnDemandOption, so deserializing this string keeps the
        /// enum in step with it.
        /// </summary>
        public string VoiceRecordingOption
        {
            get => _voiceRecordingOption;
            set
            {
                _voiceRecordingOption = value;
                // The field is stored before the enum is derived. A JSON null reaches here as null
                // and so sets AlwaysOn.
                SetRecordOption(value);
            }
        }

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
                // Null or any unrecognised text, including different casing, falls back to
                // AlwaysOn.
                default:
                    RecordingOnDemandOption = RecordingOptions.AlwaysOn;
                    break;
            }
        }

        /// <summary>
        /// This is not JsonIgnore, so it can also be read from data directly, and
        /// VoiceRecordingOption overwrites it whenever that key is applied later.
        /// </summary>
        public RecordingOptions RecordingOnDemandOption { get; set; }
        public string OnHookRing { get; set; }
        public string OnHookRingTone { get; set; }
        public string OffHookRing { get; set; }
        public string OffHookRingTone { get; set; }
        public string ColorScheme { get; set; }
        public bool EnableSoftRelogin { get; set; }

        /// <summary>
        /// The JSON key differs from the property name, so renaming this property doesn't change
        /// the key it is read from or written to.
        /// </summary>
        [JsonProperty(PropertyName = "recordingServerURI")]
        public string RecordingServerUri { get; set; }
        public string RecordingServiceGateway { get; set; }
        public bool GlobalMute { get; set; }
        public bool IntercomMute { get; set; }

        /// <summary>
        /// The data key is "privacy"; the property name does not affect it.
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
        /// With Populate, a payload that lacks both keys ends with Shoutdowns true and Intercoms
        /// false. DefaultValue(false) on a bool matches the CLR default, so it changes nothing for
        /// a missing key.
        /// </summary>
        [JsonProperty(PropertyName = "AudioHistoryEnableShoutdowns", DefaultValueHandling = DefaultValueHandling.Populate), DefaultValue(true)]
        public bool AudioHistoryEnableShoutdowns { get; set; }
        [JsonProperty(PropertyName = "AudioHistoryEnableIntercoms", DefaultValueHandling = DefaultValueHandling.Populate), DefaultValue(false)]
        public bool AudioHistoryEnableIntercoms { get; set; }
        public int AudioHistoryMaxRecordTimeSec { get; set; }
        public int AudioHistoryCallRecordShowTimeSec { get; set; }
        public int UiVer { get; set; }


        public int NewConnectionPeriod { get; set; }



        public int LimitInvitation { get; set; }
        public int Region { get; set; }
        public int AppType { get; set; }
        /// <summary>
        /// Nothing in this class links AppType to ApplicationType; each is read from its own key
        /// and they can disagree.
        /// </summary>
        public ApplicationType ApplicationType { get; set; }


        public bool WarningToneEnabled { get; set; }
        public int WarningToneVolume { get; set; }
        public bool EnableEntranceTone { get; set; }
        public int IcmTonesVolume { get; set; }
        public bool WarningToneLocalNotificationEnabled { get; set; }
        public bool IcmBeepToneNotificationEnabled { get; set; }
        public bool ShoutDownNotificationEnabled { get; set; }
        /// <summary>
        /// DefaultValue with Populate acts only while deserializing. A General built with new keeps
        /// 0 here and 0 in DtmfTonesVolumeDBm0, and false in the bools whose attribute default is
        /// true, such as VoiceRecordingAgc and BroadcastOpt.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate), DefaultValue(-25)]
        public int EntranceToneVolume { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate), DefaultValue(24)]
        public int DtmfTonesVolumeDBm0 { get; set; }
        public bool Transcription { get; set; }
        public bool Annotation { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate), DefaultValue(true)]
        public bool BroadcastOpt { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate), DefaultValue(true)]
        public bool TransmitFilterEnable { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate), DefaultValue(false)]
        public bool TransmitFilterNoiseEnable { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate), DefaultValue(1334)]
        public int TransmitFilterNoiseFreqHz { get; set; }

        public bool EnableBroadcastStream { get; set; }
        public bool EnableUserAudioBroadcast { get; set; }
        public bool DefaultToHandset { get; set; }

        public bool EnableVdiReconnect { get; set; }

        public int KeepAliveTimeMs { get; set; }
        public int KeepAliveTimeoutMs { get; set; }


        private string _dialToneProducts;
        /// <summary>
        /// The setter sets DialToneProduct as well. Matching against the constants is exact and
        /// case sensitive, and anything else disables the feature.
        /// </summary>
        public string DialToneProducts
        {
            get => _dialToneProducts;
            set
            {
                _dialToneProducts = value;
                // A JSON null or an empty string gives FeatureDisabled, so such a key replaces a
                // cloud dial tone that ForceCdt set earlier.
                SetDialToneProduct(value);
            }
        }
        public int ClickToDial { get; set; }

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
        /// Derived from DialToneProducts or ForceCdt and never serialized, so its value is rebuilt
        /// only through those setters.
        /// </summary>
        [JsonIgnore]
        public DialPlanProduct DialToneProduct { get; private set; }
        /// <summary>
        /// Changed only through the DynamicIntercomReceiveCall setter; the private setter keeps
        /// other code from writing it directly.
        /// </summary>
        [JsonIgnore]
        public ReceiveCallMode DynamicIntercomReceiveCallMode { get; private set; }
        /// <summary>
        /// Changed only through the BoxOnBehavior setter, and, like the other derived enums, not
        /// written back to the data.
        /// </summary>
        [JsonIgnore]
        public BoxOnButtonBehavior BoxOnButtonBehavior { get; private set; }
        public bool IsMultiPressEnabled { get; set; }
        public bool DisableOnLockedScreen { get; set; }






        /// <summary>
        /// These are nullable so that a key absent from the data stays null and can be told apart
        /// from an explicit false.
        /// </summary>
        public bool? C2CScreenOpen { get; set; }
        public bool? AlwaysOnTop { get; set; }
        public bool? AutoLogin { get; set; }
        public bool? AutoStart { get; set; }
        // PROFESSIONAL SETTINGS

        public const string Momentary = "MOMENTARY";
        /// <summary>
        /// Only this constant changes the outcome of SetBoxOnBehavior, because the Momentary case
        /// and the default case give the same result.
        /// </summary>
        public const string Latching = "LATCHING";



        public int MaxShoutdownCount { get; set; }
        public bool EnableButtonThrottle { get; set; }
        public bool EnableRemoteActiveButtonFlashing { get; set; }
        public int MaxButtons { get; set; }
        public int MaxShoutDownButtons { get; set; }
        private string _boxOnBehavior;
        /// <summary>
        /// Setting this string updates BoxOnButtonBehavior. Only "LATCHING" gives latching, and
        /// null or anything else gives momentary.
        /// </summary>
        public string BoxOnBehavior
        {
            get => _boxOnBehavior;
            set
            {
                _boxOnBehavior = value;
                SetBoxOnBehavior(value);
            }
        }

        private void SetBoxOnBehavior(string boxOnBehavior)
        {
            switch (boxOnBehavior)
            {
                // This case is kept apart from the default, but both assign Momentary:
                // "MOMENTARY", "latching" and null all end as Momentary.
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

        public int MaxButtonProfessionalLimit { get; set; }
        public bool EnableFirmLine { get; set; }
        public bool TurnPortMultiplex { get; set; }
        public int DefaultShoutDownDevice { get; set; }
        public int DefaultRingDownDevice { get; set; }
        public int DefaultPbxDevice { get; set; }
        public int DefaultIntercomDevice { get; set; }
        public int DefaultCloudDialToneDevice { get; set; }


        public bool IcmDoNotDisturb { get; set; }
        /// <summary>
        /// Null here means the key was absent, as distinct from an explicit true or false.
        /// </summary>
        public bool? SfuEnabled { get; set; }


        /// <summary>
        /// The attribute default equals the bool's own default, so a missing key gives false either
        /// way.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate), DefaultValue(false)]
        public bool EnableSubscribeOpt { get; set; }



        public bool RememberDeviceOnHeldCalls { get; set; }

        /// <summary>
        /// The constructor value holds only while the key is absent. An explicit JSON null replaces
        /// it with null, because null values are applied by default.
        /// </summary>
        public string PingAddress { get; set; }
        public int RecordingFileExpiryInSeconds { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate), DefaultValue(false)]
        public bool SingleSoShout { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate), DefaultValue(false)]
        public bool SingleSoRing { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate), DefaultValue(false)]
        public bool CertificatePinningValidationEnabled { get; set; }

        /// <summary>
        /// The data key "dynamicIcmAutoAnswer" maps to this bool. It is independent of
        /// DynamicIntercomReceiveCall, whose "AutoAnswer" mode neither setter ties to this flag.
        /// </summary>
        [JsonProperty(PropertyName = "dynamicIcmAutoAnswer")]
        public bool SipDynamicIcmAutoAnswer { get; set; }
        /// <summary>
        /// Setting this string updates DynamicIntercomReceiveCallMode. Exact "AutoAnswer" or
        /// "AutoSpeaker" match, and anything else, null included, gives Ring.
        /// </summary>
        public string DynamicIntercomReceiveCall
        {
            // Returns the raw assigned text, not the mode derived from it.
            get => _dynamicIntercomReceiveCall;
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

        /// <summary>
        /// Holds the last text assigned to DynamicIntercomReceiveCall. Field order doesn't matter
        /// in C#, so declaring it after the property is fine.
        /// </summary>
        private string _dynamicIntercomReceiveCall;
        private bool? _forceCdt;

        /// <summary>
        /// Write only and not serialized. A value that differs from the current cloud dial tone
        /// state sets CloudDialTone. Both true and false can do this, and false never clears it.
        /// </summary>
        [JsonIgnore]
        public bool? ForceCdt
        {
            set
            {
                // Null leaves DialToneProduct unchanged. Setting DialToneProducts later overrides
                // whatever this setter applied.
                if (value.HasValue && value.Value != (DialToneProduct == DialPlanProduct.CloudDialTone))
                {
                    // Worked cases: with FeatureDisabled, true gives true != false, so
                    // CloudDialTone is set; with FeatureDisabled, false gives false != false, so
                    // nothing changes; with CloudDialTone, false gives false != true and reassigns
                    // CloudDialTone, leaving it unchanged; with ClickToCall, true switches to
                    // CloudDialTone.
                    DialToneProduct = DialPlanProduct.CloudDialTone;
                }

                // The value is stored whether or not DialToneProduct changed, including null.
                _forceCdt = value;
            }
        }

        public bool ExpectedCloudHub { get; set; }
        public bool RequestApprovalEnabled { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate), DefaultValue(false)]
        public bool ChannelizedRecording { get; set; }
        public int UseModerateAec { get; set; }
        public bool EnableAudioLvlExtForSfu { get; set; }

        public int AudioDevicePolicyPrimary { get; set; }
        public int AudioDevicePolicyLeftHandset { get; set; }
        public int AudioDevicePolicyRightHandset { get; set; }
    }
}
