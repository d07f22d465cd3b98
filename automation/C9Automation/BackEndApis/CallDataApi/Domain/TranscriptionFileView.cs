/*
 * JSON model for a transcription file: enabled flag, file name, status text and expiry. The flag
 * and the date are nullable, so missing values read as null.
 */
namespace C9Automation.BackEndApis.CallDataApi.Domain
{
  using System;

  using Newtonsoft.Json;

  public class TranscriptionFileView
  {
    [JsonProperty]
    public bool? TranscriptionEnabled { get; set; }

    [JsonProperty]
    public string TranscriptionFileName { get; set; }

    [JsonProperty]
    public string TranscriptionStatus { get; set; }

    [JsonProperty]
    public DateTime? ExpiresOn { get; set; }
  }
}
