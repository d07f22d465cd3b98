/*
 * Shapes an activity record for a ring-down button press. It adds the connection, group, button
 * and start/stop actions to the base record.
 */
using Newtonsoft.Json;
using DrameNix.Common.Models;

namespace C9CallTypes.RingDown.ActivityRecord
{

    public class RingdownActivityRecord : ActivityRecordBase
    {
        /// <summary>
        /// Serialized under the JSON name "UcId", but the value written is the base UcId with Ts
        /// appended as plain string concatenation.
        /// </summary>
        [JsonProperty("UcId")]
        public string UcIdTs => UcId + Ts;
        public string ConnectionId { get; set; }
        public int GroupId { get; set; }
        public string GroupName { get; set; }
        public string ButtonName { get; set; }
        public string StartAction { get; set; }
        public string StopAction { get; set; }
    }
}
