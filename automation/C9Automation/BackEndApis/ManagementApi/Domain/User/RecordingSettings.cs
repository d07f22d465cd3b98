/*
 * Recording options for a user in several shapes: a base class that can copy itself, three
 * subclasses and a separate DTO. RecordingSettings11 adds a recordingOptions key, while
 * RecordingSettings12 and RecordingSettingsV1 add nothing and differ only by type.
 */
using Newtonsoft.Json;
using C9Automation.Tools;

namespace C9Automation.BackEndApis.ManagementApi.Domain.User
{
    public class RecordingSettings : IDuplicatable<RecordingSettings>
    {
        [JsonProperty("recordingStorage")]
        public string RecordingStorage { get; set; }     
        
        [JsonProperty("localRecordingURI")]
        public string LocalRecordingUri { get; set; }
        
        [JsonProperty("cloudRecordingRegion")]
        public string CloudRecordingRegion { get; set; }

        [JsonProperty("recordingBeepTone")]
        public bool? RecordingBeepTone { get; set; }

        [JsonProperty("localRecordingBeepTone")]
        public bool? LocalRecordingBeepTone { get; set; }

        /// <summary>
        /// No range is enforced on the volume; whatever number the JSON holds is kept.
        /// </summary>
        [JsonProperty("recordingBeepToneVolume")]
        public int? RecordingBeepToneVolume { get; set; }
        
        [JsonProperty("recordHootsOnListenOnlyMode")]
        public bool? RecordHootsOnListenOnlyMode { get; set; }
        
        [JsonProperty("channelizedRecording")]
        public bool? ChannelizedRecording { get; set; }

        /// <summary>
        /// Strings go through Duplicate behind ?., so null stays null, and nullable value members
        /// are assigned directly. It always constructs a base RecordingSettings, so on a
        /// RecordingSettings11 it returns the base type and drops RecordingOptions.
        /// </summary>
        public RecordingSettings Duplicate()
        {
            return new RecordingSettings
            {
                RecordingStorage = RecordingStorage?.Duplicate(),
                LocalRecordingUri = LocalRecordingUri?.Duplicate(),
                CloudRecordingRegion = CloudRecordingRegion?.Duplicate(),
                RecordingBeepTone = RecordingBeepTone,
                LocalRecordingBeepTone = LocalRecordingBeepTone,
                RecordingBeepToneVolume = RecordingBeepToneVolume,
                RecordHootsOnListenOnlyMode = RecordHootsOnListenOnlyMode,
                ChannelizedRecording = ChannelizedRecording
            };
        }
    }

    /// <summary>
    /// Adds only recordingOptions; serializing it writes every base key plus that one.
    /// </summary>
    public class RecordingSettings11 : RecordingSettings
    {
        [JsonProperty("recordingOptions")]
        public string RecordingOptions { get; set; }
    }

    public class RecordingSettings12 : RecordingSettings { }

    /// <summary>
    /// Not derived from RecordingSettings. It has recordingOptions but no cloudRecordingRegion key,
    /// and it has no Duplicate method.
    /// </summary>
    public class RecordingSettingsDto
    {
        [JsonProperty("recordingStorage")]
        public string RecordingStorage { get; set; }     
        
        [JsonProperty("localRecordingURI")]
        public string LocalRecordingUri { get; set; }

        [JsonProperty("recordingBeepTone")]
        public bool? RecordingBeepTone { get; set; }

        [JsonProperty("localRecordingBeepTone")]
        public bool? LocalRecordingBeepTone { get; set; }

        [JsonProperty("recordingBeepToneVolume")]
        public int? RecordingBeepToneVolume { get; set; }
        
        [JsonProperty("recordHootsOnListenOnlyMode")]
        public bool? RecordHootsOnListenOnlyMode { get; set; }
        
        [JsonProperty("channelizedRecording")]
        public bool? ChannelizedRecording { get; set; }
        
        [JsonProperty("recordingOptions")]
        public string RecordingOptions { get; set; }
    }

    /// <summary>
    /// Adds no members, so reading JSON into it yields the same data as the base class under a
    /// different type.
    /// </summary>
    public class RecordingSettingsV1 : RecordingSettings { }
}
