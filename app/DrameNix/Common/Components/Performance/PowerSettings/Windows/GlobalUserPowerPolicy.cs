/*
 * Holds the user half of a global power policy: what the power button, sleep button and lid close
 * do, each given separately for AC and DC power.
 */
namespace DrameNix.Common.Components.Performance.PowerSettings.Windows
{
    /// <summary>
    /// GlobalFlags holds GlobalFlags enum bits as a raw uint.
    /// </summary>
    public struct GlobalUserPowerPolicy
    {
        public uint Revision;
        /// <summary>
        /// Each event has an Ac and a Dc field, always in that order.
        /// </summary>
        public PowerActionPolicy PowerButtonAc;
        public PowerActionPolicy PowerButtonDc;
        public PowerActionPolicy SleepButtonAc;
        public PowerActionPolicy SleepButtonDc;
        public PowerActionPolicy LidCloseAc;
        public PowerActionPolicy LidCloseDc;
        public SystemPowerLevel DischargePolicy;
        public uint GlobalFlags;
    }
}
