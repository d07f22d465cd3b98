/*
 * Names one group attached to an intercom connection, with a long group id where
 * ConnectionGroupInfo uses a string.
 */
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.Domain.Connection
{

    public class IntercomConnectionGroupInfo
    {
        [JsonProperty("groupId")]
        public long? GroupId { get; set; }

        [JsonProperty("groupName")]
        public string GroupName { get; set; }
    }

}
