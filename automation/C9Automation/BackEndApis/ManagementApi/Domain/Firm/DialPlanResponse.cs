/*
 * Response holding a version string and the list of dial plans, each read into a DialplanView.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.ManagementApi.Domain.Firm
{
    public class DialPlanResponse
    {
        [JsonProperty]
        public string Version { get; set; }

        [JsonProperty]
        public List<DialplanView> DialPlans { get; set; }

    }
}
