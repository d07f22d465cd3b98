/*
 * Models shared contact JSON. SharedContact holds the contact, its sharing targets and its add and
 * delete id lists. SharedContactWithDetails extends it with expanded user and group records, which
 * SharedContactUser and SharedContactGroup hold. All values are nullable or reference types, so
 * any key missing from the JSON stays null.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using C9Automation.TestFixtures;

namespace C9Automation.BackEndApis.Domain.SharedContact
{
  /// <summary>
  /// Full shared contact domain model.
  /// </summary>
  public class SharedContact
  {
    [JsonProperty("id")]
    public long? Id { get; set; }

    [JsonProperty("firstName")]
    public string FirstName { get; set; }

    [JsonProperty("lastName")]
    public string LastName { get; set; }

    [JsonProperty("firmId")]
    public long? FirmId { get; set; }

    [JsonProperty("mobilePhone")]
    public string MobilePhone { get; set; }

    [JsonProperty("officePhone")]
    public string OfficePhone { get; set; }

    [JsonProperty("homePhone")]
    public string HomePhone { get; set; }

    /// <summary>
    /// PreferredPhone is typed PhoneType from the test fixtures namespace, so the JSON value must
    /// convert to that type during deserialization.
    /// </summary>
    [JsonProperty("preferredPhone")]
    public PhoneType PreferredPhone { get; set; }

    [JsonProperty("lastModified")]
    public DateTime? LastModified { get; set; }

    [JsonProperty("createdBy")]
    public string CreatedBy { get; set; }

    [JsonProperty("modifiedBy")]
    public string ModifiedBy { get; set; }

    /// <summary>
    /// User ids are int while SharedGroupIds are long, and the add and delete group lists below are
    /// int, so a group id above the int range fits here but not in AddGroupIds or DeleteGroupIds.
    /// </summary>
    [JsonProperty("sharedUserIds")]
    public List<int> SharedUserIds { get; set; }

    [JsonProperty("sharedGroupIds")]
    public List<long> SharedGroupIds { get; set; }

    /// <summary>
    /// The add and delete lists sit next to the full shared sets; nothing here checks them against
    /// the shared sets or against each other.
    /// </summary>
    [JsonProperty("deleteUserIds")]
    public List<int> DeleteUserIds { get; set; }

    [JsonProperty("addUserIds")]
    public List<int> AddUserIds { get; set; }

    [JsonProperty("deleteGroupIds")]
    public List<int> DeleteGroupIds { get; set; }

    [JsonProperty("addGroupIds")]
    public List<int> AddGroupIds { get; set; }

    [JsonProperty("firmShared")]
    public bool? FirmShared { get; set; }

    [JsonProperty("dataVersion")]
    public long? DataVersion { get; set; }
  }

  /// <summary>
  /// Shared contact with expanded user and group detail lists.
  /// </summary>
  public class SharedContactWithDetails : SharedContact
  {
    [JsonProperty("sharedContactUsers")]
    public List<SharedContactUser> SharedContactUsers { get; set; }

    [JsonProperty("sharedContactGroups")]
    public List<SharedContactGroup> SharedContactGroups { get; set; }
  }

  /// <summary>
  /// Expanded user details for a shared contact.
  /// </summary>
  public class SharedContactUser
  {
    [JsonProperty("userId")]
    public int? UserId { get; set; }

    [JsonProperty("firstName")]
    public string FirstName { get; set; }

    [JsonProperty("lastName")]
    public string LastName { get; set; }

    [JsonProperty("username")]
    public string Username { get; set; }

    [JsonProperty("city")]
    public string City { get; set; }

    [JsonProperty("country")]
    public string Country { get; set; }
  }

  /// <summary>
  /// Expanded group details for a shared contact.
  /// </summary>
  public class SharedContactGroup
  {
    /// <summary>
    /// GroupId is int here, narrower than the long ids in SharedGroupIds.
    /// </summary>
    [JsonProperty("groupId")]
    public int? GroupId { get; set; }

    [JsonProperty("groupName")]
    public string GroupName { get; set; }

    [JsonProperty("communityId")]
    public int? CommunityId { get; set; }

    [JsonProperty("communityName")]
    public string CommunityName { get; set; }

    [JsonProperty("city")]
    public string City { get; set; }
  }
}
