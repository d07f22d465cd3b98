/*
 * Builds the USB packets for one row of the activity-mode favorites page, where each row shows two
 * items taken from a shared favorites cache. The left item sits at the cache position equal to the
 * row index, and the right item sits seven positions further on, so row 0 pairs entries 0 and 7.
 * GetLeft and GetRight look the items up, and GetPacket turns each item into a packet for its
 * device slot. GetPacket uses a blank button when the item is empty or has no known button.
 */
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Contracts.Services;
using C9CloudHub.Elements.Buttons;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
namespace C9CloudHub.Elements.Page
{
    public class CloudHubActivityModeFavoritePageRow : CloudHubPageRowBase
    {
        /// <summary>
        /// Cache whose Items list supplies both buttons of the row, indexed directly by the
        /// positions from GetLeftItemListIndex and GetRightItemListIndex.
        /// </summary>
        private readonly IFavoritePageCloudHubCache _favoritePageCloudHubCache;
        public CloudHubActivityModeFavoritePageRow(IFavoritePageCloudHubCache favoritePageCloudHubCache, int rowIndex) : base(rowIndex)
        {
            _favoritePageCloudHubCache = favoritePageCloudHubCache;
        }
        public override IEnumerable<object> GenerateUsbPackets(ICloudHubService cloudHubService, CallType[] targetCallTypes)
        {
            var left = GetLeft(cloudHubService);
            var rightItem = GetRight(cloudHubService);
            // A side is emitted in three cases: no call-type filter is given, the side is empty
            // (so it is redrawn blank), or its call type is in the filter. With a filter holding
            // only one type, a left item of another type is skipped.
            if (!targetCallTypes.Any() || left == null || targetCallTypes.Contains(left.CallType))
            {
                yield return GetPacket(cloudHubService, left, LeftItemDeviceIndex);
            }
            if (!targetCallTypes.Any() || rightItem == null || targetCallTypes.Contains(rightItem.CallType))
            {
                yield return GetPacket(cloudHubService, rightItem, RightItemDeviceIndex);
            }
        }
        public override object GenerateButtonUsbPacket(ICloudHubService cloudHubService, IDialPadItem item)
        {
            bool isLeft = false;
            // Equality against the current left and right items decides which device slot the
            // packet targets. An item matching neither side raises an exception instead of picking
            // a side.
            if (Equals(item, GetLeft(cloudHubService)))
            {
                isLeft = true;
            }
            else if(!Equals(item, GetRight(cloudHubService)))
            {
                throw new Exception("Item not in row");
            }
            return GetPacket(cloudHubService, item, isLeft ? LeftItemDeviceIndex : RightItemDeviceIndex);
        }
        /// <summary>
        /// Overload for callers that already know the side, skipping the equality lookup against
        /// the cache.
        /// </summary>
        public object GenerateButtonUsbPacket(ICloudHubService cloudHubService, IDialPadItem item, bool isLeft)
        {
            return GetPacket(cloudHubService, item, isLeft ? LeftItemDeviceIndex : RightItemDeviceIndex);
        }
        public override RowUsbPacket GenerateRowUsbPacket(ICloudHubService cloudHubService, IDialPadItem item)
        {
            throw new NotSupportedException();
        }
        public override object GenerateUsbPacketAtIndex(ICloudHubService cloudHubService, int itemIndex)
        {
            // Maps a cache position back to a side. With RowIndex 2, index 2 yields the left
            // packet and index 9 the right; any other index throws.
            if (itemIndex == GetLeftItemListIndex(cloudHubService))
            {
                return GenerateButtonUsbPacket(cloudHubService, GetLeft(cloudHubService), true);
            }
            else if (itemIndex == GetRightItemListIndex(cloudHubService))
            {
                return GenerateButtonUsbPacket(cloudHubService, GetRight(cloudHubService), false);
            }
            throw new InvalidDataException("Item mismatch");
        }
        protected override IDialPadItem GetLeft(ICloudHubService cloudHubService)
        {
            var index = GetLeftItemListIndex(cloudHubService);
            return _favoritePageCloudHubCache.Items[index];
        }
        protected override IDialPadItem GetRight(ICloudHubService cloudHubService)
        {
            var index = GetRightItemListIndex(cloudHubService);
            return _favoritePageCloudHubCache.Items[index];
        }
        protected override int GetLeftItemListIndex(ICloudHubService cloudHubService)
        {
            return RowIndex;
        }
        protected override int GetRightItemListIndex(ICloudHubService cloudHubService)
        {
            // Row 3's right item is therefore cache entry 10.
            return RowIndex + 7;
        }
        protected override object GetPacket(ICloudHubService cloudHubService, IDialPadItem item, int index)
        {
            // Null and the shared blank item both render through ToFloatCloudHubPacket, unlike the
            // plain blank fallback at the end.
            if (item == null || item.Equals(BlankDialPadItem.Instance))
            {
                return BlankCloudHubButtonCache.Instance.ToFloatCloudHubPacket(cloudHubService, index);
            }
            // Items registered in the storage button lookup render as that button. Items with no
            // entry fall through to a plain blank packet at the same slot.
            if (cloudHubService.Storage.ButtonLookUp.TryGetValue(item, out var cloudHubButton))
            {
                return cloudHubButton.ToCloudHubPacket(cloudHubService, index);
            }
            return BlankCloudHubButtonCache.Instance.ToCloudHubPacket(cloudHubService, index);
        }
    }
}
