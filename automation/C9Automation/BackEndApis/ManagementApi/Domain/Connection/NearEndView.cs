/*
 * Near side of a connection view, adding lists of user, invited-group, invited-user and talker ids
 * plus an ICM group id to the End base.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace C9Automation.BackEndApis.ManagementApi.Domain.Connection
{
    public class NearEndView: End
    {
        [JsonProperty("userIds")]
        public List<int> UserIds;

        [JsonProperty("invitedGroupIds")]
        public List<long> InvitedGroupIds;

        [JsonProperty("invitedUserIds")]
        public List<int> InvitedUserIds;

        [JsonProperty("talkerUserIds")]
        public List<int> TalkerUserIds;

        /// <summary>
        /// The only auto-property in this class; the lists above are public fields, and all of them
        /// bind through their attributes.
        /// </summary>
        [JsonProperty("icmGroupId")]
        public long? IcmGroupId { get; set; }
    }
}
