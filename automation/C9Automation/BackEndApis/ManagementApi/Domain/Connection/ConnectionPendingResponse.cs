/*
 * Reply listing pending connection requests with a version string. Each request is read as a
 * PendingConnectionApprovalAndVcView, and a missing list stays null.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace C9Automation.BackEndApis.ManagementApi.Domain.Connection
{
    public class ConnectionPendingResponse
    {
        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("connectionRequests")]
        public List<PendingConnectionApprovalAndVcView> ConnectionRequests { get; set; }
    }
}
