/*
 * Builds USB packets for one row of a button page, where the row holds the item at list index
 * RowIndex on the left and RowIndex + 8 on the right. For row 3, the left item is list index 3
 * sent to device index 4, and the right item is list index 11 sent to device index 12. A refresh
 * can limit output to given call types. Per-item requests map a list index or an item back to its
 * device index.
 */
using DrameNix.Common.DialPadState;
using System;
using System.Collections.Generic;
using System.Linq;
using C9CloudHub.Contracts.Services;
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Contracts.Elements.Pages;
using MineTra.Contracts;
using System.IO;

namespace C9CloudHub.Elements.Page
{
    public class CloudHubActivityModeButtonPageRow : CloudHubPageRowBase
    {
        // State
        private readonly ICloudHubPage _cloudHubPage;

        public CloudHubActivityModeButtonPageRow(Int32 rowIndex, ICloudHubPage cloudHubPage) : base(rowIndex)
        {
            _cloudHubPage = cloudHubPage;
        }

        public override IEnumerable<Object> GenerateUsbPackets(ICloudHubService cloudHubService, CallType[] targetCallTypes)
        {
            IDialPadItem left = GetLeft(cloudHubService);
            IDialPadItem rightItem = GetRight(cloudHubService);
            // An empty filter sends both items. Otherwise each side is sent only if its call type
            // is listed, so zero, one or two packets can come out.
            if (!targetCallTypes.Any() || targetCallTypes.Contains(left.CallType))
            {
                yield return GetPacket(cloudHubService, left, LeftItemDeviceIndex);
            }
            if (!targetCallTypes.Any() || targetCallTypes.Contains(rightItem.CallType))
            {
                yield return GetPacket(cloudHubService, rightItem, RightItemDeviceIndex);
            }
        }

        public override Object GenerateButtonUsbPacket(ICloudHubService cloudHubService, IDialPadItem item)
        {            
            Int32 index;
            // Interface operands compare by reference. If the same instance sits in both columns,
            // the left match wins.
            if (item == GetLeft(cloudHubService))
            {
                index = RowIndex + 1;
            }
            else if (item == GetRight(cloudHubService))
            {
                index = RowIndex + 9;
            }
            else
            {
                // An item from any other row throws.
                throw new Exception("Item no in row");
            }
            return GetPacket(cloudHubService, item, index);
        }
        
        /// <summary>
        /// This row does not build whole-row packets.
        /// </summary>
        public override RowUsbPacket GenerateRowUsbPacket(ICloudHubService cloudHubService, IDialPadItem item)
        {
            throw new NotSupportedException();
        }

        public override Object GenerateUsbPacketAtIndex(ICloudHubService cloudHubService, Int32 itemIndex)
        {
            // Only RowIndex and RowIndex + 8 are accepted; any other index throws
            // InvalidDataException.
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
            return RowIndex + 8;
        }
    }
}
