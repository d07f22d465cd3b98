using System.Collections.Generic;

using Newtonsoft.Json;

using C9Automation.BackEndApis.Domain.User;
using C9Automation.Tools;
using C9Automation.BackEnd;

namespace C9Automation.BackEndApis.ManagementApi.Domain.User
{
    /// <summary>
    /// Application settings as read from or sent to the service. Nullable flags let "not set"
    /// differ from false.
    /// </summary>
    public class ApplicationSettings: IDuplicatable<ApplicationSettings>
    {
        [JsonProperty("role")]
        public string Role { get; set; }

        /// <summary>
        /// Values can be : "android", "iphone", "browser", "windows", "mac", "webservice" or "office"  
        /// </summary>
        [JsonProperty("applicationType")]
        public string ApplicationType { get; set; }

        [JsonProperty("voiceRecording")]
        public bool? VoiceRecording { get; set; }

        [JsonProperty("recordingSettings")]
        public RecordingSettings RecordingSettings { get; set; }

        [JsonProperty("dialtoneProduct")]
        public string DialToneProduct { get; set; }

        // Whether transcription is enabled for this user. Values: true or false. This setting is only available for users at firms where transcription is permitted.
        [JsonProperty("transcription")]
        public bool? Transcription { get; set; }

        // Set to true to enable use of the Hoots feature on iOS and Android apps. Set to false to turn off use of the Hoots feature on iOS and Android apps.
        [JsonProperty("hootsEnabled")]
        public bool? HootsEnabled { get; set; }

        // Whether the Hoots popup is enabled for this user in the CommPortal or Desktop client. Note that you must set hootsEnabled to true in order to control popups with this value. Values: true or false.
        [JsonProperty("hootsPopupEnabled")]
        public bool? HootsPopupEnabled { get; set; }

        /// <summary>
        /// Whether the user can use call back in web client or desktop client. Values : true or false
        /// </summary>
        [JsonProperty("clickToCallEnabled")]
        public bool? ClickToCallEnabled { get; set; }

        /// <summary>
        /// Whether the user can use Intercom broadcasts in the web client or desktop client. Values : true or false
        /// </summary>
        [JsonProperty("broadcastEnabled")]
        public bool? BroadcastEnabled { get; set; }

        /// <summary>
        /// Null means the list was not supplied. Duplicate keeps null as null.
        /// </summary>
        [JsonProperty("broadCastIds")]
        public List<int> BroadCastIds { get; set; }

        /// <summary>
        /// Whether to enable the dynamic intercom on this user’s canvas. Note that you must enable the user’s intercom toggle capabilities to actually use the dynamic intercom Values : true or false
        /// </summary>
        [JsonProperty("dynamicIntercomEnabled")]
        public bool? DynamicIntercomEnabled { get; set; }
        /// <summary>
        /// Values : “ignore”, “buddies_only”, “public_only” or “both”  
        /// </summary>
        [JsonProperty("privacy")]
        public string Privacy { get; set; }

        /// <summary>
        /// Unlike the other flags this one is not nullable, so an unset value reads as false and is
        /// copied as false.
        /// </summary>
        [JsonProperty("globalMute")]
        public bool GlobalMute { get; set; }

        [JsonProperty("rememberDeviceOnHeldCalls")]
        public bool? RememberDeviceOnHeldCalls { get; set; }

        /// <summary>
        /// Values : 0 to 100
        /// </summary>
        [JsonProperty("intercomToneVolume")]
        public int? IntercomToneVolume { get; set; }

        [JsonProperty("voiceViaWebProxy")]
        public bool? VoiceViaWebProxy { get; set; }

        /// <summary>
        /// <para>
        /// To remove all existing custom fields and replace them with just the values in the request, submit a request with an empty array of customFields. To update one or more custom fields, specify just those custom fields in the request. Fields not included in the request will not be updated or removed
        /// </para>
        // Optional. 
        // Update custom user fields.
        // firmSettings/customFields for firm custom field definitions
        /// </summary>
        [JsonProperty("customFields")]
        public List<CustomField> CustomFields { get; set; }

        /// <summary>
        /// The user’s dial plan region. Needs to match the value of dialplan region in the firm’s configuration of AEB. This value is generally in all caps. Use this setting to help users call extensions in remote offices. Note: if the user makes calls through the datacenter and not a firm-level trunk, the role of the user needs to have privileges for local dialplan, and the call must be local.
        /// </summary>
        [JsonProperty("dialplanRegion")]
        public string DialplanRegion { get; set; }

        /// <summary>
        /// The c9 dial plan this user will use.
        /// </summary>
        [JsonProperty("c9DialPlan")]
        public string C9DialPlan { get; set; }

        /// <summary>
        /// Whether the user is visible to external firms in CommPortal.
        /// </summary>
        [JsonProperty("visibleExternal")]
        public bool? VisibleExternal { get; set; }

        /// <summary>
        /// Nullable like the other optional flags, so an unset value stays distinct from false.
        /// </summary>
        [JsonProperty("limitAcceptingInvitations")]
        public bool? LimitAcceptingInvitations { get; set; }

        /// <summary>
        /// Whether to enable 2 minute playback of Intercom audio Values: true or false
        /// </summary>
        [JsonProperty("twoMinutePlayback")]
        public bool? TwoMinutePlayback { get; set; }

        /// <summary>
        /// Whether to enable warnings about SVDI device limitations Values: true or false
        /// </summary>
        [JsonProperty("vdiCloudhubWarnings")]
        public bool? VdiCloudhubWarnings { get; set; }

        /// <summary>
        /// Whether the user can mute Intercom in CommPortal Values: true or false
        /// </summary>
        [JsonProperty("intercomMute")]
        public bool? IntercomMute { get; set; }

        [JsonProperty("tcpMultiplexing")]
        public bool? TcpMultiplexing { get; set; }

        

        /// <summary>
        /// Nested settings and lists go through Duplicate rather than being assigned, so changing
        /// the copy's lists does not change the source. Value-typed and nullable fields are copied
        /// by assignment.
        /// </summary>
        public ApplicationSettings Duplicate()
        {
            return new ApplicationSettings()
            {
                Role = Role?.Duplicate(),
                ApplicationType = ApplicationType?.Duplicate(),
                VoiceRecording = VoiceRecording,
                RecordingSettings = RecordingSettings?.Duplicate(),
                DialToneProduct = DialToneProduct?.Duplicate(),
                Transcription = Transcription,
                HootsEnabled = HootsEnabled,
                HootsPopupEnabled = HootsPopupEnabled,
                ClickToCallEnabled = ClickToCallEnabled,
                BroadcastEnabled = BroadcastEnabled,
                BroadCastIds = BroadCastIds?.Duplicate(),
                DynamicIntercomEnabled = DynamicIntercomEnabled,
                Privacy = Privacy?.Duplicate(),
                GlobalMute = GlobalMute,
                RememberDeviceOnHeldCalls = RememberDeviceOnHeldCalls,
                IntercomToneVolume = IntercomToneVolume,
                VoiceViaWebProxy = VoiceViaWebProxy,
                CustomFields = CustomFields?.Duplicate(),
                DialplanRegion = DialplanRegion?.Duplicate(),
                C9DialPlan = C9DialPlan?.Duplicate(),
                VisibleExternal = VisibleExternal,
                LimitAcceptingInvitations = LimitAcceptingInvitations,
                TwoMinutePlayback = TwoMinutePlayback,
                VdiCloudhubWarnings = VdiCloudhubWarnings,
                IntercomMute = IntercomMute,
                TcpMultiplexing = TcpMultiplexing,
            };
        }
    }

}
