/*
 * Response envelope holding a version string and the groups returned, each read into a GroupView.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.ManagementApi.Domain.Group
{
    public class GroupResponse
    {
        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("groups")]
        public List<GroupView> Groups { get; set; }
    }
}
