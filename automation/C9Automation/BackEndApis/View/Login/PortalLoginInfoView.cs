/*
 * Holds the portal's login response as Newtonsoft.Json fills it, each property taking the JSON key
 * named in its attribute; absent keys leave their property at its default.
 */
using C9Automation.BackEndApis.Domain.Dto.rolesperms;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace C9Automation.BackEndApis.View.Login
{
    public class PortalLoginInfoView
    {
        [JsonProperty("token")]
        public string Token { get; set; }
        [JsonProperty("rawToken")]
        public string RawToken { get; set; }
        [JsonProperty("timeout")]
        public string Timeout { get; set; }
        [JsonProperty("privilege")]
        public string Privilege { get; set; }
        [JsonProperty("firmId")]
        public string FirmId { get; set; }
        /// <summary>
        /// The userId key is read into RserId, so callers must use that property name.
        /// </summary>
        [JsonProperty("userId")]
        public string RserId { get; set; }
        /// <summary>
        /// Nullable, so a missing role id stays null rather than zero.
        /// </summary>
        [JsonProperty("roleId")]
        public long? RoleId { get; set; }
        [JsonProperty("roleName")]
        public string RoleName { get; set; }
        [JsonProperty("permissions")]
        public Dictionary<string, Permission> Permissions { get; set; }
        [JsonProperty("supportRoleId")]
        public long? SupportRoleId { get; set; }
        [JsonProperty("mfaType")]
        public int? MfaType { get; set; }
    }
}
