/*
 * Describes the JSON shape of a hoot activity record. The JSON key UcId carries UcId and Ts joined
 * into one string, Offset is written through a milliseconds-to-seconds converter, and CrActive,
 * CrEvent and TsNow are left out of the JSON.
 */
using Newtonsoft.Json;
using DrameNix.Common.Models;

namespace C9CallTypes.Hoot.ActivityRecord
{
    public class HootActivityRecord : ActivityRecordBase
    {
        [JsonProperty("UcId")]
        public string UcIdTs => UcId + Ts;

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
