/*
 * Response body holding the id of a created test user under the userId key.
 */
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.InternalUserService
{
    public class AddTestUserResponse
    {
        [JsonProperty("userId")]
        public int UserId { get; set; }
    }
}
