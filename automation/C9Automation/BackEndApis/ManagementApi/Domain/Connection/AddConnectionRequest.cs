/*
 * Request body for adding a connection: everything inherited from ConnectionRequest plus an
 * optional connectionType key.
 */
using C9Automation.BackEndApis.Domain.User;
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.ManagementApi.Domain.Connection
{
    public class AddConnectionRequest : ConnectionRequest
    {
        [JsonProperty("connectionType")]
        public ConnectionType? ConnectionType { get; set; }
    }
}
