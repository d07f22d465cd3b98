using Newtonsoft.Json;
using System.Collections.Generic;

namespace C9Automation.BackEndApis.Domain.SharedContact
{
  /// <summary>
  /// DTO for shared contact operations.
  /// </summary>
  public class SharedContactDto
  {
    /// <summary>The shared contact id</summary>
    [JsonProperty("id")]
    public long? Id { get; set; }

    /// <summary>The contact first name</summary>
    [JsonProperty("firstName")]
    public string FirstName { get; set; }

    /// <summary>The contact last name</summary>
    [JsonProperty("lastName")]
    public string LastName { get; set; }

    /// <summary>The contact mobile phone</summary>
    [JsonProperty("mobilePhone")]
    public string MobilePhone { get; set; }

    /// <summary>The contact office phone</summary>
    [JsonProperty("officePhone")]
    public string OfficePhone { get; set; }

    /// <summary>The contact home phone</summary>
    [JsonProperty("homePhone")]
    public string HomePhone { get; set; }

    /// <summary>The preferred phone type enum value</summary>
    [JsonProperty("preferredPhone")]
    public int? PreferredPhone { get; set; }

    /// <summary>List of user ids the contact is shared with</summary>
    [JsonProperty("sharedUserIds")]
    public List<int> SharedUserIds { get; set; }

    /// <summary>List of group ids the contact is shared with</summary>
    [JsonProperty("sharedGroupIds")]
    public List<long> SharedGroupIds { get; set; }

    /// <summary>Whether the contact is shared firm-wide</summary>
    [JsonProperty("firmShared")]
    public bool? FirmShared { get; set; }

    /// <summary>List of user ids to delete</summary>
    [JsonProperty("deleteUserIds")]
    public List<int> DeleteUserIds { get; set; }

    /// <summary>List of user ids to add</summary>
    [JsonProperty("addUserIds")]
    public List<int> AddUserIds { get; set; }

    /// <summary>List of group ids to delete</summary>
    [JsonProperty("deleteGroupIds")]
    public List<int> DeleteGroupIds { get; set; }

    /// <summary>List of group ids to add</summary>
    [JsonProperty("addGroupIds")]
    public List<int> AddGroupIds { get; set; }

    /// <summary>Data version for optimistic concurrency</summary>
    [JsonProperty("dataVersion")]
    public long? DataVersion { get; set; }
  }
}
