using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace C9CloudHub.Contracts.Packets
{
    /// <summary>
    /// A call well row with one line of text. ToBytes gives CallwellSimpleBytesSize (61) bytes:
    /// header, page, row, label 50, background and text colours.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SimpleCallWellUsbPacket
    {
        public byte Header;
        public byte PageNumber;
        public byte Row;
        public byte[] Label;
        public uint BackgroundColor;
        public uint TextColor;

        /// <summary>
        /// A simple call well row on page 1 showing the given text.
        /// </summary>
        public SimpleCallWellUsbPacket(int row, string label)
        {
            Header = (byte)CloudHubSettings.DeviceComponent.COMPONENT_SIMPLE_CALLWELL | UsbPacketBytes.CommitBit;
            PageNumber = 1;
            Row = (byte)row;
            Label = label.GetBytes(Constants.CALLWELL_SIMPLE_LABEL_MAX_CHARS);
            BackgroundColor = 0;
            TextColor = 0;
        }

        public IEnumerable<byte> ToBytes()
        {
            return new[] { Header, PageNumber, Row }
                .Concat(UsbPacketBytes.Field(Label, Constants.CALLWELL_SIMPLE_LABEL_MAX_CHARS))
                .Concat(UsbPacketBytes.Color(BackgroundColor))
                .Concat(UsbPacketBytes.Color(TextColor));
        }
    }
}
