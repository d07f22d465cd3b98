/*
 * Filter body for searching connections by group, by id or by number, with page number, page size
 * and token fields for paging.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace C9Automation.BackEndApis.ManagementApi.Domain.Connection
{
    public class ConnectionSearchRequest
    {

        /// <summary>
        /// Every filter is nullable or a list, so unset ones are written as JSON null unless the
        /// serializer is set to skip nulls.
        /// </summary>
        [JsonProperty("groupId")]
        public long? GroupId { get; set; }

        [JsonProperty("connectionIds")]
        public List<int> ConnectionIds { get; set; }

        [JsonProperty("connectionNumbers")]
        public List<string> ConnectionNumbers { get; set; }

        [JsonProperty("pageNum")]
        public int? PageNum { get; set; }

        [JsonProperty("pageSize")]
        public int? PageSize { get; set; }

        [JsonProperty("nextPageToken")]
        public string NextPageToken { get; set; }
    }
}
