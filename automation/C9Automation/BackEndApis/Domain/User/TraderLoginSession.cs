/*
 * Login session state for one trader: identity, last login and logout times, a current login flag,
 * the last IP, and VDI type and version.
 */
using Newtonsoft.Json;
using System;

namespace C9Automation.BackEndApis.Domain.User
{
    public class TraderLoginSession
    {
        /// <summary>
        /// UserId and LoggedIn are non-nullable, so a missing key reads as 0 or false, the same as
        /// an explicit value.
        /// </summary>
        [JsonProperty]
        public int UserId { get; set; }

        [JsonProperty]
        public string Username { get; set; }

        [JsonProperty]
        public string UserFirstName { get; set; }

        [JsonProperty]
        public string UserLastName { get; set; }

        [JsonProperty]
        public DateTime? LastLoginTime { get; set; }

        [JsonProperty]
        public DateTime? LastLogoutTime { get; set; }

        [JsonProperty]
        public bool LoggedIn { get; set; }

        [JsonProperty]
        public string LastLoginIp { get; set; }

        [JsonProperty]
        public string VdiType { get; set; }

        [JsonProperty]
        public string VdiVersion { get; set; }
    }
}
