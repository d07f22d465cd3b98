/*
 * Renders one row of the favourites volume view. Row RowIndex pairs list index RowIndex with
 * RowIndex+7, and IsFavoriteAdjustVolumeRightColumnButtons picks which one is sent as a volume
 * packet at device index RowIndex+1. Unlike the activity-mode volume row, a request for the hidden
 * column or an unrelated item returns null instead of throwing.
 */
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.CloudHub.Packet;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    public class CloudHubActivityModeFavoriteAdjustVolumePageRow : CloudHubPageRowBase
    {
        #region Variables

        private readonly ICloudHubPage _cloudHubPage;

        #endregion

        #region Constructor
        public CloudHubActivityModeFavoriteAdjustVolumePageRow(int rowIndex, ICloudHubPage cloudHubPage) : base(rowIndex)
        {
            _cloudHubPage = cloudHubPage;
        }
        #endregion

        #region Methods

        public override IEnumerable<object> GenerateUsbPackets(ICloudHubService cloudHubService, CallType[] targetCallTypes)
        {
            // One packet per row, whatever targetCallTypes holds. Row 4 sends item 4 with the flag
            // off and item 11 with it on, both to device index 5.
            if (cloudHubService.Storage.IsFavoriteAdjustVolumeRightColumnButtons == false)
            {
                yield return GetVolumePacket(cloudHubService, GetLeft(cloudHubService), RowIndex + 1);
            }
            else
            {
                yield return GetVolumePacket(cloudHubService, GetRight(cloudHubService), RowIndex + 1);
            }
        }

        public override object GenerateButtonUsbPacket(ICloudHubService cloudHubService, IDialPadItem item)
        {
            // Matching is by reference, and the flag must also agree with the column.
            if (item == GetLeft(cloudHubService) && cloudHubService.Storage.IsFavoriteAdjustVolumeRightColumnButtons == false)
            {
                return GetVolumePacket(cloudHubService, item, RowIndex + 1);
            }
            else if (item == GetRight(cloudHubService) && cloudHubService.Storage.IsFavoriteAdjustVolumeRightColumnButtons == true)
            {
                return GetVolumePacket(cloudHubService, item, RowIndex + 1);
            }
            return null;
        }

        public override RowUsbPacket GenerateRowUsbPacket(ICloudHubService cloudHubService, IDialPadItem item)
        {
            throw new NotImplementedException();
        }

        public override object GenerateUsbPacketAtIndex(ICloudHubService cloudHubService, int itemIndex)
        {
            // The flag is checked here too, so the hidden column's index returns null without
            // reaching GenerateButtonUsbPacket.
            if (itemIndex == GetLeftItemListIndex(cloudHubService) && cloudHubService.Storage.IsFavoriteAdjustVolumeRightColumnButtons == false)
                return GenerateButtonUsbPacket(cloudHubService, GetLeft(cloudHubService));
            if (itemIndex == GetRightItemListIndex(cloudHubService) && cloudHubService.Storage.IsFavoriteAdjustVolumeRightColumnButtons == true)
                return GenerateButtonUsbPacket(cloudHubService, GetRight(cloudHubService));

            return null;
        }
        #endregion

        #region Helpers

        /// <summary>
        /// ElementAt throws if the page holds fewer items than the index.
        /// </summary>
        protected override IDialPadItem GetLeft(ICloudHubService cloudHubService)
        {
            return _cloudHubPage.Items.ElementAt(GetLeftItemListIndex(cloudHubService));
        }

        protected override IDialPadItem GetRight(ICloudHubService cloudHubService)
        {
            return _cloudHubPage.Items.ElementAt(GetRightItemListIndex(cloudHubService));
        }

        protected override int GetLeftItemListIndex(ICloudHubService cloudHubService)
        {
            return RowIndex;
        }

        /// <summary>
        /// An offset of 7 fits the favourite page's 14 items over seven item rows. Row 0 pairs
        /// items 0 and 7, and row 6 pairs items 6 and 13.
        /// </summary>
        protected override int GetRightItemListIndex(ICloudHubService cloudHubService)
        {
            return RowIndex + 7;
        }

        #endregion
    }
}
