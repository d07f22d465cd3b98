using C9CloudHub.Contracts.Packets;
using System.Collections.ObjectModel;

namespace C9CloudHub.Wpf.VirtualCloudHub
{
    /// <summary>
    /// One page of the on-screen console: its display rows, the page frame and the banner.
    /// </summary>
    public interface IVirtualCloudHubPage
    {
        ObservableCollection<DrameNix.Common.DialPadState.CloudHub.IVirtualCloudHubDisplay> Rows { get; }
        PageUsbPacket? Data { get; set; }
        BannerUsbPacket? Banner { get; set; }
    }
}
