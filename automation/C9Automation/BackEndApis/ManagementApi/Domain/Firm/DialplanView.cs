/*
 * One dial plan entry. The id is nullable, so an absent id stays null, and the dialing rules are
 * kept as one unparsed string.
 */
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.ManagementApi.Domain.Firm
{
    public class DialplanView
    {
        [JsonProperty]
        public long? DialPlanId { get; set; }

        [JsonProperty]
        public string DialPlanName { get; set; }

        [JsonProperty]
        public string DialingRules { get; set; }

        [JsonProperty]
        public string DialPlanType { get; set; }
    }
}
