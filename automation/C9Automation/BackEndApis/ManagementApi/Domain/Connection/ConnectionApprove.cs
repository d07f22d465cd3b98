/*
 * Body for approving connection requests: the approver's id plus the list of requests, whose
 * element type comes from the other domain namespace.
 */
using C9Automation.BackEndApis.Domain.Connection;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace C9Automation.BackEndApis.ManagementApi.Domain.Connection
{
    public class ConnectionApprove
    {
        /// <summary>
        /// Nullable, so an unset approver is written as null under default serializer settings.
        /// </summary>
        [JsonProperty("approverId")]
        public int? ApproverId
        {
            get; set;
        }

        [JsonProperty("connectoinRequests")]
        public List<ConnectionApprovalRequest> ConnectionRequests
        {
            get; set;
        }
    }
}
