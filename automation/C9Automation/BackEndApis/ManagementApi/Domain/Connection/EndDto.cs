/*
 * Request-side description of one connection end by firm, group, user ids and button label.
 * NearEndDto and FarEndDto add their own lists to it.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.ManagementApi.Domain.Connection
{
    public class EndDto
    {
        [JsonProperty("firmId")]
        public int? FirmId { get; set; }

        [JsonProperty("groupId")]
        public long? GroupId { get; set; }

        [JsonProperty("userIds")]
        public List<int> UserIds { get; set; }

        [JsonProperty("buttonLabel")]
        public string ButtonLabel { get; set; }
    }
}
