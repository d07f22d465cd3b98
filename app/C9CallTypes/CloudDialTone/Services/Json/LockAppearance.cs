/*
 * Lock-appearance payload. Alongside "im", ref and vc_name it carries a lock request time in whole
 * seconds and the user name and dialplan, plus a free-text reason and note.
 */
using DrameNix.Common.Components.Gateway.InstantMessage;
using Newtonsoft.Json;

namespace C9CallTypes.CloudDialTone.Services.Json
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
        /// An integer, so fractions of a second cannot be expressed.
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
