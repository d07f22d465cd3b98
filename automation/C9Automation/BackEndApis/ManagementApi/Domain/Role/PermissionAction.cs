namespace C9Automation.BackEndApis.ManagementApi.Domain.Role
{
  /// <summary>
  /// Role permission actions with fixed values 0 to 7, from View through Post, Get and Put.
  /// </summary>
  public enum PermissionAction
  {
    View = 0,

    Add = 1,

    Edit = 2,

    Delete = 3,

    Export = 4,

    Post = 5,

    Get = 6,

    Put = 7
  }
}
