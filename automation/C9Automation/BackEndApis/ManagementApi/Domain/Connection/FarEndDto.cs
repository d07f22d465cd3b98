/*
 * Far end of a connection request: the shared end fields plus lists of approved and denied user
 * ids.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.ManagementApi.Domain.Connection
{
    public class FarEndDto: EndDto
    {
        [JsonProperty("approvedUserIds")]
        public List<int> ApprovedUserIds { get; set; }

        [JsonProperty("deniedUserIds")]
        public List<int> DeniedUserIds { get; set; }
    }
}
