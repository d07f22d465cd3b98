/*
 * Logout request body listing the int ids of the users to log out.
 */
using System.Collections.Generic;
using Newtonsoft.Json;


namespace C9Automation.BackEndApis.ManagementApi.Domain.User
{
    public class UserLogoutRequest
    {
        [JsonProperty("userIds")]
        public List<int> UserIds { get; set; }
    }
}
