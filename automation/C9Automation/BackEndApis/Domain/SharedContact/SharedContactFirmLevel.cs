using Newtonsoft.Json;

namespace C9Automation.BackEndApis.Domain.SharedContact
{
  /// <summary>
  /// Represents a shared contact at the firm level, including display strings
  /// of all users and groups the contact is shared with.
  /// </summary>
  public class SharedContactFirmLevel : SharedContact
  {
    /// <summary>Display string of the users the contact is shared with</summary>
    [JsonProperty("sharedWithUsers")]
    public string SharedWithUsers { get; set; }

    /// <summary>Display string of group names the contact is shared with</summary>
    [JsonProperty("sharedWithGroups")]
    public string SharedWithGroups { get; set; }
  }
}
