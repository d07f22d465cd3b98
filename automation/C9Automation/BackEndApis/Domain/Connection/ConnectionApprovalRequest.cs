/*
 * Holds a request id and an approval flag; both are nullable, so an unset one stays null.
 */
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.Domain.Connection
{
    public class ConnectionApprovalRequest
    {
        [JsonProperty("requestId")]
        public int? RequestId { get; set; }

        [JsonProperty("approved")]
        public bool? Approved { get; set; }
    }
}
