/*
 * Payload asking the conference to play a tone file at a given volume to the participant
 * identified by pid and target.
 */
using DrameNix.Common.Components.Gateway.InstantMessage;
using Newtonsoft.Json;

namespace C9CallTypes.CloudDialTone.Services.Json
{
    public class ConferencePlayTone : IInstantMessage
    {
        [JsonProperty("ref")]
        public string Ref { get; set; }

        /// <summary>
        /// Get-only with a fixed value, so every instance serialises the "playTone" action and
        /// callers cannot change it.
        /// </summary>
        [JsonProperty("cdt_conference_action")]
        public string CdtConferenceAction { get; } = "playTone";

        [JsonProperty("pid")]
        public string Pid { get; set; }

        [JsonProperty("target")]
        public string Target { get; set; }

        [JsonProperty("file")]
        public string FileName { get; set; }

        [JsonProperty("volume")]
        public double Volume { get; set; }
    }
}
