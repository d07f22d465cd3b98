/*
 * Request body naming deleted users by their integer IDs under the userIds key.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

namespace C9Automation.BackEndApis.ManagementApi.Domain.User
{
    public class DeletedUserRecordsRequest
    {
        [JsonProperty("userIds")]
        public List<int> UserIds { get; set; }
    }

}
