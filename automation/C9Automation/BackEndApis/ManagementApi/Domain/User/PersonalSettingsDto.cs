/*
 * Uses the same JSON keys as PersonalSettings, but contact and address bind to ContactDto and
 * AddressDto, and there is no Duplicate method, so a payload can be read into either class.
 */
using System.Collections.Generic;
using C9Automation.BackEndApis.Domain.User;
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.ManagementApi.Domain.User
{
    public class PersonalSettingsDto
    {
        [JsonProperty("firstName")]
        public string FirstName { get; set; }
        
        [JsonProperty("lastName")]
        public string LastName { get; set; }

        [JsonProperty("firmName")]
        public string FirmName { get; set; }

        [JsonProperty("firmId")]
        public long? FirmId { get; set; }

        [JsonProperty("groupIds")]
        public List<long> GroupIds { get; set; }

        /// <summary>
        /// Only these two members differ in type from PersonalSettings; the other properties match
        /// it name for name.
        /// </summary>
        [JsonProperty("contact")]
        public ContactDto Contact { get; set; }

        [JsonProperty("address")]
        public AddressDto Address { get; set; }

        [JsonProperty("ssoEnabled")]
        public bool? SsoEnabled { get; set; }

        [JsonProperty("ssoAccess")]
        public SsoAccess? SsoAccess { get; set; }

        [JsonProperty("ssoUserName")]
        public string SsoUserName { get; set; }

        [JsonProperty("restrictAccessByIP")]
        public bool? RestrictAccessByIp { get; set; }
    }
}
