/*
 * Builds the button packets for one row of the go-to-page screen. Each row shows two pages, one in
 * the left column and one in the right. It finds them by list index in storage, using the row
 * index, the current go-to-page screen and the page size. Positions past the end of the page list
 * get a blank blue button.
 */
using System.Collections.Generic;
using System.Linq;
using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Contracts.Services;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using static C9CloudHub.Contracts.CloudHubSettings;

namespace C9CloudHub.Elements.Page
{
    public class CloudHubActivityGoToPageRow : CloudHubPageRowBase, ICloudHubPageRow
    {
        public CloudHubActivityGoToPageRow(int rowIndex)
            : base(rowIndex)
        {
        }

        /// <summary>
        /// Yields exactly two packets, the left column first and then the right.
        /// </summary>
        public override IEnumerable<object> GenerateUsbPackets(ICloudHubService cloudHubService,
            CallType[] targetCallTypes)
        {
            yield return GenerateUsbPacketAtIndex(cloudHubService, GetLeftItemListIndex(cloudHubService));
            yield return GenerateUsbPacketAtIndex(cloudHubService, GetRightItemListIndex(cloudHubService));
        }

        public override object GenerateButtonUsbPacket(ICloudHubService cloudHubService, IDialPadItem item) => null;

        public override RowUsbPacket GenerateRowUsbPacket(ICloudHubService cloudHubService, IDialPadItem item)
        {
            // Single row packets are not built for this row; callers must use GenerateUsbPackets
            // or GenerateUsbPacketAtIndex.
            throw new System.InvalidOperationException("Row packet is not support but go to page row");
        }

        public override object GenerateUsbPacketAtIndex(ICloudHubService cloudHubService, int itemIndex)
        {
            // An index at or past the page count gives no page, and that position becomes an
            // unlabeled blue button.
            var page = itemIndex < cloudHubService.Storage.Pages.Count
                ? cloudHubService.Storage.Pages.ElementAt(itemIndex)!
                : null;
            // Any index other than the left column's index is sent to the right button.
            var rowIndex = itemIndex == GetLeftItemListIndex(cloudHubService) ? LeftItemDeviceIndex : RightItemDeviceIndex;
            var buttonPacket = ButtonSimpleUsbPacket.BlankButton();
            buttonPacket.ButtonNumber = (byte)rowIndex;

            if (page == null)
            {
                buttonPacket.BackgroundColor = Colors[Color.BLUE];
            } else {
                // A page with no name is labeled from its number, e.g. number 3 gives "3 Page 3";
                // the text is cut to the button label limit.
                buttonPacket.Label = (string.IsNullOrEmpty(page.Name) 
                    ? $"{page.Number} Page {page.Number}" 
                    : page.DisplayName).GetBytes(C9CloudHub.Contracts.Constants.BUTTON_LABEL_MAX_CHARS, true);
                buttonPacket.BackgroundColor = Colors[Color.BLUE];
                buttonPacket.TextColor = Colors[Color.TEAL];
            }
            
            return buttonPacket;
        }

        protected override IDialPadItem GetRight(ICloudHubService cloudHubService) => null;
        protected override IDialPadItem GetLeft(ICloudHubService cloudHubService) => null;
        
        /// <summary>
        /// E.g. RowIndex 2, GoToPageCurrentIndex 1 and a page size of 14 give left index 16.
        /// </summary>
        protected override int GetLeftItemListIndex(ICloudHubService cloudHubService) => 
            RowIndex + (cloudHubService.Storage.GoToPageCurrentIndex * cloudHubService.Storage.PageOne.MaxItemsToDisplay);
        
        /// <summary>
        /// The right column is 8 past the left one, so the same example gives 24.
        /// </summary>
        protected override int GetRightItemListIndex(ICloudHubService cloudHubService)=> 
            RowIndex + 8 + 
            (cloudHubService.Storage.GoToPageCurrentIndex * cloudHubService.Storage.PageOne.MaxItemsToDisplay);
    }
}
