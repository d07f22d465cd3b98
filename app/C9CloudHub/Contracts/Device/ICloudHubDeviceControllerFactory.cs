/*
 * Declares a factory that builds an upgradeable device controller from a given hub service.
 */
using C9CloudHub.Contracts.Services;

namespace C9CloudHub.Contracts.Device
{
    public interface ICloudHubDeviceControllerFactory
    {
        ICloudHubUpgradeableDeviceController GenerateDeviceController(ICloudHubService cloudHubService);
    }
}
