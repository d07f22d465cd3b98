/*
 * Describes a near-end participant entry holding only the user name.
 */
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.CallDataApi.Domain
{
    public class NearEndUserView
    {
        [JsonProperty]
        public string NearEndUserName { get; set; }
    }
}
