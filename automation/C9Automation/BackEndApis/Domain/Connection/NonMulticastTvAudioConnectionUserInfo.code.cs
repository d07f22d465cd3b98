/*
 * Describes a user attached to a connection, together with the groups that user belongs to. Every
 * member is nullable or a reference type, so absent fields stay null.
 */
#region using

using System.Collections.Generic;
using Newtonsoft.Json;

#endregion

namespace C9Automation.BackEndApis.Domain.Connection
{
    public class NonMulticastTvAudioConnectionUserInfo
    {
        [JsonProperty("userId")]
        public int? UserId { get; set; }

        [JsonProperty("username")]
        public string Username { get; set; }

        [JsonProperty("userHasButton")]
        public bool? UserHasButton { get; set; }

        [JsonProperty("firstName")]
        public string FirstName { get; set; }

        [JsonProperty("lastName")]
        public string LastName { get; set; }

        [JsonProperty("fullName")]
        public string FullName { get; set; }

        [JsonProperty("enabled")]
        public bool? Enabled { get; set; }

        [JsonProperty("groups")]
        public List<Group> Groups { get; set; }

        /// <summary>
        /// Group is nested, so other code refers to it as
        /// NonMulticastTvAudioConnectionUserInfo.Group. Its group ids are long?, while UserId is
        /// int?.
        /// </summary>
        public class Group
        {
            [JsonProperty("groupId")]
            public long? GroupId { get; set; }

            [JsonProperty("groupName")]
            public string GroupName { get; set; }
        }
    }
}
