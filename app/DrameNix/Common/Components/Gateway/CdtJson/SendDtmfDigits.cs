/*
 * Builds a DTMF JSON body with the fixed type "dtmf" and passes the digits through
 * PhoneStringExtensions.GetPhoneNumber before storing them. It does not implement
 * IInstanceMessage, so ToJson does not apply to it.
 */
using DrameNix.Common.Models;
using Newtonsoft.Json;

namespace DrameNix.Common.Components.Gateway.CdtJson
{

    public class SendDtmfDigits
    {
        public SendDtmfDigits(string vcName, string digits)
        {
            VcName = vcName;
            Digits = PhoneStringExtensions.GetPhoneNumber(digits);
        }
        [JsonProperty("type")]
        public string Type => "dtmf";

        [JsonProperty("vc_name")]
        public string VcName { get; set; }

        [JsonProperty("digits")]
        public string Digits { get; set; }
    }
}
