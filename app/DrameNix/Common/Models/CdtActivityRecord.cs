/*
 * Activity record that serializes UcIdTs, the base UcId with Ts appended, under the JSON name
 * UcId, alongside start/stop actions, user number, button and connection id.
 */
using Newtonsoft.Json;

namespace DrameNix.Common.Models
{
    public class CdtActivityRecord : ActivityRecordBase
    {
        [JsonProperty("UcId")]
        public string UcIdTs => $"{UcId}{Ts}";

        public string StartAction { get; set; }
        public string StopAction { get; set; }
        public string UserNumber { get; set; }
        public string ButtonName { get; set; }
        public string ConnectionId { get; set; }
    }
}
