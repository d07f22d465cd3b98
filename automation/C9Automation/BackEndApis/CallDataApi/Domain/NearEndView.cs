/*
 * JSON models for the near end in call data. The base class carries user, session, time-zone,
 * firm, group and number fields plus three lists of near-end users. Two subclasses stand for
 * response versions, and V11 adds only the user's email.
 */
namespace C9Automation.BackEndApis.CallDataApi.Domain
{
  using System.Collections.Generic;

  using Newtonsoft.Json;

  public class NearEndView
  {
    [JsonProperty]
    public string NearEndUserName { get; set; }

    [JsonProperty]
    public string UniversalSessionId { get; set; }

    [JsonProperty]
    public string NearEndTzOffset { get; set; }

    [JsonProperty]
    public string NearEndFirmName { get; set; }

    [JsonProperty]
    public string NearEndLei { get; set; }

    /// <summary>
    /// Nullable, so a group id that is missing from the JSON stays null instead of becoming zero.
    /// </summary>
    [JsonProperty]
    public long? NearEndGroupId { get; set; }

    [JsonProperty]
    public string NearEndGroupName { get; set; }

    [JsonProperty]
    public string MyNumber { get; set; }

    [JsonProperty]
    public List<NearEndUserView> NearEndActiveUsers { get; set; }

    [JsonProperty]
    public List<NearEndUserView> NearEndPassiveUsers { get; set; }

    [JsonProperty]
    public List<NearEndUserView> NearEndNeighbors { get; set; }
  }

  public class NearEndViewV1 : NearEndView
  {
    // Placeholder to mark V1
  }

  /// <summary>
  /// Keeps all base members and adds NearEndUserEmail, so code written against NearEndView can
  /// still read a V11 instance.
  /// </summary>
  public class NearEndViewV11 : NearEndView
  {
    [JsonProperty]
    public string NearEndUserEmail { get; set; }
  }
}
