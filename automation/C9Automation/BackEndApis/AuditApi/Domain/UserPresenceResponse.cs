/*
 * JSON shape of the audit API's presence reply: a version string and the list of trader login
 * sessions.
 */
namespace C9Automation.BackEndApis.AuditApi.Domain
{
  using Newtonsoft.Json;
  using System.Collections.Generic;

  using global::C9Automation.BackEndApis.Domain.User;

  public class UserPresenceResponse
  {
    [JsonProperty]
    public string Version { get; set; }

    [JsonProperty]
    public List<TraderLoginSession> Users { get; set; }
  }
}
