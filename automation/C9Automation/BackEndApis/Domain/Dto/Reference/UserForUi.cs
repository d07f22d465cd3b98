/*
 * Extends UserSearchServiceView with four extra fields. It also wraps a list of such users with a
 * total count and a scroll id string.
 */
using C9Automation.BackEndApis.View.User;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace C9Automation.BackEndApis.Domain.Dto.Reference
{
    public class UserForUi : UserSearchServiceView
    {
        [JsonProperty("traderLoginVersion")]
        public string TraderLoginVersion { get; set; }

        [JsonProperty("groupCount")]
        public long? GroupCount { get; set; }

        [JsonProperty("emailResetPassword")]
        public string EmailResetPassword { get; set; }

        /// <summary>
        /// The C# name is AllowedIp, while the attribute keeps the JSON key allowedIP.
        /// </summary>
        [JsonProperty("allowedIP")]
        public string AllowedIp { get; set; }
    }

    public class UsersForUi
    {
        [JsonProperty("users")]
        public List<UserForUi> Users { get; set; }

        /// <summary>
        /// Not nullable, so a missing total reads as 0.
        /// </summary>
        [JsonProperty("total")]
        public long Total { get; set; }

        [JsonProperty("scrollId")]
        public string ScrollId { get; set; }
    }
}
