/*
 * Exposes the current mode, receives the CloudHub service through Init, and switches by
 * CloudHubMode value.
 */
using C9CloudHub.Contracts.Services;

namespace C9CloudHub.Contracts.Modes
{
    public interface ICloudHubModeFactory
    {
        ICloudHubMode CurrentMode { get; }
        void Init(ICloudHubService cloudHubService);
        void SwitchMode(CloudHubMode targetMode);
    }
}
