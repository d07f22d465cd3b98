/*
 * Release-button handler contract, invoked with the hub service.
 */
namespace DrameNix.Common.DialPadState.CloudHub
{
    public interface ICloudHubReleasable
    {
        void ReleaseButtonPress(ICloudHubService cloudHubService);
    }
}
