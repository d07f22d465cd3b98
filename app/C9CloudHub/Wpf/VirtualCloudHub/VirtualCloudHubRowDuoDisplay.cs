// Written from its callers, the virtual console's service, page and template selector: a display
// row that shows two button packets, one on each half.
using Prism.Mvvm;
using IVirtualCloudHubDisplay = DrameNix.Common.DialPadState.CloudHub.IVirtualCloudHubDisplay;

namespace C9CloudHub.Wpf.VirtualCloudHub
{
    public class VirtualCloudHubRowDuoDisplay : BindableBase, IVirtualCloudHubDisplay
    {
        private object _dataLeft;
        private object _dataRight;

        public VirtualCloudHubRowDuoDisplay(int index)
        {
            Index = index;
        }

        public int Index { get; }

        public object DataLeft
        {
            get => _dataLeft;
            set => SetProperty(ref _dataLeft, value);
        }

        public object DataRight
        {
            get => _dataRight;
            set => SetProperty(ref _dataRight, value);
        }
    }
}
