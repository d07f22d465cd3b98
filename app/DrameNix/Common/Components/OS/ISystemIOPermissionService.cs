namespace DrameNix.Common.Components.OS
{
    /// <summary>
    /// Utilised to test file IO permissions for specific folder locations by both the ISystemIOService
    /// and/or its consumers.
    /// </summary>
    public interface ISystemIOPermissionService
    {
        /// <summary>
        /// Each check probes the named file in the path and returns false on failure rather than
        /// throwing.
        /// </summary>
        bool TryDelete(string path, string fileName);
        bool TryRead(string path, string fileName);
        bool TryWrite(string path, string fileName);
    }
}
