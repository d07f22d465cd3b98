/*
 * Response envelope holding a version string and the users returned, each read into a UserView.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.ManagementApi.Domain.User
{
    public class UserResponse
    {
        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("users")]
        public List<UserView> Users { get; set; }
    }
}
