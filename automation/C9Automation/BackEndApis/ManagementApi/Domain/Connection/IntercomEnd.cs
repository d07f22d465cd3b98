/*
 * The end of an intercom connection, naming its firm and listing both user ids and group ids.
 * ConnectionConverter populates it from the nearEnd object.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
namespace C9Automation.BackEndApis.ManagementApi.Domain.Connection
{
    public class IntercomEnd
    {
        [JsonProperty("connectionInstanceId")]
        public int? ConnectionInstanceId { get; set; }

        [JsonProperty("recordConnection")]
        public string RecordConnection { get; set; }

        [JsonProperty("buttonLabel")]
        public string ButtonLabel { get; set; }

        [JsonProperty("firmId")]
        public int? FirmId { get; set; }

        [JsonProperty("firmName")]
        public string FirmName { get; set; }

        [JsonProperty("userIds")]
        public List<int> UserIds { get; set; }

        /// <summary>
        /// Group ids are ints here, unlike the long group ids in End and EndDto.
        /// </summary>
        [JsonProperty("groupIds")]
        public List<int> GroupIds { get; set; }
    }
}
