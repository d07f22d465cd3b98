/*
 * One group record. Unlike most classes here it starts with defaults: a new instance already has
 * an empty address, three visibility flags set to true and empty user and connection id lists.
 */
using System;
using System.Collections.Generic;
using C9Automation.BackEndApis.ManagementApi.Domain.User;
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.ManagementApi.Domain.Group
{
    public class GroupView
    {
        [JsonProperty("groupName")]
        public string GroupName { get; set; }

        [JsonProperty("groupId")]
        public long? GroupId { get; set; }

        [JsonProperty("firstName")]
        public string FirstName { get; set; }

        [JsonProperty("lastName")]
        public string LastName { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("website")]
        public string Website { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("community")]
        public string Community { get; set; }

        [JsonProperty("defaultGroup")]
        public bool? DefaultGroup { get; set; }

        [JsonProperty("createdOn")]
        public DateTime? CreatedOn { get; set; }

        [JsonProperty("lastUpdated")]
        public DateTime? LastUpdated { get; set; }

        /// <summary>
        /// When JSON omits address, the default empty Address remains, and Newtonsoft by default
        /// fills this existing object instead of replacing it.
        /// </summary>
        [JsonProperty("address")]
        public Address Address { get; set; } = new Address();

        /// <summary>
        /// An absent key leaves true in place, but an explicit JSON null sets null, so omitted and
        /// null input give different results.
        /// </summary>
        [JsonProperty("visibleInternal")]
        public bool? VisibleInternal { get; set; } = true;

        [JsonProperty("visibleExternal")]
        public bool? VisibleExternal { get; set; } = true;

        [JsonProperty("visibleAddress")]
        public bool? VisibleAddress { get; set; } = true;

        /// <summary>
        /// Empty lists mean ids can be added without a null check. These ids are int, while
        /// GroupIds elsewhere are long.
        /// </summary>
        [JsonProperty("userIds")]
        public List<int> UserIds { get; set; } = new List<int>();

        [JsonProperty("connectionIds")]
        public List<int> ConnectionIds { get; set; } = new List<int>();
    }
}
