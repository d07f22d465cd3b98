/*
 * Four SSO access levels, from DISABLED through TRADER and PORTAL to ALL.
 */
namespace C9Automation.BackEndApis.Domain.User
{
  public enum SsoAccess
  {
    DISABLED,

    TRADER,

    PORTAL,

    ALL
  }
}
