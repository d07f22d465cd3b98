/*
 * Update body: everything in ConnectionRequest plus the connectionId of the connection to change.
 */
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.ManagementApi.Domain.Connection
{
    public class UpdateConnectionRequest: ConnectionRequest
    {
        [JsonProperty("connectionId")]
        public int? ConnectionId { get; set; }
    }
}
