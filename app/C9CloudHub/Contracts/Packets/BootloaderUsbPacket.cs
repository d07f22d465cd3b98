using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace C9CloudHub.Contracts.Packets
{
    /// <summary>
    /// A bootloader command (header 13, the bootloader component). ToBytes gives 64 bytes:
    /// header, command, direction, status, data 60. A reply carries the same fields after a
    /// leading report byte.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct BootloaderUsbPacket
    {
        public byte Header;
        public BtldrData BootloaderData;

        public IEnumerable<byte> ToBytes()
        {
            return new[] { Header, BootloaderData.bcmd, BootloaderData.dir, BootloaderData.status }
                .Concat(UsbPacketBytes.Field(BootloaderData.data, Constants.MAX_SIZE_BOOTLOADER_PACKET_DATA));
        }
    }
}
