/*
 * Carries one button subscriber's user id, username and names, mapped by Json.NET to the camelCase
 * keys in the attributes; every field is nullable.
 */
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.Domain.Connection
{
    public class ButtonSubscriberInfo
    {
        [JsonProperty("userId")]
        public int? UserId { get; set; }

        [JsonProperty("username")]
        public string Username { get; set; }

        [JsonProperty("firstName")]
        public string FirstName { get; set; }

        [JsonProperty("lastName")]
        public string LastName { get; set; }
    }
}
