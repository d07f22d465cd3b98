/*
 * Renders one row of the activity-mode volume page. Each row owns list indexes RowIndex and
 * RowIndex+8, and the flag IsAdjustVolumeRightColumnButtons picks which of the two is shown. The
 * chosen item goes out as a volume packet at device index RowIndex+1, so row 3 sends either item 3
 * or item 11 to device index 4.
 */
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.CloudHub.Packet;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    public class CloudHubActivityModeAdjustVolumePageRow : CloudHubPageRowBase
    {
        #region Variables

        private readonly ICloudHubPage _cloudHubPage;

        #endregion

        #region Constructor
        public CloudHubActivityModeAdjustVolumePageRow(int rowIndex, ICloudHubPage cloudHubPage) : base(rowIndex)
        {
            _cloudHubPage = cloudHubPage;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Yields exactly one packet per row and ignores targetCallTypes.
        /// </summary>
        public override IEnumerable<object> GenerateUsbPackets(ICloudHubService cloudHubService, CallType[] targetCallTypes)
        {
            if (cloudHubService.Storage.IsAdjustVolumeRightColumnButtons == false)
            {
                yield return GetVolumePacket(cloudHubService, GetLeft(cloudHubService), RowIndex + 1);
            }
            else
            {
                yield return GetVolumePacket(cloudHubService, GetRight(cloudHubService), RowIndex + 1);
            }
        }

        /// <summary>
        /// Items are matched by reference. The item in the hidden column, or one from another row,
        /// ends in the exception.
        /// </summary>
        public override object GenerateButtonUsbPacket(ICloudHubService cloudHubService, IDialPadItem item)
        {
            if (item == GetLeft(cloudHubService) && cloudHubService.Storage.IsAdjustVolumeRightColumnButtons == false)
            {
                return GetVolumePacket(cloudHubService, item, RowIndex + 1);
            }
            else if (item == GetRight(cloudHubService) && cloudHubService.Storage.IsAdjustVolumeRightColumnButtons == true)
            {
                return GetVolumePacket(cloudHubService, item, RowIndex + 1);
            }
            throw new Exception("Item not in row");
        }

        public override RowUsbPacket GenerateRowUsbPacket(ICloudHubService cloudHubService, IDialPadItem item)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Matches either column index. The hidden column's index then fails the flag check in
        /// GenerateButtonUsbPacket and throws, so only the displayed column's index yields a
        /// packet.
        /// </summary>
        public override object GenerateUsbPacketAtIndex(ICloudHubService cloudHubService, int itemIndex)
        {
            if (itemIndex == GetLeftItemListIndex(cloudHubService))
                return GenerateButtonUsbPacket(cloudHubService, GetLeft(cloudHubService));
            if (itemIndex == GetRightItemListIndex(cloudHubService))
                return GenerateButtonUsbPacket(cloudHubService, GetRight(cloudHubService));

            throw new InvalidDataException("Item mismatch");
        }
        #endregion

        #region Helpers

        /// <summary>
        /// ElementAt throws when the page list is shorter than the index.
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
        /// Across the eight rows the left index runs 0–7 and the right index 8–15, so reading row
        /// 7's right item needs 16 items.
        /// </summary>
        protected override int GetRightItemListIndex(ICloudHubService cloudHubService)
        {
            return RowIndex + 8;
        }

        #endregion
    }
}
