/*
 * Payload that turns recording on or off for a meeting, addressed by pid, target and meeting id.
 */
using DrameNix.Common.Components.Gateway.InstantMessage;
using Newtonsoft.Json;

namespace C9CallTypes.CloudDialTone.Services.Json
{
    public class ConferenceUpdateRecording : IInstantMessage
    {
        [JsonProperty("ref")]
        public string Ref { get; set; }

        /// <summary>
        /// Fixed and get-only, so every instance sends the same action.
        /// </summary>
        [JsonProperty("cdt_conference_action")]
        public string CdtConferenceAction { get; } = "updaterec";

        [JsonProperty("pid")]
        public string Pid { get; set; }

        [JsonProperty("target")]
        public string Target { get; set; }

        [JsonProperty("meetingid")]
        public string MeetingId { get; set; }

        [JsonProperty("recording")]
        public bool Recording { get; set; }
    }
}
