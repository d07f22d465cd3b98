/*
 * JSON lock message carrying the im and vc_name pair, a ref, a lock request time in seconds, a
 * dial plan, a user name, a reason and a note. It serializes through ToJson.
 */
using Newtonsoft.Json;

namespace DrameNix.Common.Components.Gateway.CdtJson
{
    public class LockAppearance : IInstanceMessage
    {
        [JsonProperty("im")]
        public string Im { get; set; }

        [JsonProperty("vc_name")]
        public string VcName { get; set; }

        [JsonProperty("ref")]
        public string Ref { get; set; }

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
