/*
 * On-screen console view model: Init hands it the service, and it holds the LED and mic light
 * packets.
 */
using C9CloudHub.Contracts.Packets;

namespace C9CloudHub.Wpf.VirtualCloudHub
{
    public interface IVirtualCloudHubViewModel
    {
        void Init(IVirtualCloudHubService virtualCloudHubService);
        LedUsbPacket Leds { get; set; }
        RegistrationUsbPacket MicLight { get; set; }
    }
}
