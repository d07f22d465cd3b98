/*
 * An on-screen CloudHub acting as a device controller, with two settable pages and a close
 * command.
 */
namespace DrameNix.Common.DialPadState.CloudHub {
    using System.ComponentModel;
    using System.Windows.Input;

    public interface IVirtualCloudHubService : ICloudHubDeviceController, INotifyPropertyChanged {
        VirtualCloudHubPage PageOne { get; set; }
        VirtualCloudHubPage PageTwo { get; set; }
        ICommand CloseCommand { get; set; }
    }
}
