/*
 * JSON model for a recording file: name, offset, creation and expiry times, and whether recording
 * was enabled. Every non-string field is nullable, so absent values stay null.
 */
namespace C9Automation.BackEndApis.CallDataApi.Domain
{
  using System;

  using Newtonsoft.Json;

  public class RecordingFileView
  {
    [JsonProperty]
    public string RecordingFileName { get; set; }

    [JsonProperty]
    public int? RecordingFileOffset { get; set; }

    [JsonProperty]
    public DateTime? RecordingFileCreateTime { get; set; }

    [JsonProperty]
    public bool? RecordingEnabled { get; set; }

    [JsonProperty]
    public DateTime? ExpiresOn { get; set; }
  }
}
