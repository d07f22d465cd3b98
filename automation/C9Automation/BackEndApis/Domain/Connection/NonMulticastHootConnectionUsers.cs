/*
 * Defines a hoot user entry that adds a talker flag to what it inherits from
 * NonMulticastTvAudioConnectionUserInfo, plus a wrapper holding a list of those users with a
 * subscriber total.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace C9Automation.BackEndApis.Domain.Connection
{
    public class NonMulticastHootConnectionUserInfo : NonMulticastTvAudioConnectionUserInfo
    {
        [JsonProperty("talker")]
        public bool? Talker { get; set; }
    }

    public class NonMulticastHootConnectionUsers
    {
        [JsonProperty("users")]
        public List<NonMulticastHootConnectionUserInfo> Users { get; set; }

        [JsonProperty("totalSubscribers")]
        public int? TotalSubscribers { get; set; }
    }
}
