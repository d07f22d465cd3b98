namespace DrameNix.Common.Components.Performance.PowerSettings.Windows
{
    /// <summary>
    /// Combination of GlobalUserPowerPolicy and GlobalMachinePowerPolicy
    /// </summary>
    public struct GlobalPowerPolicy
    {
        /// <summary>
        /// User half first, then machine half; keep this order.
        /// </summary>
        public GlobalUserPowerPolicy GlobalUserPowerPolicy;
        public GlobalMachinePowerPolicy GlobalMachinePowerPolicy;
    }
}
