/*
 * Describes one invited intercom user. Besides the name fields, it adds a userHasButton flag that
 * ButtonSubscriberInfo lacks; every value is nullable.
 */
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.Domain.Connection
{
    public class IntercomConnectionUserInfo
    {
        [JsonProperty("userId")]
        public int? UserId { get; set; }

        [JsonProperty("username")]
        public string Username { get; set; }

        [JsonProperty("userHasButton")]
        public bool? UserHasButton { get; set; }

        [JsonProperty("firstName")]
        public string FirstName { get; set; }

        [JsonProperty("lastName")]
        public string LastName { get; set; }
    }
}
