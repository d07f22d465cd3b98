using C9CloudHub.Contracts.Device;

namespace C9CloudHub.Contracts.Services
{
    /// <summary>
    /// Shows or hides the CloudHub settings pages from the result of a firmware version check.
    /// </summary>
    public interface ICloudHubStatusService
    {
        void Setup(ICloudHubDeviceController controller, bool versionMatched, bool versionRetrieveError, string currentVersion, string targetVersion, bool disable = false);
    }
}
