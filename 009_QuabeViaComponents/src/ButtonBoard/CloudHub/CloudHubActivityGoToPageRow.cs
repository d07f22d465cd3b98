/*
 * Builds the device packets for one row of the go-to-page screen, where each button stands for an
 * entry of Storage.Pages rather than a dial pad item. Each row yields a left and a right button,
 * and their list indexes come from the row index, Storage.GoToPageCurrentIndex and page one's
 * MaxItemsToDisplay.
 */
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using System;
using System.Collections.Generic;
using System.Linq;
using MineTra.Contracts;
using DrameNix.Common.DialPadState.CloudHub.Packet;

namespace QuabeVia.Components.ButtonBoard.CloudHub
{
	public class CloudHubActivityGoToPageRow : CloudHubPageRowBase, ICloudHubPageRow
    {
	    public CloudHubActivityGoToPageRow(int rowIndex) : base(rowIndex)
	    {
	    } 

		public override IEnumerable<dynamic> GenerateUsbPackets(ICloudHubService cloudHubService, params CallType[] targetCallTypes)
		{
            // Left is yielded before right, and both go through GenerateUsbPacketAtIndex.
            yield return GenerateUsbPacketAtIndex(cloudHubService, GetLeftItemListIndex(cloudHubService));
            yield return GenerateUsbPacketAtIndex(cloudHubService, GetRightItemListIndex(cloudHubService));
        }

		/// <summary>
		/// Single-item packets are not made for this row type: this returns null, and the row
		/// packet below throws.
		/// </summary>
		public override dynamic GenerateButtonUsbPacket(ICloudHubService cloudHubService, IDialPadItem item)
		{
			return null;
		}

		public override RowUsbPacket GenerateRowUsbPacket(ICloudHubService cloudHubService, IDialPadItem item)
        {
			throw new InvalidOperationException("Row packet is not support but go to page row");
        }

		public override dynamic GenerateUsbPacketAtIndex(ICloudHubService cloudHubService, int itemIndex)
		{
            // An index at or past the end of Pages gives a blank black button.
            var cache = itemIndex < cloudHubService.Storage.Pages.Count ? cloudHubService.Storage.Pages.ElementAt(itemIndex) : null;
			// Any index that does not match the left list index maps to the right device button.
			var virtualItemIndex = itemIndex == GetLeftItemListIndex(cloudHubService) ? LeftItemDeviceIndex : RightItemDeviceIndex;

			var packet = ButtonSimpleUsbPacket.BlankButton();
			packet.ButtonNumber = (byte) virtualItemIndex;

			if (cache == null)
			{
				packet.BackgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.Black];
			}
			else
			{
				// A page with no name is labelled from its number, so number 3 gives "3 Page 3";
				// named pages use DisplayName.
				packet.Label = $"{(string.IsNullOrEmpty(cache.Name) ? $"{cache.Number} Page {cache.Number}" : cache.DisplayName)}".GetBytes(18, true);
				packet.BackgroundColor = CloudHubSettings.Colors[CloudHubSettings.Color.Black];
				packet.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.UIButtonControlText];
			}

			return packet;
		}

		/// <summary>
		/// Rows hold no dial pad items, so both sides return null.
		/// </summary>
		protected override IDialPadItem GetRight(ICloudHubService cloudHubService)
		{
			return null;
		}

		protected override IDialPadItem GetLeft(ICloudHubService cloudHubService)
		{
			return null;
		}

		/// <summary>
		/// Example, if MaxItemsToDisplay is 16: row 2 on screen 1 gives left index 18 and right
		/// index 26, since the right button adds 8.
		/// </summary>
		protected override int GetLeftItemListIndex(ICloudHubService cloudHubService)
		{
			return this.RowIndex + cloudHubService.Storage.GoToPageCurrentIndex * cloudHubService.Storage.PageOne.MaxItemsToDisplay;
		}

		protected override int GetRightItemListIndex(ICloudHubService cloudHubService)
		{
			return this.RowIndex + 8 + cloudHubService.Storage.GoToPageCurrentIndex * cloudHubService.Storage.PageOne.MaxItemsToDisplay;
		}
	}
}
