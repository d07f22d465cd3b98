/*
 * Declares one page row identified by a row index. It generates packets for the whole row, for a
 * single item or for an item index, tests membership by item or index, and produces clear packets
 * for a page number.
 */
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Contracts.Services;
using DrameNix.Common.DialPadState;
using System.Collections.Generic;

namespace C9CloudHub.Contracts.Elements.Pages
{
    public interface ICloudHubPageRow
    {
        int RowIndex { get; }
        /// <summary>
        /// The call types are a params array, so omitting them passes an empty array.
        /// </summary>
        IEnumerable<object> GenerateUsbPackets(ICloudHubService cloudHubService, params MineTra.Contracts.CallType[] targetCallTypes);
        object GenerateButtonUsbPacket(ICloudHubService cloudHubService, IDialPadItem item);
        /// <summary>
        /// The row packet is typed as RowUsbPacket, while the button packet is returned as object.
        /// </summary>
        RowUsbPacket GenerateRowUsbPacket(ICloudHubService cloudHubService, IDialPadItem item);
        bool IsItemInRow(ICloudHubService cloudHubService, IDialPadItem item);
        bool IsIndexInRow(ICloudHubService cloudHubService, int itemIndex);
        object GenerateUsbPacketAtIndex(ICloudHubService cloudHubService, int itemIndex);
        IEnumerable<RemoveButtonPacket> GenerateClearPackets(int pageNumber);
    }
}
