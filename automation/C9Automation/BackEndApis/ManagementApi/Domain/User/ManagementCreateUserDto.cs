using Newtonsoft.Json;

namespace C9Automation.BackEndApis.ManagementApi.Domain.User
{
    /// <summary>
    /// Body for creating a user.
    /// </summary>
    public class ManagementCreateUserDto
    {
        [JsonProperty("userName")]
        public string UserName { get; set; }

        // Include personal details of the user, such as their name, address information, and contact details.
        [JsonProperty("personalSettings")]
        public PersonalSettingsDto PersonalSettings { get; set; }

        // Include application settings for the user's account, such as their preferred web client.
        [JsonProperty("applicationSettings")]
        public ApplicationSettingsDto ApplicationSettings { get; set; }

        /// <summary>
        /// Defaults to false, so unless a caller changes it, false is sent.
        /// </summary>
        [JsonProperty("sendWelcomeEmail")]
        public bool? SendWelcomeEmail { get; set; } = false;
    }

}
