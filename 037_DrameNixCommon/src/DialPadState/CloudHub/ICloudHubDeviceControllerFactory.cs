/*
 * Creates an upgradeable device controller bound to the given hub service.
 */
namespace DrameNix.Common.DialPadState.CloudHub
{
    public interface ICloudHubDeviceControllerFactory
    {
        ICloudHubUpgradeableDeviceController GenerateDeviceController(ICloudHubService cloudHubService);
    }
}
