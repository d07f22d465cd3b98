/*
 * Carries call analytics and recording settings as JSON, each nullable property bound to its key
 * by a JsonProperty attribute.
 */
namespace C9Automation.BackEndApis.Domain.User.UserPrefComponent
{
    using Newtonsoft.Json;

    public class CallAnalytics
    {
        /// <summary>
        /// The property name differs from its JSON key; only the attribute string sets the key.
        /// </summary>
        [JsonProperty("enableEnhancedMetadata")]
        public int? EableEnhancedMetadata { get; set; }


        [JsonProperty("enableLocalRecording")]
        public int? EnableLocalRecording { get; set; }


        [JsonProperty("localRecordingUri")]
        public string LocalRecordingUri { get; set; }


        [JsonProperty("recordingStorage")]
        public string RecordingStorage { get; set; }
    }
}
