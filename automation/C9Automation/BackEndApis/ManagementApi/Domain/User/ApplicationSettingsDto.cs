using System.Collections.Generic;

using Newtonsoft.Json;

using C9Automation.BackEndApis.Domain.User;
using C9Automation.Tools;
using C9Automation.BackEnd;

namespace C9Automation.BackEndApis.ManagementApi.Domain.User
{
    /// <summary>
    /// Request-side settings used by create and update. It has no Role or DialToneProduct, makes
    /// GlobalMute nullable, and adds RetentionPolicy.
    /// </summary>
    public class ApplicationSettingsDto
    {
        /// <summary>
        /// Values can be : "android", "iphone", "browser", "windows", "mac", "webservice" or "office"  
        /// </summary>
        [JsonProperty("applicationType")]
        public string ApplicationType { get; set; }

        [JsonProperty("voiceRecording")]
        public bool? VoiceRecording { get; set; }

        /// <summary>
        /// Uses the Dto form of recording settings, not the RecordingSettings type held by
        /// ApplicationSettings.
        /// </summary>
        [JsonProperty("recordingSettings")]
        public RecordingSettingsDto RecordingSettings { get; set; }

        // Whether transcription is enabled for this user. Values: true or false. This setting is only available for users at firms where transcription is permitted.
        [JsonProperty("transcription")]
        public bool? Transcription { get; set; }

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
        /// Null leaves the ids unspecified; an empty list is a separate value.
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
        /// Nullable here, unlike ApplicationSettings, so a request can leave global mute
        /// unspecified.
        /// </summary>
        [JsonProperty("globalMute")]
        public bool? GlobalMute { get; set; }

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
        /// Optional. Configure the retention policy by providing the retention unit and retention period. This setting is only available for users who have call recording enabled for their account.
        /// </summary>
        [JsonProperty("retentionPolicy")]
        public RetentionPolicyDto RetentionPolicy { get; set; }

        /// <summary>
        /// Whether the user is visible to external firms in CommPortal.
        /// </summary>
        [JsonProperty("visibleExternal")]
        public bool? VisibleExternal { get; set; }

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
        /// Null leaves this setting unspecified in the request.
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

        /// <summary>
        /// Null leaves this setting unspecified in the request.
        /// </summary>
        [JsonProperty("tcpMultiplexing")]
        public bool? TcpMultiplexing { get; set; }

    }

}
