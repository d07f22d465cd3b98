/*
 * Tests the packet ButtonBox.GetButton builds for one key. It marshals the packet to bytes the way
 * the USB service does and reads the fields back. Line reads one text line from a fixed offset up
 * to the first zero byte.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using C9ButtonBoard.Contracts.USB;
using Xunit;

namespace DrameNix.Tests.ButtonBoard
{
    public class ButtonBoxPacketTests
    {
        [Fact]
        public void AKeyLabelIsPackedIntoTheBytesSentToTheBoard()
        {
            var packet = ButtonBox.GetButton("SALES DESK NY", 5, null);

            // As the USB service does: the structure is copied into the 64 bytes after the report id.
            var size = Marshal.SizeOf(packet);
            var bytes = new byte[size];
            var pointer = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr(packet, pointer, false);
            Marshal.Copy(pointer, bytes, 0, size);
            Marshal.FreeHGlobal(pointer);

            Assert.True(size <= UsbConstants.CLO_PACKET_MAX_LEN);
            Assert.Equal(UsbConstants.CLO_PACKET_BUTTON_BOX, bytes[0]);
            Assert.Equal(5, bytes[1]);
            Assert.Equal("", Line(bytes, 0));
            Assert.Equal("SALES", Line(bytes, 1));
            Assert.Equal("DESK NY", Line(bytes, 2));
        }

        private static string Line(byte[] bytes, int line)
        {
            var start = 2 + line * UsbConstants.CLO_MAX_CHAR_PER_LINE;
            var end = Array.IndexOf(bytes, (byte)0, start);
            return Encoding.ASCII.GetString(bytes, start, end - start);
        }
    }
}
