using C9CloudHub.Contracts.Device;

namespace C9CloudHub.Contracts
{
    /// <summary>
    /// CloudHub target screen definition
    /// </summary>
    public interface ICloudHubVirtualScreenAware
    {
        /// <summary>
        /// Target screen
        /// </summary>
        VirtualDevice TargetScreen { get; }
    }
}
