namespace DrameNix.Common.Components.ApplicationConfiguration
{
    /// <summary>
    /// NotConfigured means no Do VDI in mode message has been applied yet.
    /// </summary>
    public enum OverrideMode
    {
        NotConfigured,
        Required,
        NotRequired
    }
}
