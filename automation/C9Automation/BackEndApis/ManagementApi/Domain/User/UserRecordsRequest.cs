/*
 * Query body for users, with optional filters by usernames, ids, emails, group, connection number,
 * role and status, plus paging by page number and size or a next-page token.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.ManagementApi.Domain.User
{
    public class UserRecordsRequest
    {
        [JsonProperty("userNames")]
        public List<string> UserNames { get; set; }

        [JsonProperty("userIds")]
        public List<int> UserIds { get; set; }

        [JsonProperty("emails")]
        public List<string> Emails { get; set; }

        [JsonProperty("groupId")]
        public long? GroupId { get; set; }

        [JsonProperty("connectionNumber")]
        public string ConnectionNumber { get; set; }

        [JsonProperty("roleId")]
        public long? RoleId { get; set; }

        [JsonProperty("pageNum")]
        public int? PageNum { get; set; }

        [JsonProperty("pageSize")]
        public int? PageSize { get; set; }

        /// <summary>
        /// Status here is a plain nullable int, not the Status type that UserLogoutResult uses.
        /// </summary>
        [JsonProperty("status")]
        public int? Status { get; set; }
        
        [JsonProperty("nextPageToken")]
        public string NextPageToken { get; set; }
    }
}
