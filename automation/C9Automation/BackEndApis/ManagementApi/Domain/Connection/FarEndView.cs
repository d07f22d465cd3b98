/*
 * Far side of a connection view, adding user names, user ids and a group id as public fields to
 * the End base.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace C9Automation.BackEndApis.ManagementApi.Domain.Connection
{
    public class FarEndView: End
    {
        [JsonProperty("userNames")]
        public List<string> UserNames;

        [JsonProperty("userIds")]
        public List<int> UserIDs;

        [JsonProperty("IcmGroupId")]
        public long? IcmGroupId;
    }
}
