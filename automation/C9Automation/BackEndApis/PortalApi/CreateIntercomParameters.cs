using Newtonsoft.Json;

namespace C9Automation.BackEndApis.PortalApi
{
    /// <summary>
    /// Settings for creating an intercom call button, sent as JSON.
    /// </summary>
    public class CreateIntercomParameters
    {
        /// <summary>
        /// Text on the button to be clicked in order to create the call
        /// and send invitation
        /// </summary>
        [JsonProperty("buttonLabel")]
        public string ButtonLabel { get; }
        /// <summary>
        /// List of chosen internal members in space-separated format
        /// </summary>
        [JsonProperty("invitedUsers")]
        public string InvitedUsers { get; set; }
        /// <summary>
        /// List of chosen groups in comma-separated format
        /// </summary>
        [JsonProperty("invitedGroups")]
        public string InvitedGroups { get; set; }
        /// <summary>
        /// True if SIP address is to be assigned to the conference,
        /// false otherwise
        /// </summary>
        [JsonProperty("sip")]
        public bool Sip { get; set; }
        /// <summary>
        /// True if invitation by email is to be sent out,
        /// false otherwise
        /// </summary>
        [JsonProperty("sendInvite")]
        public bool? SendInvite { get; set; }
        /// <summary>
        /// Id of the recording setting: 
        /// 1 = record participants automatically; 
        /// 2 = user can record manually;
        /// 3 = no recording;
        /// default setting is 1
        /// </summary>
        [JsonProperty("recordingOptionId")]
        public int? RecordingOptionId { get; set; }
        /// <summary>
        /// True if the conference is to be set with intercom lock
        /// by default, false otherwise
        /// </summary>
        [JsonProperty("intercomMuteExcluded")]
        public bool? IntercomMuteExcluded { get; set; }

        /// <summary>
        /// Users and groups start as empty strings instead of null, so they serialize as "" rather
        /// than null. RecordingOptionId starts at 1, which matches the default in its summary.
        /// SendInvite and IntercomMuteExcluded stay null, while Sip is false unless it is set.
        /// </summary>
        public CreateIntercomParameters(string buttonLabel)
        {
            ButtonLabel = buttonLabel;
            InvitedUsers = string.Empty;
            InvitedGroups = string.Empty;
            RecordingOptionId = 1;
        }
    }
}
