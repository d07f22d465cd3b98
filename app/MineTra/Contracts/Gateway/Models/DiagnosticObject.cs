/*
 * Carries one diagnostic request or result as JSON for the gateway, with a field for each kind of
 * test, playback, filter or property setting.
 */
using Newtonsoft.Json;

namespace MineTra.Contracts.Gateway.Models
{
    public class DiagnosticObject
    {
        public string Channel { get; set; }
        /// <summary>
        /// Type is written to and read from JSON under the key "diag" rather than its own name.
        /// </summary>
        [JsonProperty(PropertyName = "diag")]
        public string Type { get; set; }
        public string MySocketId { get; set; }
        public string LogLevel { get; set; }
        public string WebRtcEngine { get; set; }
        public string Rate { get; set; }
        public string Url { get; set; }
        public int TestNumber { get; set; }
        public string Filename { get; set; }
        public string Loop { get; set; }
        public string Mix { get; set; }
        public string Volume { get; set; }
        public int Freq { get; set; }
        public int Dur { get; set; }
        public int Dir { get; set; }
        public int FilterType { get; set; }
        public int Q { get; set; }
        public int Threshold { get; set; }
        public string Property { get; set; }
        public string Value { get; set; }
        public bool PullLogFromThinClient { get; set; }
        public string Reason { get; set; }

        /// <summary>
        /// Error stays local to this object: JSON serialization skips it in both directions.
        /// </summary>
        [JsonIgnore]
        public string Error { get; set; }
    }
}
