/*
 * Conference-change payload. UnsupervisedOnCallFarendUser.Mute fills it with a mute or unmute
 * action string, the gateway peer id as pid and the C9 reference number as target.
 */
using Newtonsoft.Json;
using DrameNix.Common.Components.Gateway.InstantMessage;

namespace C9CallTypes.CloudDialTone.Services.Json
{
    public class ConferenceChange : IInstantMessage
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
}
