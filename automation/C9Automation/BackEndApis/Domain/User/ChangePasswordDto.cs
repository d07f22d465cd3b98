/*
 * Request body for a password change, carrying the username and the old and new passwords under
 * keys named exactly as the properties.
 */
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.Domain.User
{
    public class ChangePasswordDto
    {
        [JsonProperty]
        public string Username { get; set; }

        [JsonProperty]
        public string OldPassword { get; set; }

        [JsonProperty]
        public string NewPassword { get; set; }
    }
}
