/*
 * Reply listing approval requests with a version string. Both members are public fields, which
 * Newtonsoft binds through their attributes just as it binds properties.
 */
using C9Automation.BackEndApis.Domain.Connection;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace C9Automation.BackEndApis.ManagementApi.Domain.Connection
{
    public class ConnectionApprovalResponse
    {
        [JsonProperty("version")]
        public String Version;

        [JsonProperty("connectionRequests")]
        public List<ConnectionApprovalRequest> ConnectionRequests;
    }
}
