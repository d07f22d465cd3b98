/*
 * Near end of a connection request: the shared end fields plus invited groups and users and the
 * approved and denied user lists.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.ManagementApi.Domain.Connection
{
    public class NearEndDto : EndDto
    {
        /// <summary>
        /// Invited group ids are longs, matching GroupId in EndDto, while every user-id list holds
        /// ints.
        /// </summary>
        [JsonProperty("invitedGroupIds")]
        public List<long> InvitedGroupIDs { get; set; }

        [JsonProperty("invitedUserIds")]
        public List<int> InvitedUserIDs { get; set; }

        [JsonProperty("approvedUserIds")]
        public List<int> ApprovedUserIds { get; set; }

        [JsonProperty("deniedUserIds")]
        public List<int> DeniedUserIds { get; set; }
    }
}
