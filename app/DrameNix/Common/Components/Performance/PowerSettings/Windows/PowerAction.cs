/*
 * Nine actions with implicit values 0 to 8, so PowerActionSleep is 2 and PowerActionDisplayOff is
 * 8.
 */
namespace DrameNix.Common.Components.Performance.PowerSettings.Windows
{
    public enum PowerAction
    {
        PowerActionNone,
        PowerActionReserved,
        PowerActionSleep,
        PowerActionHibernate,
        PowerActionShutdown,
        PowerActionShutdownReset,
        PowerActionShutdownOff,
        PowerActionWarmEject,
        PowerActionDisplayOff
    }
}
