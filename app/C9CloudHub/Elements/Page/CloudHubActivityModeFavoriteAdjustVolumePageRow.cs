/*
 * Builds the volume packet for one row of the favorites volume view, with one packet per row at
 * device index RowIndex + 1. The item comes from list index RowIndex or RowIndex + 7, and the
 * storage flag IsFavoriteAdjustVolumeRightColumnButtons chooses between them. A request for an
 * item or index in the inactive column returns null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C9CloudHub.Contracts.Services;
using C9CloudHub.Contracts.Packets;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using C9CloudHub.Contracts.Elements.Pages;

namespace C9CloudHub.Elements.Page
{
    public class CloudHubActivityModeFavoriteAdjustVolumePageRow : CloudHubPageRowBase
    {
        // State
        private readonly ICloudHubPage _cloudHubPage;

        public CloudHubActivityModeFavoriteAdjustVolumePageRow(Int32 rowIndex, ICloudHubPage cloudHubPage) : base(rowIndex)
        {
            _cloudHubPage = cloudHubPage;
        }

        public override IEnumerable<Object> GenerateUsbPackets(ICloudHubService cloudHubService, CallType[] targetCallTypes)
        {
            if (!cloudHubService.Storage.IsFavoriteAdjustVolumeRightColumnButtons)
            {
                // Row 2 with the flag off sends item 2 to device index 3.
                yield return GetVolumePacket(cloudHubService, GetLeft(cloudHubService), (RowIndex + 1));
            }
            else
            {
                yield return GetVolumePacket(cloudHubService, GetRight(cloudHubService), (RowIndex + 1));
            }
        }

        public override Object GenerateButtonUsbPacket(ICloudHubService cloudHubService, IDialPadItem item)
        {
            // Items compare by reference and must sit in the column the flag selects.
            if (item == GetLeft(cloudHubService) && !cloudHubService.Storage.IsFavoriteAdjustVolumeRightColumnButtons)
            {
                return GetVolumePacket(cloudHubService, item, RowIndex + 1);
            }
            else if (item == GetRight(cloudHubService) && cloudHubService.Storage.IsFavoriteAdjustVolumeRightColumnButtons)
            {
                return GetVolumePacket(cloudHubService, item, RowIndex + 1);
            }
            // A mismatch gives null, so callers must handle a missing packet.
            return null;
        }

        public override RowUsbPacket GenerateRowUsbPacket(ICloudHubService cloudHubService, IDialPadItem item)
        {
            throw new NotSupportedException();
        }

        public override Object GenerateUsbPacketAtIndex(ICloudHubService cloudHubService, Int32 itemIndex)
        {
            // The flag is checked here as well, so the index of the inactive column returns null
            // without reaching GenerateButtonUsbPacket.
            if (itemIndex == GetLeftItemListIndex(cloudHubService) && !cloudHubService.Storage.IsFavoriteAdjustVolumeRightColumnButtons)
            {
                return GenerateButtonUsbPacket(cloudHubService, GetLeft(cloudHubService));
            }
            else if (itemIndex == GetRightItemListIndex(cloudHubService) && cloudHubService.Storage.IsFavoriteAdjustVolumeRightColumnButtons)
            {
                return GenerateButtonUsbPacket(cloudHubService, GetRight(cloudHubService));
            }
            return null;
        }
        
        protected override IDialPadItem GetLeft(ICloudHubService cloudHubService)
        {
            // ElementAt throws when the page holds fewer items than the index.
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
            // The offset is 7 because the favorites page shows 14 items over seven item rows, so
            // row 2's right item is list index 9.
            return RowIndex + 7;
        }
    }
}
