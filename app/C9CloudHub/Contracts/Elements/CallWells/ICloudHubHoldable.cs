/*
 * Declares a hold-button press handler taking the hub service.
 */
using C9CloudHub.Contracts.Services;

namespace C9CloudHub.Contracts.Elements.CallWells
{
    public interface ICloudHubHoldable
    {
        void HoldButtonPress(ICloudHubService cloudHubService);
    }
}
