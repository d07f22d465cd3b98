/*
 * Base reply carrying the version string and the paging token, which ConnectionControllerResponse
 * inherits.
 */
using Newtonsoft.Json;
using System;

namespace C9Automation.BackEndApis.ManagementApi.Domain.Connection
{
    public class ControllerResponse
    {

        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("nextPageToken")]
        public string NextPageToken { get; set; }
    }
}
