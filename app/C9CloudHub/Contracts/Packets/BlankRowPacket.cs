using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace C9CloudHub.Contracts.Packets
{
    /// <summary>
    /// Clears one row of a page. A row holds the left button Row + 1 and the right button
    /// Row + 9, so ToBytes gives two remove packets, one for each.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct BlankRowPacket
    {
        public byte PageNumber;
        public byte Row;

        public IEnumerable<IEnumerable<byte>> ToBytes()
        {
            yield return RemoveButtonPacket.RemoveRowButton(PageNumber, Row + 1).ToBytes();
            yield return RemoveButtonPacket.RemoveRowButton(PageNumber, Row + 9).ToBytes();
        }
    }
}
