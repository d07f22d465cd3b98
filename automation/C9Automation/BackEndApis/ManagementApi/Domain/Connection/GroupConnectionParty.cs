/*
 * One party of a ringdown or shoutdown connection, populated by ConnectionConverter from the
 * nearEnd or farEnd object. It names the firm and group and carries four user-id lists: invited,
 * userIds, approved and denied.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace C9Automation.BackEndApis.ManagementApi.Domain.Connection
{
    public class GroupConnectionParty
    {
        [JsonProperty("connectionInstanceId")]
        public int? ConnectionInstanceId;

        [JsonProperty("buttonLabel")]
        public string ButtonLabel;

        [JsonProperty("recordConnection")]
        public string RecordConnection;

        [JsonProperty("firmId")]
        public int? FirmId;

        [JsonProperty("firmName")]
        public string FirmName;

        /// <summary>
        /// GroupId is an int here, while End and EndDto hold group ids as longs.
        /// </summary>
        [JsonProperty("groupId")]
        public int? GroupId;

        [JsonProperty("groupName")]
        public string GroupName;

        [JsonProperty("invitedUserIds")]
        public List<int> InvitedUserIds;

        [JsonProperty("userIds")]
        public List<int> UserIds;

        [JsonProperty("approvedUserIds")]
        public List<int> ApprovedUserIds;

        [JsonProperty("deniedUserIds")]
        public List<int> DeniedUserIds;
    }
}
