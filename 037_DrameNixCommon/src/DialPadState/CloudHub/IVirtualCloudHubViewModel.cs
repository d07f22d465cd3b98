/*
 * View model for the on-screen CloudHub. Init receives the service to display, and the number pad
 * buttons, LED packet and mic light packet are exposed for binding with change notification.
 */
namespace DrameNix.Common.DialPadState.CloudHub {
    using DrameNix.Common.DialPadState.CloudHub.Packet;
    using System.Collections.ObjectModel;
    using System.ComponentModel;

    public interface IVirtualCloudHubViewModel : INotifyPropertyChanged {
        IVirtualCloudHubService VirtualCloudHubService { get; }
        void Init(IVirtualCloudHubService virtualCloudHubService);
        ObservableCollection<VirtualCloudHubNumberPadButton> NumberPadButtons { get; }
        LedUsbPacket Leds { get; set; }
        RegistrationUsbPacket MicLight { get; set; }
    }
}
