/*
 * Instant-message payload that completes a transfer. It sends ref, type, target and the vc_name
 * value, each under its lowercase JSON key.
 */
using DrameNix.Common.Components.Gateway.InstantMessage;
using Newtonsoft.Json;

namespace C9CallTypes.CloudDialTone.Services.Json
{
    public class CompleteTransfer : IInstantMessage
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
