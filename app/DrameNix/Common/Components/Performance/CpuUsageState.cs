namespace DrameNix.Common.Components.Performance
{
    /// <summary>
    /// State used to flag high CPU usage (Red added from the shell, which warns on it).
    /// </summary>
    public enum CpuUsageState
    {
        Normal,
        High,
        Red
    }
}
