/*
 * Adds a list of AnyConnection items to the version and page-token fields inherited from
 * ControllerResponse.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace C9Automation.BackEndApis.ManagementApi.Domain.Connection
{
    public class ConnectionControllerResponse: ControllerResponse
    {
        [JsonProperty("connections")]
        public List<AnyConnection> Connections { get; set; }


    }
}
