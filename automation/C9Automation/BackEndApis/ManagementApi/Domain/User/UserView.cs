/*
 * One user record: username and id, nested personal and application settings, timestamps parsed
 * into nullable DateTime, and an active flag with its deactivation time.
 */
using System;
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.ManagementApi.Domain.User
{ 
    public class UserView
    {
        [JsonProperty("username")]
        public string Username { get; set; }

        /// <summary>
        /// UserId is an int, matching the int id lists in request classes such as
        /// UserLogoutRequest.
        /// </summary>
        [JsonProperty("userId")]
        public int? UserId { get; set; }
        
        [JsonProperty("personalSettings")]
        public PersonalSettings PersonalSettings { get; set; }

        [JsonProperty("applicationSettings")]
        public ApplicationSettings ApplicationSettings { get; set; }

        [JsonProperty("createdOn")]
        public DateTime? CreatedOn { get; set; }

        [JsonProperty("lastUpdated")]
        public DateTime? LastUpdated { get; set; }

        [JsonProperty("active")]
        public bool? Active { get; set; }
        
        [JsonProperty("deactivatedOn")]
        public DateTime? DeactivatedOn { get; set; }
    }
}
