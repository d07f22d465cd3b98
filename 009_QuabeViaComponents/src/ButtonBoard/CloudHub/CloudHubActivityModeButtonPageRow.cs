/*
 * Renders one row of the activity-mode button page as two buttons. List index RowIndex sits on the
 * left and RowIndex+8 on the right; single-button packets go to device indexes RowIndex+1 and
 * RowIndex+9. Row 2, for example, pairs items 2 and 10 on devices 3 and 11. Whole-row packets can
 * be filtered by call type, while single-button packets are found by matching an item or a list
 * index to one of the two columns.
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
    public class CloudHubActivityModeButtonPageRow : CloudHubPageRowBase
    {
        #region Variables

        private readonly ICloudHubPage _cloudHubPage;

        #endregion

        #region Constructor
        public CloudHubActivityModeButtonPageRow(int rowIndex, ICloudHubPage cloudHubPage) : base(rowIndex)
        {
            _cloudHubPage = cloudHubPage;
        }
        #endregion

        #region Methods

        public override IEnumerable<object> GenerateUsbPackets(ICloudHubService cloudHubService, CallType[] targetCallTypes)
        {
            var left = GetLeft(cloudHubService);
            var rightItem = GetRight(cloudHubService);

            // An empty targetCallTypes means no filter. Otherwise each side is sent only if its
            // call type is listed, so a row yields zero, one or two packets.
            if (targetCallTypes.Any() == false || targetCallTypes.Contains(left.CallType))
            {
                yield return GetPacket(cloudHubService, left, LeftItemDeviceIndex);
            }

            if (targetCallTypes.Any() == false || targetCallTypes.Contains(rightItem.CallType))
            {
                yield return GetPacket(cloudHubService, rightItem, RightItemDeviceIndex);
            }
        }

        public override object GenerateButtonUsbPacket(ICloudHubService cloudHubService, IDialPadItem item)
        {
            int deviceIndex;
            // Comparison is by reference and the left check runs first. If the same instance fills
            // both columns, the left device index is used.
            if (item == GetLeft(cloudHubService))
            {
                deviceIndex = RowIndex + 1;
            }
            else if (item == GetRight(cloudHubService))
            {
                deviceIndex = RowIndex + 9;
            }
            else
            {
                throw new Exception("Item no in row");
            }
            return GetPacket(cloudHubService, item, deviceIndex);
        }

        public override RowUsbPacket GenerateRowUsbPacket(ICloudHubService cloudHubService, IDialPadItem item)
        {
            throw new NotImplementedException();
        }

        public override object GenerateUsbPacketAtIndex(ICloudHubService cloudHubService, int itemIndex)
        {
            // Item indexes other than RowIndex and RowIndex+8 end in InvalidDataException.
            if (itemIndex == GetLeftItemListIndex(cloudHubService))
                return GenerateButtonUsbPacket(cloudHubService, GetLeft(cloudHubService));
            if (itemIndex == GetRightItemListIndex(cloudHubService))
                return GenerateButtonUsbPacket(cloudHubService, GetRight(cloudHubService));

            throw new InvalidDataException("Item mismatch");
        }
        #endregion

        #region Helpers

        /// <summary>
        /// ElementAt throws when the page has fewer items than the index; row 7's right item needs
        /// 16.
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

        protected override int GetRightItemListIndex(ICloudHubService cloudHubService)
        {
            return RowIndex + 8;
        }

        #endregion
    }
}
