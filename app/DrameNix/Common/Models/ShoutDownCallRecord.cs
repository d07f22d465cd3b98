/*
 * Shoutdown call record that reports the Shoutdown type, plus a shoutdown activity record shaped
 * like the hoot record. It writes UcId with Ts appended, passes Offset through
 * MillisecondsToSecondsConverter, and excludes CrActive, CrEvent and TsNow from JSON with
 * JsonIgnore.
 */
using Newtonsoft.Json;

namespace DrameNix.Common.Models
{
    public class ShoutDownCallRecord : CallRecordBase
    {
        public override CallRecordType CallRecordType => CallRecordType.Shoutdown;
    }

    public class ShoutDownActivityRecord : ActivityRecordBase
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
