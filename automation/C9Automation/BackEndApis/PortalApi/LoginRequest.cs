/*
 * Carries portal login fields as a settable object that Newtonsoft.Json serializes under the key
 * names given in each JsonProperty attribute.
 */
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.PortalApi
{
    public class LoginRequest
    {
        [JsonProperty("auth")]
        public string Auth { get; set; }
        [JsonProperty("username")]
        public string Username { get; set; }
        [JsonProperty("password")]
        public string Password { get; set; }
        [JsonProperty("tfValue")]
        public string TfValue { get; set; }
    }
}
