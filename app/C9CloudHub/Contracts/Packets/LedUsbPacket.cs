using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace C9CloudHub.Contracts.Packets
{
    /// <summary>
    /// All eight bezel LEDs of the IO unit. ToBytes gives LedBytesSize (81) bytes: the header and
    /// ten bytes for each LED in the order below.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LedUsbPacket
    {
        public byte Header;
        public LedDataUsbPacket LeftHandset;
        public LedDataUsbPacket Mic;
        public LedDataUsbPacket RightHandset;
        public LedDataUsbPacket Hold;
        public LedDataUsbPacket Release;
        public LedDataUsbPacket GroupOne;
        public LedDataUsbPacket GroupTwo;
        public LedDataUsbPacket GroupThree;

        public IEnumerable<byte> ToBytes()
        {
            return new[] { Header }
                .Concat(LeftHandset.ToBytes())
                .Concat(Mic.ToBytes())
                .Concat(RightHandset.ToBytes())
                .Concat(Hold.ToBytes())
                .Concat(Release.ToBytes())
                .Concat(GroupOne.ToBytes())
                .Concat(GroupTwo.ToBytes())
                .Concat(GroupThree.ToBytes());
        }
    }
}
