/*
 * Hold-button handler contract, invoked with the hub service.
 */
namespace DrameNix.Common.DialPadState.CloudHub
{
    public interface ICloudHubHoldable
    {
        void HoldButtonPress(ICloudHubService cloudHubService);
    }
}
