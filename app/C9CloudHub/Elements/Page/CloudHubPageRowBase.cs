/*
 * Shared base for a page row that holds two buttons, a left one and a right one. It fixes the
 * device positions of both buttons from the row index and answers whether an item or a list index
 * belongs to the row. It turns an item into a button or volume packet by looking up the item's
 * button cache in the service storage. Derived rows decide which items and list indices sit on the
 * left and on the right.
 */
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Elements;
using C9CloudHub.Contracts.Elements.Buttons;
using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Contracts.Services;
using C9CloudHub.Elements.Buttons;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using System;
using System.Collections.Generic;

namespace C9CloudHub.Elements.Page
{
    public abstract class CloudHubPageRowBase : ICloudHubPageRow
    {
        public Int32 RowIndex { get; }

        protected CloudHubPageRowBase(Int32 rowIndex)
        {
            RowIndex = rowIndex;
            // Device positions are one-based, with the right column eight positions after the
            // left: row 0 uses 1 and 9, and row 7 uses 8 and 16.
            LeftItemDeviceIndex = RowIndex + 1;
            RightItemDeviceIndex = rowIndex + 9;
        }
        
        protected Int32 LeftItemDeviceIndex { get; }
        protected Int32 RightItemDeviceIndex { get; }

        public virtual Boolean IsItemInRow(ICloudHubService cloudHubService, IDialPadItem item)
        {
            // Compares by reference against the items the row resolves right now, so the answer
            // follows the current contents of the cache.
            return GetLeft(cloudHubService) == item || GetRight(cloudHubService) == item;
        }

        public virtual Boolean IsIndexInRow(ICloudHubService cloudHubService, Int32 itemIndex)
        {
            // Uses the list indices from the derived row, which can differ from the device
            // positions.
            return itemIndex == GetLeftItemListIndex(cloudHubService) || itemIndex == GetRightItemListIndex(cloudHubService);
        }
        
        public abstract IEnumerable<Object> GenerateUsbPackets(ICloudHubService cloudHubService, CallType[] targetCallTypes);
        
        public IEnumerable<RemoveButtonPacket> GenerateClearPackets(Int32 pageNumber)
        {
            // Removes the same two positions as LeftItemDeviceIndex and RightItemDeviceIndex.
            yield return RemoveButtonPacket.RemoveRowButton(pageNumber, RowIndex + 1);
            yield return RemoveButtonPacket.RemoveRowButton(pageNumber, RowIndex + 9);
        }

        public abstract Object GenerateButtonUsbPacket(ICloudHubService cloudHubService, IDialPadItem item);

        public abstract RowUsbPacket GenerateRowUsbPacket(ICloudHubService cloudHubService, IDialPadItem item);

        public abstract Object GenerateUsbPacketAtIndex(ICloudHubService cloudHubService, Int32 itemIndex);
        
        protected abstract IDialPadItem GetRight(ICloudHubService cloudHubService);
        protected abstract IDialPadItem GetLeft(ICloudHubService cloudHubService);

        protected abstract Int32 GetRightItemListIndex(ICloudHubService cloudHubService);
        protected abstract Int32 GetLeftItemListIndex(ICloudHubService cloudHubService);

        protected virtual Object GetPacket(ICloudHubService cloudHubService, IDialPadItem item, Int32 index)
        {
            if (item == null || item == BlankDialPadItem.Instance)
            {
                return BlankCloudHubButtonCache.Instance.ToCloudHubPacket(cloudHubService, index);
            }

            // Items with no entry in ButtonLookUp are drawn as blank buttons instead of raising an
            // error.
            if (cloudHubService.Storage.ButtonLookUp.TryGetValue(item, out var c))
            {
                return c.ToCloudHubPacket(cloudHubService, index);
            }

            return BlankCloudHubButtonCache.Instance.ToCloudHubPacket(cloudHubService, index);
        }

        /// <summary>
        /// rowIndex is passed to the cache unchanged. Blank items and items missing from the lookup
        /// fall back to the blank cache's volume packet, as in GetPacket.
        /// </summary>
        protected Object GetVolumePacket(ICloudHubService cloudHubService, IDialPadItem item, Int32 rowIndex)
        {
            if (item == null || item == BlankDialPadItem.Instance)
            {
                return BlankCloudHubButtonCache.Instance.ToVolumeCloudHubPacket(cloudHubService, rowIndex);
            }

            if (cloudHubService.Storage.ButtonLookUp.TryGetValue(item, out var c))
            {
                return c.ToVolumeCloudHubPacket(cloudHubService, rowIndex);
            }

            return BlankCloudHubButtonCache.Instance.ToVolumeCloudHubPacket(cloudHubService, rowIndex);
        }
    }
}
