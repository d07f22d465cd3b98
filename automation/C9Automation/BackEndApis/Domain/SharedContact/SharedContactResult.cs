using Newtonsoft.Json;

namespace C9Automation.BackEndApis.Domain.SharedContact
{
  /// <summary>
  /// Result from creating or updating a shared contact.
  /// </summary>
  public class SharedContactResult
  {
    /// <summary>The shared contact id</summary>
    [JsonProperty("id")]
    public long? Id { get; set; }

    /// <summary>Whether the operation succeeded</summary>
    [JsonProperty("status")]
    public bool? Status { get; set; }

    /// <summary>Message version for data concurrency detection</summary>
    [JsonProperty("messageVersion")]
    public string MessageVersion { get; set; }
  }
}
