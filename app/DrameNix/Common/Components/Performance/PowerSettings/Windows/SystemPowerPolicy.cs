/*
 * A mutable value type grouping power policy fields: button, lid, idle and over-throttle actions
 * as PowerActionPolicy structs, sleep states, timeouts, throttle bytes and a nested
 * SystemPowerLevel.
 */
namespace DrameNix.Common.Components.Performance.PowerSettings.Windows
{
    public struct SystemPowerPolicy
    {
        public uint Revision;           // POWER_POLICY_VERSION and version for management software
        public PowerActionPolicy PowerButton;
        public PowerActionPolicy SleepButton;
        public PowerActionPolicy LidClose;
        public SystemPowerState LidOpenWake;
        public uint Reserved;
        public PowerActionPolicy Idle;
        public uint IdleTimeout;
        public byte IdleSensitivity;
        public byte DynamicThrottle;

        /// <summary>
        /// Spare2 is the only reference-type field, so default(SystemPowerPolicy) leaves it null,
        /// and copying the struct shares one array between the copies.
        /// </summary>
        public byte[] Spare2;

        public SystemPowerState MinSleep;
        public SystemPowerState MaxSleep;
        public SystemPowerState ReducedLatencySleep;

        public uint WinLogonFlags;

        public uint Spare3;

        public uint DozeS4Timeout;

        public uint BroadcastCapacityResolution;

        /// <summary>
        /// DischargePolicy is a nested struct, so changing it through a copy leaves the original
        /// unchanged.
        /// </summary>
        public SystemPowerLevel DischargePolicy;

        public uint VideoTimeout;
        public bool VideoDimDisplay;
        public uint VideoReserved;
        public uint SpindownTimeout;
        public bool OptimizeForPower;
        public byte FanThrottleTolerance;
        public byte ForcedThrottle;
        public byte MinThrottle;

        public PowerActionPolicy OverThrottled;
    }
}
