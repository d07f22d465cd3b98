/*
 * Holds a description plus one RecordingSet per connection kind. The attributes carry no names, so
 * each JSON key is the property name itself, such as Intercom or Hoots, and Newtonsoft matches it
 * case-insensitively when reading.
 */
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.ManagementApi.Domain.Firm
{
    public class DefConLevelRecording
    {
        [JsonProperty]
        public string Description { get; set; }

        [JsonProperty]
        public RecordingSet Intercom { get; set; }

        [JsonProperty]
        public RecordingSet Ringdown { get; set; }

        [JsonProperty]
        public RecordingSet Shoutdown { get; set; }

        [JsonProperty]
        public RecordingSet Hoots { get; set; }

        [JsonProperty]
        public RecordingSet Dialtone { get; set; }
    }
}
