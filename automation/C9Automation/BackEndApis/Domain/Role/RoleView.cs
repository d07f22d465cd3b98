using C9Automation.BackEndApis.ManagementApi.Domain.Role;
using System.Collections.Generic;

namespace C9Automation.BackEndApis.Domain.Role
{
  /// <summary>
  /// This is sort of an "expanded" role with everything needed to view the role in a UI.
  /// This is defined by the front-end, and not meant to match the permissions correctly
  /// in the backend. The goal of "expanded" is to allow the UI to get all the information
  /// they need about this role in a single call.
  /// </summary>
  public class RoleView
  {
    /// <summary>
    /// No member has a JsonProperty attribute, so serialization writes the C# names such as
    /// "RoleId". Reading camelCase keys works only because Newtonsoft matches names without regard
    /// to case.
    /// </summary>
    public long? RoleId { get; set; }

    public string RoleName { get; set; }

    public string Description { get; set; }

    public string ScopeOfAccess { get; set; }

    public List<long> ManagedGroupIds { get; set; }

    public List<long> ManagedUserIds { get; set; }

    /// <summary>
    /// PermissionActionMap comes from the ManagementApi role domain, not from this namespace.
    /// </summary>
    public PermissionActionMap Permissions { get; set; }

    public string CreatedBy { get; set; }

    public bool? Mutable { get; set; }

    public bool? Internal { get; set; }
  }
}
