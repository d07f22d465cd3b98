/*
 * Holds a user's names, firm, groups, contact, address and SSO and IP-access options as JSON, and
 * copies itself through Duplicate. Unlike RecordingSettings, it does not declare IDuplicatable.
 */
using System.Collections.Generic;
using C9Automation.BackEndApis.Domain.User;
using C9Automation.Tools;
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.ManagementApi.Domain.User
{
    public class PersonalSettings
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

        [JsonProperty("contact")]
        public Contact Contact { get; set; }

        [JsonProperty("address")]
        public Address Address { get; set; }

        [JsonProperty("ssoEnabled")]
        public bool? SsoEnabled { get; set; }

        [JsonProperty("ssoAccess")]
        public SsoAccess? SsoAccess { get; set; }

        [JsonProperty("ssoUserName")]
        public string SsoUserName { get; set; }

        [JsonProperty("restrictAccessByIP")]
        public bool? RestrictAccessByIp { get; set; }

        /// <summary>
        /// Builds a new instance field by field. Reference members go through their own Duplicate
        /// calls behind ?., so a null member stays null instead of throwing. Nullable value members
        /// are assigned directly, which copies the value. A property added to the class must also
        /// be added here, or the copy leaves it null.
        /// </summary>
        public PersonalSettings Duplicate()
        {
            return new PersonalSettings
            {
                FirstName = FirstName?.Duplicate(),
                LastName = LastName?.Duplicate(),
                FirmName = FirmName?.Duplicate(),
                FirmId = FirmId,
                GroupIds = GroupIds?.Duplicate(),
                Contact = Contact?.Duplicate(),
                Address = Address?.Duplicate(),
                SsoEnabled = SsoEnabled,
                SsoAccess = SsoAccess,
                SsoUserName = SsoUserName?.Duplicate(),
                RestrictAccessByIp = RestrictAccessByIp,
            };
        }
    }
}
