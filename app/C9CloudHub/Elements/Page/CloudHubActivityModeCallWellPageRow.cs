/*
 * Stands for the row that shows the current call well instead of dial pad items. It yields that
 * call well's own packet at device index RowIndex + 1, or nothing when there is no current call
 * well. Every per-item request throws NotSupportedException, while GetLeft and GetRight return
 * null.
 */
using System;
using System.Collections.Generic;
using C9CloudHub.Contracts.Services;
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Contracts.Elements;
using C9CloudHub.Contracts.Elements.CallWells;
using DrameNix.Common.DialPadState;
using MineTra.Contracts;

namespace C9CloudHub.Elements.Page
{
    public class CloudHubActivityModeCallWellPageRow : CloudHubPageRowBase
    {
        public CloudHubActivityModeCallWellPageRow(Int32 rowIndex) : base(rowIndex)
        {
        }

        public override IEnumerable<Object> GenerateUsbPackets(ICloudHubService cloudHubService, CallType[] targetCallTypes)
        {
            // With no current call well, the enumeration ends empty and no packet is sent for this
            // row.
            var callWell = cloudHubService.Storage.GetCurrentCallWell();
            if (callWell != null)
            {
                // On the favorites page this row is index 7, so the packet goes to device index 8.
                yield return callWell.ToCloudHubPacket(cloudHubService, RowIndex + 1);
            }
        }

        public override Object GenerateButtonUsbPacket(ICloudHubService cloudHubService, IDialPadItem item)
        {
            // There are no items on this row to build button packets for.
            throw new NotSupportedException();
        }

        public override RowUsbPacket GenerateRowUsbPacket(ICloudHubService cloudHubService, IDialPadItem item)
        {
            throw new NotSupportedException();
        }

        public override Object GenerateUsbPacketAtIndex(ICloudHubService cloudHubService, Int32 itemIndex)
        {
            throw new NotSupportedException();
        }

        protected override IDialPadItem GetRight(ICloudHubService cloudHubService)
        {
            // These return null instead of throwing, unlike the list-index getters below.
            return null;
        }

        protected override IDialPadItem GetLeft(ICloudHubService cloudHubService)
        {
            return null;
        }

        protected override Int32 GetRightItemListIndex(ICloudHubService cloudHubService)
        {
            throw new NotSupportedException();
        }

        protected override Int32 GetLeftItemListIndex(ICloudHubService cloudHubService)
        {
            throw new NotSupportedException();
        }
    }
}
