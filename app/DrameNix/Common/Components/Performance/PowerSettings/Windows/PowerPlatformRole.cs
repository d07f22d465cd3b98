/*
 * Ten roles numbered 0 to 9 in order; PlatformRoleMaximum is last, so its value of 9 equals the
 * number of roles before it.
 */
namespace DrameNix.Common.Components.Performance.PowerSettings.Windows
{
    public enum PowerPlatformRole
    {
        PlatformRoleUnspecified,
        PlatformRoleDesktop,
        PlatformRoleMobile,
        PlatformRoleWorkstation,
        PlatformRoleEnterpriseServer,
        PlatformRoleSOHOServer,
        PlatformRoleAppliancePc,
        PlatformRolePerformanceServer,
        PlatformRoleSlate, // Windows 8
        PlatformRoleMaximum
    }
}
