/*
 * Per-firm recording settings: a firm id and a list of regional settings, with the inherited cache
 * metadata in the same JSON object.
 */
using System.Collections.Generic;
using C9Automation.BackEndApis.Domain.Firm;
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.Domain.User
{
    public class FirmRecordingSettings : CachedMetaData
    {
        [JsonProperty("firmId")]
        public long? FirmId { get; set; }

        [JsonProperty("recordingSettings")]
        public List<RegionalRecordingSettings> RecordingSettings { get; set; }
    }
}
