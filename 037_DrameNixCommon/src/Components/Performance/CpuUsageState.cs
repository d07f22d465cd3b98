namespace DrameNix.Common.Components.Performance
{
    /// <summary>
    /// Two-level state used to flag high CPU usage.
    /// </summary>
    public enum CpuUsageState
    {
        Normal,
        High
    }
}
