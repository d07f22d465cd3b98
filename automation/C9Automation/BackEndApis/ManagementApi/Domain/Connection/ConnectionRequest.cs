/*
 * Body for creating a connection: near-end and far-end descriptions, an optional approver and a
 * recording setting. UpdateConnectionRequest extends it with a connection id.
 */
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.ManagementApi.Domain.Connection
{
    public class ConnectionRequest
    {
        [JsonProperty("nearEnd")]
        public NearEndDto NearEnd { get; set; }

        [JsonProperty("farEnd")]
        public FarEndDto FarEnd { get; set; }

        [JsonProperty("approverId")]
        public int? ApproverId { get; set; }

        [JsonProperty("recordConnection")]
        public string RecordConnection { get; set; }
    }
}
