// Written from its caller, the virtual console's page, which builds one for each of a display's
// sixteen call keys: pressing it presses that call key of the device, as the page's call-well keys
// press theirs.
using System.Windows.Input;
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Device;
using C9CloudHub.Contracts.Services;
using Prism.Commands;

namespace C9CloudHub.Wpf.VirtualCloudHub
{
    public class VirtualCloudHubButton : IVirtualCloudHubButton
    {
        public VirtualCloudHubButton(ICloudHubDeviceController device, ICloudHubService cloudHubService, uint index)
        {
            Index = index;
            Command = new DelegateCommand<VirtualCloudHubButtonCommandParameter>(p => cloudHubService.PressButton(device, ButtonType.Button, p.IsKeyDown, index));
        }

        public uint Index { get; }

        public ICommand Command { get; }
    }
}
