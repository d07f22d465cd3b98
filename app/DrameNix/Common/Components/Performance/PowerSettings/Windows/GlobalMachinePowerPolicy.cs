/*
 * A mutable value type with four public fields; assigning it copies every field, including both
 * SystemPowerState values.
 */
namespace DrameNix.Common.Components.Performance.PowerSettings.Windows
{
    public struct GlobalMachinePowerPolicy
    {
        public uint Revision;
        public SystemPowerState LidOpenWakeAc;
        public SystemPowerState LidOpenWakeDc;
        public uint BroadcastCapacityResolution;
    }
}
