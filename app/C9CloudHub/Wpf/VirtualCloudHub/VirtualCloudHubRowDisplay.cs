// Written from its callers, the virtual console's service, page and template selector: a display
// row that shows one whole-row packet.
using Prism.Mvvm;
using IVirtualCloudHubDisplay = DrameNix.Common.DialPadState.CloudHub.IVirtualCloudHubDisplay;

namespace C9CloudHub.Wpf.VirtualCloudHub
{
    public class VirtualCloudHubRowDisplay : BindableBase, IVirtualCloudHubDisplay
    {
        private object _data;

        public VirtualCloudHubRowDisplay(int index)
        {
            Index = index;
        }

        public int Index { get; }

        public object Data
        {
            get => _data;
            set => SetProperty(ref _data, value);
        }
    }
}
