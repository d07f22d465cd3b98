/*
 * Declares a page holding dial-pad items arranged in rows, with a page cache, mode, title and
 * display limit. It produces all packets, row packets, button packets by item or index, and clear
 * packets. It also handles button presses by index and checks whether an item is valid for
 * activity.
 */
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Contracts.Services;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using System.Collections.Generic;

namespace C9CloudHub.Contracts.Elements.Pages
{
    public interface ICloudHubPage :
        ICloudHubPageCacheItem,
        ICloudHubVirtualScreenAware
    {
        IPageCloudHubCache PageCache { get; }
        IEnumerable<IDialPadItem> Items { get; }
        IEnumerable<ICloudHubPageRow> Rows {get;}
        PageMode PageMode { get; }
        string Title { get; set; }
        int MaxItemsToDisplay { get; }
        /// <summary>
        /// The call types are a params array, so calling with none passes an empty array rather
        /// than null.
        /// </summary>
        IEnumerable<object> GetAllUsbPackets(ICloudHubService cloudHubService, params CallType[] targetCallTypes);
        IEnumerable<object> GetRowUsbPackets(ICloudHubService cloudHubService, int rowIndex);
        /// <summary>
        /// Clearing takes a page number and returns remove-button packets, not the object-typed
        /// packets of the other methods.
        /// </summary>
        IEnumerable<RemoveButtonPacket> GetClearPagePackets(int pageNumber);
        /// <summary>
        /// The item overload and the index overload both return object packets.
        /// </summary>
        object GetButtonUsbPacket(ICloudHubService cloudHubService, IDialPadItem item);
        object GetButtonUsbPacket(ICloudHubService cloudHubService, int buttonIndex);
        IDialPadItem GetItemAtIndex(int index);

        void ButtonPressed(ICloudHubService cloudHubService, int index, bool pressed);

        bool IsValidForActivity(ICloudHubService cloudHubService, IDialPadItem item);
    }
}
