/*
 * Fills a row slot with the current callwell instead of a dial pad item. Only whole-row packet
 * generation works here. It yields the callwell's own packet at device index RowIndex+1, or
 * nothing when there is no current callwell. The per-item and per-index packet methods all throw.
 */
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.CloudHub.Packet;
using System;
using System.Collections.Generic;

namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    public class CloudHubActivityModeCallWellPageRow : CloudHubPageRowBase
    {

        #region Constructor

        public CloudHubActivityModeCallWellPageRow(int rowIndex) : base(rowIndex)
        {
        }

        #endregion

        #region Methods
        public override IEnumerable<object> GenerateUsbPackets(ICloudHubService cloudHubService, CallType[] targetCallTypes)
        {
            var callwell = cloudHubService.Storage.GetCurrentCallWell();
            if (callwell != null)
            {
                // The favourite page places this row at index 7, so there the callwell goes to
                // device index 8.
                yield return callwell.ToCloudHubPacket(cloudHubService, RowIndex + 1);
            }
        }

        public override object GenerateButtonUsbPacket(ICloudHubService cloudHubService, IDialPadItem item)
        {
            throw new NotSupportedException();
        }

        public override RowUsbPacket GenerateRowUsbPacket(ICloudHubService cloudHubService, IDialPadItem item)
        {
            throw new NotSupportedException();
        }

        public override object GenerateUsbPacketAtIndex(ICloudHubService cloudHubService, int itemIndex)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region Helpers

        /// <summary>
        /// No dial pad item lives in this row, so both sides report null while both list-index
        /// lookups throw NotSupportedException.
        /// </summary>
        protected override IDialPadItem GetRight(ICloudHubService cloudHubService)
        {
            return null;
        }

        protected override IDialPadItem GetLeft(ICloudHubService cloudHubService)
        {
            return null;
        }

        protected override int GetRightItemListIndex(ICloudHubService cloudHubService)
        {
            throw new NotSupportedException();
        }

        protected override int GetLeftItemListIndex(ICloudHubService cloudHubService)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
