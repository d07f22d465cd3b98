using Newtonsoft.Json;

namespace C9Automation.BackEndApis.ManagementApi.Domain.User
{
    /// <summary>
    /// Body for updating a user. It has no user name, and null sections are left unspecified.
    /// </summary>
    public class ManagementUpdateUserDto
    {
        // Include personal details of the user, such as their name, address information, and contact details.
        [JsonProperty("personalSettings")]
        public PersonalSettingsDto PersonalSettings { get; set; }

        // Include application settings for the user's account, such as their preferred web client.
        [JsonProperty("applicationSettings")]
        public ApplicationSettingsDto ApplicationSettings { get; set; }
    }

}
