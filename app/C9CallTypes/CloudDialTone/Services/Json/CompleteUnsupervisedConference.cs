/*
 * Instant-message payload that completes an unsupervised conference. It names the target, the
 * meeting id and both the SFU and source socket ids, alongside the request ref and the conference
 * action.
 */
using Newtonsoft.Json;
using DrameNix.Common.Components.Gateway.InstantMessage;

namespace C9CallTypes.CloudDialTone.Services.Json
{
    public class CompleteUnsupervisedConference : IInstantMessage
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
}
