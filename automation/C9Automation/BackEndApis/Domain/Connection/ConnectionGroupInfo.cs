/*
 * Describes one side of a connection: a group with its id and name, plus near-end and far-end firm
 * names.
 */
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.Domain.Connection
{
    public class ConnectionGroupInfo
    {
        /// <summary>
        /// Typed as a string here, while ConnectionSearchViewWithType reads vcInstId as a number.
        /// </summary>
        [JsonProperty("vcInstId")]
        public string VcInstId { get; set; }

        [JsonProperty("groupId")]
        public string GroupId { get; set; }

        [JsonProperty("groupName")]
        public string GroupName { get; set; }

        [JsonProperty("neFirmName")]
        public string NeFirmName { get; set; }

        [JsonProperty("feFirmName")]
        public string FeFirmName { get; set; }
    }
}
