/*
 * Response envelope with a version string and a list of RoleView entries from the shared
 * Domain.Role namespace.
 */
using System.Collections.Generic;
using C9Automation.BackEndApis.Domain.Role;
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.ManagementApi.Domain.Role
{
    public class RoleResponse
    {
        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("roles")]
        public List<RoleView> Roles { get; set; }
    }
}
