/*
 * Code and description pair for a multi-factor authentication type, both nullable.
 */
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.Domain.User
{
    public class MfaType
    {
        [JsonProperty("code")]
        public int? Code { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }
    }
}
