/*
 * Instant message body for a lock appearance, serialized by Newtonsoft.Json under the key names in
 * the attributes. For example, VcName is written as "vc_name" and C9DialPlan as "c9Dialplan".
 */
using DrameNix.Common.Components.Gateway.InstantMessage;
using Newtonsoft.Json;

namespace C9CallTypes.Intercom.Services.Json
{
    public class LockAppearance : IInstantMessage
    {
        [JsonProperty("im")]
        public string Im { get; set; }

        [JsonProperty("vc_name")]
        public string VcName { get; set; }

        [JsonProperty("ref")]
        public string Ref { get; set; }

        /// <summary>
        /// A whole number of seconds, written as a JSON number rather than a string.
        /// </summary>
        [JsonProperty("lockRequestTimeSec")]
        public int LockRequestTimeSec { get; set; }

        [JsonProperty("c9Dialplan")]
        public string C9DialPlan { get; set; }

        [JsonProperty("c9UserName")]
        public string C9UserName { get; set; }

        [JsonProperty("reason")]
        public string Reason { get; set; }

        [JsonProperty("note")]
        public string Note { get; set; }
    }
}
