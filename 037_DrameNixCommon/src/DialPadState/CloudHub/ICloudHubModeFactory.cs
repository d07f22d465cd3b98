/*
 * Holds the current hub mode. It is initialized with the service and switched by CloudHubMode
 * value.
 */
namespace DrameNix.Common.DialPadState.CloudHub
{
    public interface ICloudHubModeFactory
    {
        ICloudHubMode CurrentMode { get; }
        void Init(ICloudHubService cloudHubService);
        void SwitchMode(CloudHubMode targetMode);
    }
}
