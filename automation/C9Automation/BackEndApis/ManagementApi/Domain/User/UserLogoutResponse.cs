/*
 * Reply to a logout request, carrying only the request id as a string.
 */
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.ManagementApi.Domain.User
{
    public class UserLogoutResponse
    {
        [JsonProperty("requestId")]
        public string RequestId { get; set; }
    }
}
