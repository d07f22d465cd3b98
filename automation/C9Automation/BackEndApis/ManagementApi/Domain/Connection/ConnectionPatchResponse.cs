/*
 * Reply to a connection update, wrapping the updated connection in one connectionView object.
 */
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.ManagementApi.Domain.Connection
{
    public class ConnectionPatchResponse
    {
        [JsonProperty("connectionView")]
        public ConnectionView ConnectionView { get; set; }
    }
}
