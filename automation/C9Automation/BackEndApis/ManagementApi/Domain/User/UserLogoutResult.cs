/*
 * Outcome of a logout request: error and result lists of strings, and a nullable Status that stays
 * null when the key is absent.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.ManagementApi.Domain.User
{
    public class UserLogoutResult
    {
        [JsonProperty("errors")]
        public List<string> Errors { get; set; }

        [JsonProperty("results")]
        public List<string> Results { get; set; }

        [JsonProperty("status")]
        public Status? Status { get; set; }
    }
}
