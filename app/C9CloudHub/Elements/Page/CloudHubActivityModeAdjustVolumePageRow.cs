/*
 * Builds the USB packet for one row of the volume page, where each row yields one volume packet at
 * device index RowIndex + 1. The item comes from list index RowIndex or RowIndex + 8, and the
 * storage flag IsAdjustVolumeRightColumnButtons chooses between them. A request for the item in
 * the column the flag does not select throws.
 */
using DrameNix.Common.DialPadState;
using System;
using System.Collections.Generic;
using System.Linq;
using C9CloudHub.Contracts.Services;
using C9CloudHub.Contracts.Packets;
using System.IO;
using MineTra.Contracts;
using C9CloudHub.Contracts.Elements.Pages;

namespace C9CloudHub.Elements.Page
{
    public class CloudHubActivityModeAdjustVolumePageRow : CloudHubPageRowBase
    {
        // State
        private readonly ICloudHubPage _cloudHubPage;

        public CloudHubActivityModeAdjustVolumePageRow(Int32 rowIndex, ICloudHubPage cloudHubPage) : base(rowIndex)
        {
            _cloudHubPage = cloudHubPage;
        }
        public override IEnumerable<Object> GenerateUsbPackets(ICloudHubService cloudHubService, CallType[] targetCallTypes)
        {
            if (!cloudHubService.Storage.IsAdjustVolumeRightColumnButtons)
            {
                // Device indices start at 1, so row 0 sends to index 1 whichever column is active.
                yield return GetVolumePacket(cloudHubService, GetLeft(cloudHubService), (RowIndex + 1));
            }
            else
            {
                yield return GetVolumePacket(cloudHubService, GetRight(cloudHubService), (RowIndex + 1));
            }
        }

        public override Object GenerateButtonUsbPacket(ICloudHubService cloudHubService, IDialPadItem item)
        {
            // Items are compared by reference, and the item must also sit in the column the flag
            // selects. The row's other item falls through to the exception.
            if (item == GetLeft(cloudHubService) && !cloudHubService.Storage.IsAdjustVolumeRightColumnButtons)
            {
                return GetVolumePacket(cloudHubService, item, RowIndex + 1);
            }
            else if (item == GetRight(cloudHubService) && cloudHubService.Storage.IsAdjustVolumeRightColumnButtons)
            {
                return GetVolumePacket(cloudHubService, item, RowIndex + 1);
            }
            else
            {
                throw new Exception("Item not in row");
            }
        }

        public override RowUsbPacket GenerateRowUsbPacket(ICloudHubService cloudHubService, IDialPadItem item)
        {
            // This row does not build whole-row packets.
            throw new NotSupportedException();
        }

        public override Object GenerateUsbPacketAtIndex(ICloudHubService cloudHubService, Int32 itemIndex)
        {
            // For row 2, list index 2 or 10 is accepted, but the call below still checks the flag.
            // The index of the inactive column throws "Item not in row".
            if (itemIndex == GetLeftItemListIndex(cloudHubService))
            {
                return GenerateButtonUsbPacket(cloudHubService, GetLeft(cloudHubService));
            }
            else if (itemIndex == GetRightItemListIndex(cloudHubService))
            {
                return GenerateButtonUsbPacket(cloudHubService, GetRight(cloudHubService));
            }
            else
            {
                throw new InvalidDataException("Item mismatch");
            }
        }


        protected override IDialPadItem GetLeft(ICloudHubService cloudHubService)
        {
            // ElementAt throws when the page has fewer items than the computed index.
            return _cloudHubPage.Items.ElementAt(GetLeftItemListIndex(cloudHubService));
        }

        protected override IDialPadItem GetRight(ICloudHubService cloudHubService)
        {
            return _cloudHubPage.Items.ElementAt(GetRightItemListIndex(cloudHubService));
        }

        protected override Int32 GetLeftItemListIndex(ICloudHubService cloudHubService)
        {
            return RowIndex;
        }

        protected override Int32 GetRightItemListIndex(ICloudHubService cloudHubService)
        {
            // The offset of 8 is half of the page's 16 items.
            return RowIndex + 8;
        }
    }
}
