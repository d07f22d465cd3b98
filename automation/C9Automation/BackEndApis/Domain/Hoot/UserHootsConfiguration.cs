using Newtonsoft.Json;

namespace C9Automation.BackEndApis.Domain.Hoot
{
  /// <summary>
  /// Provides user configuration for hoots
  /// {
  /// "id": 150,
  /// "userId": 150,
  /// "enabled": true,
  /// "forceRecorded": true/false
  /// }
  /// </summary>
  public class UserHootsConfiguration
  {
    /// <summary>
    /// All members are nullable, so an unset value stays null. Whether null is written out or
    /// omitted depends on the serializer settings in use.
    /// </summary>
    [JsonProperty("id")]
    public int? Id { get; set; }

    [JsonProperty("userId")]
    public int? UserId { get; set; }

    [JsonProperty("enabled")]
    public bool? Enabled { get; set; }

    [JsonProperty("forceRecorded")]
    public bool? ForceRecorded { get; set; }
  }
}
