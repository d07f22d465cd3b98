/*
 * One page of connection views with a version and a next-page token. The token uses the same key
 * as the field of that name in ConnectionSearchRequest.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace C9Automation.BackEndApis.ManagementApi.Domain.Connection
{
    public class ConnectionResponse
    {
        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("nextPageToken")]
        public string NextPageToken { get; set; }

        [JsonProperty("connections")]
        public List<ConnectionView> Connections { get; set; }

    }
}
