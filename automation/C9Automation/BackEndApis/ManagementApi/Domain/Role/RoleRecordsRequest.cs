/*
 * Query body for roles: optional role ids plus page number and page size, each left null when
 * unset.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.ManagementApi.Domain.Role
{
    public class RoleRecordsRequest
    {
        [JsonProperty("roleIds")]
        public List<long> RoleIds { get; set; }

        [JsonProperty("pageNum")]
        public int? PageNum { get; set; }

        [JsonProperty("pageSize")]
        public int? PageSize { get; set; }
    }
}
