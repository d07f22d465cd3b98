/*
 * Base class that gives IntercomConnectionDetails and NonMulticastHootConnection their
 * recordingOptionId JSON field.
 */
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.Domain.Connection
{
    public class ConnectionLevelRecording
    {
        [JsonProperty("recordingOptionId")]
        public int? RecordingOptionId { get; set; }
    }
}
