/*
 * Builds the USB packets for one row of the favorites page in activity mode, where each row shows
 * two favorites side by side. The left slot is the cache item at RowIndex and the right slot is
 * the item seven places further on. Both are looked up afresh from the shared favorites cache on
 * every call. Every packet builder ends in GetPacket, which turns an item into a packet for the
 * left or right device index. It falls back to a blank packet when the slot is empty or the item
 * has no prepared button.
 */
namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using MineTra.Contracts;
    using DrameNix.Common.DialPadState;
    using DrameNix.Common.DialPadState.CloudHub;
    using DrameNix.Common.DialPadState.CloudHub.Packet;
    using DrameNix.Common.Pbx.Models;

    public class CloudHubActivityModeFavoritePageRow : CloudHubPageRowBase
    {
        /// <summary>
        /// Shared favorites cache, read by index on each lookup; the row keeps no items of its own,
        /// so changes in the cache show up in the next packet built.
        /// </summary>
        private readonly IFavoritePageCloudHubCache _favoritePageCloudHubCache;

        public CloudHubActivityModeFavoritePageRow(IFavoritePageCloudHubCache favoritePageCloudHubCache, int rowIndex)
            : base(rowIndex)
        {
            this._favoritePageCloudHubCache = favoritePageCloudHubCache;
        }

        public override IEnumerable<object> GenerateUsbPackets(ICloudHubService cloudHubService, CallType[] targetCallTypes)
        {
            var leftItem = this.GetLeft(cloudHubService);
            var rightItem = this.GetRight(cloudHubService);

            // A packet is yielded in three cases: no call-type filter is given, the slot is empty
            // (so blanks are always redrawn), or the item's call type is in the filter. The right
            // slot follows the same rule.
            if (!targetCallTypes.Any() || leftItem == null || targetCallTypes.Contains(leftItem.CallType))
            {
                yield return this.GetPacket(cloudHubService, leftItem, this.LeftItemDeviceIndex);
            }

            if (!targetCallTypes.Any() || rightItem == null || targetCallTypes.Contains(rightItem.CallType))
            {
                yield return this.GetPacket(cloudHubService, rightItem, this.RightItemDeviceIndex);
            }
        }

        public override object GenerateButtonUsbPacket(ICloudHubService cloudHubService, IDialPadItem item)
        {
            // Matching uses Equals against the items in this row's two slots. If both slots hold
            // the same item the left one wins, and an item found in neither slot throws.
            var isLeft = false;
            if (Equals(item, this.GetLeft(cloudHubService)))
            {
                isLeft = true;
            }
            else if (!Equals(item, this.GetRight(cloudHubService)))
            {
                throw new System.Exception("Item not in row");
            }

            return this.GetPacket(cloudHubService, item, isLeft ? this.LeftItemDeviceIndex : this.RightItemDeviceIndex);
        }

        public object GenerateButtonUsbPacket(ICloudHubService cloudHubService, IDialPadItem item, bool isLeft)
        {
            return this.GetPacket(cloudHubService, item, isLeft ? this.LeftItemDeviceIndex : this.RightItemDeviceIndex);
        }

        public override object GenerateUsbPacketAtIndex(ICloudHubService cloudHubService, int itemIndex)
        {
            // Example: in row 2 an itemIndex of 2 selects the left slot and 9 selects the right;
            // any other index throws.
            if (itemIndex == this.GetLeftItemListIndex(cloudHubService))
            {
                return this.GenerateButtonUsbPacket(cloudHubService, this.GetLeft(cloudHubService), true);
            }

            if (itemIndex == this.GetRightItemListIndex(cloudHubService))
            {
                return this.GenerateButtonUsbPacket(cloudHubService, this.GetRight(cloudHubService), false);
            }

            throw new InvalidDataException("Item mismatch");
        }

        protected override IDialPadItem GetLeft(ICloudHubService cloudHubService)
        {
            var listIndex = GetLeftItemListIndex(cloudHubService);
            return this._favoritePageCloudHubCache.Items[listIndex];
        }

        protected override IDialPadItem GetRight(ICloudHubService cloudHubService)
        {
            var listIndex = GetRightItemListIndex(cloudHubService);
            // There is no bounds check here: the cache must hold an entry at RowIndex + 7 for this
            // row's right slot to resolve.
            return this._favoritePageCloudHubCache.Items[listIndex];
        }

        protected override int GetLeftItemListIndex(ICloudHubService cloudHubService)
        {
            return this.RowIndex;
        }

        protected override int GetRightItemListIndex(ICloudHubService cloudHubService)
        {
            // Offset of seven: row 0 pairs items 0 and 7, and row 6 pairs items 6 and 13.
            return this.RowIndex + 7;
        }

        protected override object GetPacket(ICloudHubService cloudHubService, IDialPadItem item, int index)
        {
            // Empty slots get the float form of the blank packet, while a real item missing from
            // the button lookup falls through to the plain blank packet below.
            if (item == null || Equals(item, BlankDialPadItem.Instance))
            {
                return BlankCloudHubButtonCache.Instance.ToFloatCloudHubPacket(cloudHubService, index);
            }

            // Items are matched to their prepared button by the lookup's key equality.
            if (cloudHubService.Storage.ButtonLookUp.TryGetValue(item, out var cachedItem))
            {
               return cachedItem.ToCloudHubPacket(cloudHubService, index);
            }

            else
            {
                return BlankCloudHubButtonCache.Instance.ToCloudHubPacket(cloudHubService, index);
            }
        }
    }
}
