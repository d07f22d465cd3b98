/*
 * Holds one call well row and writes it in the device's fixed-width layout. The constructor fills
 * a committed call well header for page 1 with zeroed text buffers, and callers then set texts,
 * icons and colours. ToBytes passes each text through UsbPacketBytes.Field, so short or null
 * arrays are zero-padded and long ones are cut to their width.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace C9CloudHub.Contracts.Packets
{
    /// <summary>
    /// A full call well row. ToBytes gives CallwellBytesSize (72) bytes: header, page, row, left
    /// icon, right icon, label 15, info1 20, info2 12, info3 12, background and text colours.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RowUsbPacket
    {
        public byte Header;
        public byte PageNumber;
        public byte Row;
        public byte LeftIcon;
        public byte RightIcon;
        public byte[] Label;
        public byte[] Info1;
        public byte[] Info2;
        public byte[] Info3;
        public uint BackgroundColor;
        public uint TextColor;

        /// <summary>
        /// A call well row on page 1 with empty texts.
        /// </summary>
        public RowUsbPacket(int row)
        {
            // The commit bit is ORed into the call well component code, as in the other row and
            // page packets.
            Header = (byte)CloudHubSettings.DeviceComponent.COMPONENT_CALLWELL | UsbPacketBytes.CommitBit;
            PageNumber = 1;
            // The cast keeps only the low eight bits, so row 257 is sent as row 1.
            Row = (byte)row;
            LeftIcon = 0;
            RightIcon = 0;
            Label = new byte[Constants.CALLWELL_LABEL_MAX_CHARS];
            Info1 = new byte[Constants.CALLWELL_INFO1_MAX_CHARS];
            Info2 = new byte[Constants.CALLWELL_INFO2_MAX_CHARS];
            Info3 = new byte[Constants.CALLWELL_INFO3_MAX_CHARS];
            BackgroundColor = 0;
            TextColor = 0;
        }

        public IEnumerable<byte> ToBytes()
        {
            // Five single bytes come first, then 59 text bytes (15+20+12+12) and 8 colour bytes,
            // which gives the 72 bytes in total.
            return new[] { Header, PageNumber, Row, LeftIcon, RightIcon }
                .Concat(UsbPacketBytes.Field(Label, Constants.CALLWELL_LABEL_MAX_CHARS))
                .Concat(UsbPacketBytes.Field(Info1, Constants.CALLWELL_INFO1_MAX_CHARS))
                .Concat(UsbPacketBytes.Field(Info2, Constants.CALLWELL_INFO2_MAX_CHARS))
                .Concat(UsbPacketBytes.Field(Info3, Constants.CALLWELL_INFO3_MAX_CHARS))
                .Concat(UsbPacketBytes.Color(BackgroundColor))
                .Concat(UsbPacketBytes.Color(TextColor));
        }
    }
}
