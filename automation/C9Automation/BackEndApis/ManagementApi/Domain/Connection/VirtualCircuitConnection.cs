/*
 * Middle class for group, intercom and hoot connections. It adds the number, id and last-update
 * time, which ConnectionConverter sets only when the result is of this type.
 */
using Newtonsoft.Json;
using System;

namespace C9Automation.BackEndApis.ManagementApi.Domain.Connection
{
    public class VirtualCircuitConnection: Connection
    {
        [JsonProperty("connectionNumber")]
        public string ConnectionNumber { get; set; }

        [JsonProperty("connectionId")]
        public long? ConnectionId { get; set; }

        [JsonProperty("lastUpdated")]
        public DateTime? LastUpdated { get; set; }
    }
}
