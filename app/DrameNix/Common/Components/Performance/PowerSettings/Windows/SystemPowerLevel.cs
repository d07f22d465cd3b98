/*
 * A value type whose PowerPolicy field is itself a struct, so copying a level also copies that
 * policy.
 */
namespace DrameNix.Common.Components.Performance.PowerSettings.Windows
{
    public struct SystemPowerLevel
    {
        public bool Enable;
        public byte Spare;
        public uint BatteryLevel;
        public PowerActionPolicy PowerPolicy;
        public SystemPowerState MinSystemState;
    }
}
