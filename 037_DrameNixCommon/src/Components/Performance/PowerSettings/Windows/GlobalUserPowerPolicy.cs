namespace DrameNix.Common.Components.Performance.PowerSettings.Windows
{
    /// <summary>
    /// GlobalFlags holds GlobalFlags enum bits as a raw ulong.
    /// </summary>
    public struct GlobalUserPowerPolicy
    {
        public ulong Revision;
        public PowerActionPolicy PowerButtonAc;
        public PowerActionPolicy PowerButtonDc;
        public PowerActionPolicy SleepButtonAc;
        public PowerActionPolicy SleepButtonDc;
        public PowerActionPolicy LidCloseAc;
        public PowerActionPolicy LidCloseDc;
        public SystemPowerLevel DischargePolicy;
        public ulong GlobalFlags;
    }
}
