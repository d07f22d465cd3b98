/*
 * DTMF payload. The constructor fixes type to "dtmf" and stores the digits after passing them
 * through GetPhoneNumber, not the raw input. It does not implement IInstantMessage.
 */
using DrameNix.Common.Models;
using Newtonsoft.Json;

namespace C9CallTypes.CloudDialTone.Services.Json
{
    public class SendDtmfDigits
    {
        public SendDtmfDigits(string vcName, string digits)
        {
            Type = "dtmf";
            VcName = vcName;
            Digits = digits.GetPhoneNumber();
        }

        [JsonProperty("type")]
        public string Type { get; }

        [JsonProperty("vc_name")]
        public string VcName { get; set; }

        [JsonProperty("digits")]
        public string Digits { get; set; }
    }
}
