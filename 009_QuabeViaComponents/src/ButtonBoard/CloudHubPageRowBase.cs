/*
 * Base for a two-button row of a cloud hub page, which turns the row's left and right dial pad
 * items into USB packets. Subclasses say which items and list indices sit in the row; the base
 * derives device button positions from the row index and falls back to the blank button cache when
 * an item is missing or has no cached button.
 */
using System.Collections.Generic;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.CloudHub.Packet;

namespace QuabeVia.Components.ButtonBoard
{
    public abstract class CloudHubPageRowBase : ICloudHubPageRow
    {
        protected int LeftItemDeviceIndex { get; }
        protected int RightItemDeviceIndex { get; }
        public int RowIndex { get; }

        protected CloudHubPageRowBase(int rowIndex)
        {
            RowIndex = rowIndex;
            // Left and right positions are offset by 1 and 9, so row 0 maps to buttons 1 and 9 and
            // row 3 to 4 and 12.
            LeftItemDeviceIndex = RowIndex + 1;
            RightItemDeviceIndex = rowIndex + 9;
        }


        public abstract IEnumerable<dynamic> GenerateUsbPackets(ICloudHubService cloudHubService, CallType[] targetCallTypes);
        public abstract dynamic GenerateButtonUsbPacket(ICloudHubService cloudHubService, IDialPadItem item);
        public abstract RowUsbPacket GenerateRowUsbPacket(ICloudHubService cloudHubService, IDialPadItem item);
        public abstract dynamic GenerateUsbPacketAtIndex(ICloudHubService cloudHubService, int itemIndex);

        /// <summary>
        /// Compares with ==, so the item must match what GetLeft or GetRight returns.
        /// </summary>
        public virtual bool IsItemInRow(ICloudHubService cloudHubService, IDialPadItem item)
        {
            return GetLeft(cloudHubService) == item || GetRight(cloudHubService) == item;
        }
        
        public virtual bool IsIndexInRow(ICloudHubService cloudHubService, int itemIndex)
        {
            return itemIndex == GetLeftItemListIndex(cloudHubService) || itemIndex == GetRightItemListIndex(cloudHubService);
        }
        
        /// <summary>
        /// Removes both of the row's positions, using the same +1 and +9 offsets as the device
        /// indices.
        /// </summary>
        public IEnumerable<RemoveButtonPacket> GenerateClearPackets(int pageNumber)
        {
            yield return RemoveButtonPacket.RemoveRowButton(pageNumber, RowIndex + 1);
            yield return RemoveButtonPacket.RemoveRowButton(pageNumber, RowIndex + 9);
        }

        protected abstract IDialPadItem GetRight(ICloudHubService cloudHubService);
        protected abstract IDialPadItem GetLeft(ICloudHubService cloudHubService);
        protected abstract int GetRightItemListIndex(ICloudHubService cloudHubService);
        protected abstract int GetLeftItemListIndex(ICloudHubService cloudHubService);

        /// <summary>
        /// Null, the blank instance and items missing from Storage.ButtonLookUp all yield the blank
        /// button's packet at the given index.
        /// </summary>
        protected virtual dynamic GetPacket(ICloudHubService cloudHubService, IDialPadItem item, int index)
        {
            if (item == null || item == BlankDialPadItem.Instance)
            {
                return BlankCloudHubButtonCache.Instance.ToCloudHubPacket(cloudHubService, index);
            }

            if (cloudHubService.Storage.ButtonLookUp.TryGetValue(item, out var cache))
            {
                return cache.ToCloudHubPacket(cloudHubService, index);
            }

            return BlankCloudHubButtonCache.Instance.ToCloudHubPacket(cloudHubService, index);
        }

        /// <summary>
        /// Same fallback as GetPacket, but builds a volume packet keyed by row index.
        /// </summary>
        protected dynamic GetVolumePacket(ICloudHubService cloudHubService, IDialPadItem item, int rowIndex)
        {
            if (item == null || item == BlankDialPadItem.Instance)
            {
                return BlankCloudHubButtonCache.Instance.ToVolumeCloudHubPacket(cloudHubService, rowIndex);
            }

            if (cloudHubService.Storage.ButtonLookUp.TryGetValue(item, out var cache))
            {
                return cache.ToVolumeCloudHubPacket(cloudHubService, rowIndex);
            }

            return BlankCloudHubButtonCache.Instance.ToVolumeCloudHubPacket(cloudHubService, rowIndex);
        }
    }
}
