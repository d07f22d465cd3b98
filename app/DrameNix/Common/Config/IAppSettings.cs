/*
 * Read-only application settings: an auto-update flag and a version string.
 */
namespace DrameNix.Common.Config
{
    public interface IAppSettings
    {
        bool AutoUpdate { get; }
        string Version { get; }
    }
}
