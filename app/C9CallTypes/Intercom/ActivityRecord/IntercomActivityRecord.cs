/*
 * Holds one intercom activity entry, adding connection, group, button and start/stop action fields
 * to the base record.
 */
using DrameNix.Common.Models;
using Newtonsoft.Json;

namespace C9CallTypes.Intercom.ActivityRecord
{
    public class IntercomActivityRecord : ActivityRecordBase
    {
        /// <summary>
        /// Serialized under the JSON name UcId, so that field carries the base UcId with Ts
        /// appended.
        /// </summary>
        [JsonProperty("UcId")]
        public string UcIdTs => UcId + Ts;
        public string ConnectionId { get; set; }

        public int GroupId { get; set; }

        public string GroupName { get; set; }

        public string ButtonName { get; set; }

        public string StartAction { get; set; }

        public string StopAction { get; set; }
        public IntercomActivityRecord()
        {
        }
    }
}
