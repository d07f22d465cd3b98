/*
 * Defines JSON bodies for conference, transfer and disconnect messages, each implementing
 * IInstanceMessage so it can be serialized with ToJson. Every property carries an explicit
 * lowercase JsonProperty name, so the wire names stay fixed whatever the C# names are. Most types
 * leave cdt_conference_action for the caller to fill. ConferencePlayTone and
 * ConferenceUpdateRecording fix it with a get-only property.
 */
using Newtonsoft.Json;

namespace DrameNix.Common.Components.Gateway.CdtJson
{

    /// <summary>
    /// Carries ref, action, supervisor, base, target, conference id and SfuSocketId; ConfId is
    /// written as conferenceid.
    /// </summary>
    public class CompleteConference : IInstanceMessage
    {
        [JsonProperty("ref")]
        public string Ref { get; set; }

        [JsonProperty("cdt_conference_action")]
        public string CdtConferenceAction { get; set; }

        [JsonProperty("supervisor")]
        public string Supervisor { get; set; }

        [JsonProperty("base")]
        public string Base { get; set; }

        [JsonProperty("target")]
        public string Target { get; set; }

        [JsonProperty("conferenceid")]
        public string ConfId { get; set; }

        [JsonProperty("sfusocketid")]
        public string SfuSocketId { get; set; }
    }

    /// <summary>
    /// Unlike CompleteConference it has no supervisor or base; it names the meeting by meetingid
    /// and adds a source socket id.
    /// </summary>
    public class CompleteUnsupervisedConference : IInstanceMessage
    {
        [JsonProperty("ref")]
        public string Ref { get; set; }

        [JsonProperty("cdt_conference_action")]
        public string CdtConferenceAction { get; set; }

        [JsonProperty("target")]
        public string Target { get; set; }

        [JsonProperty("meetingid")]
        public string MeetingId { get; set; }

        [JsonProperty("sfusocketid")]
        public string SfuSocketId { get; set; }

        [JsonProperty("srcsocketid")]
        public string SrcSocketId { get; set; }
    }

    public class ConferenceSplit : IInstanceMessage
    {
        [JsonProperty("ref")]
        public string Ref { get; set; }

        [JsonProperty("cdt_conference_action")]
        public string CdtConferenceAction { get; set; }

        [JsonProperty("target")]
        public string Target { get; set; }

        [JsonProperty("base")]
        public string Base { get; set; }
    }

    public class ConferenceChange : IInstanceMessage
    {
        [JsonProperty("ref")]
        public string Ref { get; set; }

        [JsonProperty("cdt_conference_action")]
        public string CdtConferenceAction { get; set; }

        [JsonProperty("pid")]
        public string Pid { get; set; }

        [JsonProperty("target")]
        public string Target { get; set; }
    }

    public class ConferencePlayTone : IInstanceMessage
    {
        [JsonProperty("ref")]
        public string Ref { get; set; }

        /// <summary>
        /// Get-only with an initializer, so every instance serializes "playTone" and callers cannot
        /// change it; Volume is written as a JSON number.
        /// </summary>
        [JsonProperty("cdt_conference_action")] public string CdtConferenceAction { get; } = "playTone";

        [JsonProperty("pid")]
        public string Pid { get; set; }

        [JsonProperty("target")]
        public string Target { get; set; }
        [JsonProperty("file")]
        public string FileName { get; set; }

        [JsonProperty("volume")]
        public double Volume { get; set; }
    }

    /// <summary>
    /// Uses the im and vc_name pair that LockAppearance also starts with, instead of ref and an
    /// action.
    /// </summary>
    public class ConferenceDisconnectFarend : IInstanceMessage
    {
        [JsonProperty("im")]
        public string Im { get; set; }

        [JsonProperty("vc_name")]
        public string VcName { get; set; }
    }

    public class ConferenceUpdateRecording : IInstanceMessage
    {
        [JsonProperty("ref")]
        public string Ref { get; set; }

        /// <summary>
        /// Fixed to "updaterec" the same way as in ConferencePlayTone; Recording is written as a
        /// JSON boolean.
        /// </summary>
        [JsonProperty("cdt_conference_action")] public string CdtConferenceAction { get; } = "updaterec";

        [JsonProperty("pid")]
        public string Pid { get; set; }

        [JsonProperty("target")]
        public string Target { get; set; }

        [JsonProperty("meetingid")]
        public string MeetingId { get; set; }

        [JsonProperty("recording")]
        public bool Recording { get; set; }
    }

    /// <summary>
    /// Uses type rather than cdt_conference_action to name the operation.
    /// </summary>
    public class CompleteTransfer : IInstanceMessage
    {
        [JsonProperty("ref")]
        public string Ref { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("vc_name")]
        public string VcName { get; set; }

        [JsonProperty("target")]
        public string Target { get; set; }
    }
}
