/*
 * Payload UnsupervisedOnCallFarendUser.Drop sends, with the disconnect-farend action string in
 * "im" and the reference number in "vc_name".
 */
using DrameNix.Common.Components.Gateway.InstantMessage;
using Newtonsoft.Json;

namespace C9CallTypes.CloudDialTone.Services.Json
{
    public class ConferenceDisconnectFarend : IInstantMessage
    {
        [JsonProperty("im")]
        public string Im { get; set; }

        [JsonProperty("vc_name")]
        public string VcName { get; set; }
    }
}
