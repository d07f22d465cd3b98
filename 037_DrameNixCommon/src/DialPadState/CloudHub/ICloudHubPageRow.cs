/*
 * One row of a hub page, identified by RowIndex. It generates packets for the row, optionally
 * filtered by call types, for a single item or index, and as clear packets for a page number. It
 * also checks whether an item or index belongs to the row.
 */
using System.Collections.Generic;
using MineTra.Contracts;
using DrameNix.Common.DialPadState.CloudHub.Packet;

namespace DrameNix.Common.DialPadState.CloudHub
{
    public interface ICloudHubPageRow
    {
        int RowIndex { get; }
        IEnumerable<object> GenerateUsbPackets(ICloudHubService cloudHubService, params CallType[] targetCallTypes);
        object GenerateButtonUsbPacket(ICloudHubService cloudHubService, IDialPadItem item);
        RowUsbPacket GenerateRowUsbPacket(ICloudHubService cloudHubService, IDialPadItem item);
        bool IsItemInRow(ICloudHubService cloudHubService, IDialPadItem item);
        bool IsIndexInRow(ICloudHubService cloudHubService, int itemIndex);
        object GenerateUsbPacketAtIndex(ICloudHubService cloudHubService, int itemIndex);
        IEnumerable<RemoveButtonPacket> GenerateClearPackets(int pageNumber);
    }
}
