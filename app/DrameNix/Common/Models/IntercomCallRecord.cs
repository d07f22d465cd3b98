/*
 * Intercom call record that reports the Intercom call-record type, plus an intercom activity
 * record whose JSON UcId is the base UcId with Ts appended, alongside connection, group, button
 * and start/stop fields.
 */
using Newtonsoft.Json;

namespace DrameNix.Common.Models
{
    public class IntercomCallRecord: CallRecordBase
    {
        public override CallRecordType CallRecordType => CallRecordType.Intercom;
    }

    public class IntercomActivityRecord : ActivityRecordBase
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
