/*
 * Eight states numbered 0 to 7; PowerSystemUnspecified is 0 and so the default, and
 * PowerSystemMaximum is 7.
 */
namespace DrameNix.Common.Components.Performance.PowerSettings.Windows
{
    public enum SystemPowerState
    {
        PowerSystemUnspecified,
        PowerSystemWorking,
        PowerSystemSleeping1,
        PowerSystemSleeping2,
        PowerSystemSleeping3,
        PowerSystemHibernate,
        PowerSystemShutdown,
        PowerSystemMaximum
    }
}
