/*
 * Hoot activity record that serializes UcId with Ts appended and writes Offset through
 * MillisecondsToSecondsConverter. CrActive, CrEvent and TsNow are marked JsonIgnore, so they live
 * only in memory and never reach the JSON.
 */
using Newtonsoft.Json;

namespace DrameNix.Common.Models
{
    public class HootActivityRecord : ActivityRecordBase
    {
        [JsonProperty("UcId")]
        public string UcIdTs => $"{UcId}{Ts}";

        public string ConnectionId { get; set; }

        public int GroupId { get; set; }

        public string GroupName { get; set; }

        public string ButtonName { get; set; }

        [JsonIgnore]
        public string CrActive { get; set; }

        [JsonConverter(typeof(MillisecondsToSecondsConverter))]
        public long Offset { get; set; }

        [JsonIgnore]
        public string CrEvent { get; set; }

        [JsonIgnore]
        public long TsNow { get; set; }
    }
}
