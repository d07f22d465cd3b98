/*
 * Query body for fetching groups, with optional filters by user, group ids or connection and with
 * a page number, a page size and a next-page token for paging. Unset members stay null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.ManagementApi.Domain.Group
{
    public class GroupRecordsRequest
    {
        [JsonProperty("userId")]
        public int? UserId { get; set; }

        [JsonProperty("groupIds")]
        public List<long> GroupIds { get; set; }

        [JsonProperty("connectionId")]
        public int? ConnectionId { get; set; }

        [JsonProperty("pageNum")]
        public int? PageNum { get; set; }

        [JsonProperty("pageSize")]
        public int? PageSize { get; set; }
        
        [JsonProperty("nextPageToken")]
        public string NextPageToken { get; set; }
    }
}
