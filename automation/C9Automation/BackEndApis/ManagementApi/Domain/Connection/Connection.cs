/*
 * Base of the connection hierarchy. The attribute sends reads of Connection through
 * ConnectionConverter, which picks the subclass from the connectionType text.
 */
using Newtonsoft.Json;
using System;

namespace C9Automation.BackEndApis.ManagementApi.Domain.Connection
{
    [JsonConverter(typeof(ConnectionConverter))]
    public class Connection
    {
        [JsonProperty("connectionType")]
        public string ConnectionType { get; set; }

        [JsonProperty("createdOn")]
        public DateTime? CreatedOn { get; set; }

    }
}
