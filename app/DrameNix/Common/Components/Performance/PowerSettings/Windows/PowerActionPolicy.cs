namespace DrameNix.Common.Components.Performance.PowerSettings.Windows
{
    /// <summary>
    /// Action, then flags, then event code; the layout depends on this order.
    /// </summary>
    public struct PowerActionPolicy
    {
        public PowerAction Action;        // POWER_ACTION
        public uint Flags;                // POWER_ACTION_POLICY Flags

        public uint EventCode;            // Used for shutdown off
    }
}
