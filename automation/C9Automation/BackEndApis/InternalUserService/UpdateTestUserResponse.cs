/*
 * Response envelope with a status message, a status code and an array of user id records; a
 * missing status key reads as 0.
 */
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.InternalUserService
{
    public class UpdateTestUserResponse
    {
        [JsonProperty("statusMsg")]
        public string StatusMessage { get; set; }

        [JsonProperty("data")]
        public AddTestUserResponse[] Data { get; set; }

        [JsonProperty("status")]
        public int StatusCode { get; set; }
    }
}
