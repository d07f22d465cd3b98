/*
 * One page of the hub display. It wraps a page cache, exposes its dial-pad items and rows, a
 * title, a page mode and an item limit. It builds packets for the whole page, one row, one button
 * by item or index, or clearing a page number. Button presses arrive by index.
 */
using System.Collections.Generic;
using MineTra.Contracts;

namespace DrameNix.Common.DialPadState.CloudHub
{
    public interface ICloudHubPage : ICloudHubPageCacheItem, ICloudHubVirtualScreenAware
    {
        IPageCloudHubCache PageCache { get; }
        IEnumerable<IDialPadItem> Items { get; }
        IEnumerable<ICloudHubPageRow> Rows { get; }
        PageMode PageMode { get; }
        string Title { get; set; }
        int MaxItemsToDisplay { get; }
        IEnumerable<object> GetAllUsbPackets(ICloudHubService cloudHubService, params CallType[] targetCallTypes);
        IEnumerable<object> GetRowUsbPackets(ICloudHubService cloudHubService, int rowIndex);
        IEnumerable<Packet.RemoveButtonPacket> GetClearPagePackets(int pageNumber);
        object GetButtonUsbPacket(ICloudHubService cloudHubService, IDialPadItem item);
        object GetButtonUsbPacket(ICloudHubService cloudHubService, int buttonIndex);
        IDialPadItem GetItemAtIndex(int index);
        void ButtonPressed(ICloudHubService cloudHubService, int index, bool pressed);
        bool IsValidForActivity(ICloudHubService cloudHubService, IDialPadItem item);
    }
}
