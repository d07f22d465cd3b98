/*
 * Instant-message payload, serialised with Newtonsoft, that completes a supervised conference. It
 * carries the request ref, the action, the supervisor, base and target parties, the conference id
 * and the SFU socket id.
 */
using Newtonsoft.Json;
using DrameNix.Common.Components.Gateway.InstantMessage;

namespace C9CallTypes.CloudDialTone.Services.Json
{
    public class CompleteConference : IInstantMessage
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
        /// <summary>
        /// Written under the key "conferenceid", not the property name.
        /// </summary>
        [JsonProperty("conferenceid")]
        public string ConfId { get; set; }
        [JsonProperty("sfusocketid")]
        public string SfuSocketId { get; set; }
    }
}
