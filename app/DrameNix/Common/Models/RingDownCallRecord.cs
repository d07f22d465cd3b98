/*
 * Ringdown call record that reports the Ringdown type, plus a ringdown activity record that writes
 * the base UcId with Ts appended under the JSON name UcId, alongside connection, group, button and
 * start/stop fields.
 */
using Newtonsoft.Json;

namespace DrameNix.Common.Models
{
    public class RingDownCallRecord : CallRecordBase
    {
        public override CallRecordType CallRecordType => CallRecordType.Ringdown;
    }

    public class RingdownActivityRecord : ActivityRecordBase
    {
        [JsonProperty("UcId")]
        public string UcIdTs => $"{UcId}{Ts}";

        public string ConnectionId { get; set; }

        public int GroupId { get; set; }

        public string GroupName { get; set; }

        public string ButtonName { get; set; }

        public string StartAction { get; set; }

        public string StopAction { get; set; }
    }
}
