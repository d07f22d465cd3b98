/*
 * Conference-split payload carrying the request ref, an action string and the target and base
 * parties.
 */
using Newtonsoft.Json;
using DrameNix.Common.Components.Gateway.InstantMessage;

namespace C9CallTypes.CloudDialTone.Services.Json
{
    public class ConferenceSplit : IInstantMessage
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
}
