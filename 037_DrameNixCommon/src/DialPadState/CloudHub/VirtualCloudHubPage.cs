namespace DrameNix.Common.DialPadState.CloudHub {
    using DrameNix.Common.DialPadState.CloudHub.Packet;
    using Prism.Mvvm;
    using System.Collections.ObjectModel;

    /// <summary>
    /// One page of the on-screen console: eight display rows, the page frame and the banner, as
    /// the packets last sent to the page left them. A row starts empty; the console service puts a
    /// display into it when the first packet for the row arrives.
    /// </summary>
    public class VirtualCloudHubPage : BindableBase {
        private PageUsbPacket? _data;
        private BannerUsbPacket? _banner;

        public VirtualCloudHubPage(ICloudHubDeviceController device, ICloudHubService cloudHubService, int pageIndex) {
            PageIndex = pageIndex;
            Rows = new ObservableCollection<IVirtualCloudHubDisplay>();
            for (var i = 0; i < 8; i++) {
                Rows.Add(null);
            }
        }

        public int PageIndex { get; }

        public ObservableCollection<IVirtualCloudHubDisplay> Rows { get; }

        public PageUsbPacket? Data {
            get => _data;
            set => SetProperty(ref _data, value);
        }

        public BannerUsbPacket? Banner {
            get => _banner;
            set => SetProperty(ref _banner, value);
        }
    }
}
