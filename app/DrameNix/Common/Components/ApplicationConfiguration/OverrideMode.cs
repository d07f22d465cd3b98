namespace DrameNix.Common.Components.ApplicationConfiguration
{
    /// <summary>
    /// NotConfigured means no Do VDI in mode message has been applied yet.
    /// </summary>
    public enum OverrideMode
    {
        NotConfigured,
        Required,
        NotRequired,

        // Added from the callers: the unset mode under the name they use.
        NotInitialized = NotConfigured
    }
}
