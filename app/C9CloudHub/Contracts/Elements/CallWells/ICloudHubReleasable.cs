/*
 * Declares a release-button press handler taking the hub service.
 */
using C9CloudHub.Contracts.Services;

namespace C9CloudHub.Contracts.Elements.CallWells
{
    public interface ICloudHubReleasable
    {
        void ReleaseButtonPress(ICloudHubService cloudHubService);
    }
}
