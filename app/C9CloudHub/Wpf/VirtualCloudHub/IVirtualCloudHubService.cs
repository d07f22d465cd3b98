/*
 * An on-screen console that acts as a device controller, with two pages, a close command and
 * property change notices for binding.
 */
using C9CloudHub.Contracts.Device;
using System.ComponentModel;
using System.Windows.Input;

namespace C9CloudHub.Wpf.VirtualCloudHub
{
    public interface IVirtualCloudHubService : ICloudHubDeviceController, INotifyPropertyChanged
    {
        IVirtualCloudHubPage PageOne { get; set; }
        IVirtualCloudHubPage PageTwo { get; set; }
        ICommand CloseCommand { get; set; }
    }
}
