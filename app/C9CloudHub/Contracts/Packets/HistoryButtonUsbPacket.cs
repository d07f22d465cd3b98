/*
 * Holds one call-history button as separate fields and turns it into one flat byte sequence with
 * ToBytes. The four single-byte fields come first, then the five text fields through
 * UsbPacketBytes.Field at their fixed widths, then the four colours through UsbPacketBytes.Color.
 * The text fields are arrays, which the struct holds as references, so the packet bytes come only
 * from ToBytes and not from the struct's memory layout.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace C9CloudHub.Contracts.Packets
{
    /// <summary>
    /// One call history entry. ToBytes gives HistoryButtonBytesSize (103) bytes: header, page,
    /// button, icon, label 18, detail 25, time 20, type 10, duration 10, text, background, border
    /// and type colours.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct HistoryButtonUsbPacket
    {
        public byte Header;
        public byte PageNumber;
        public byte ButtonNumber;
        public byte Icon;
        public byte[] Label;
        public byte[] Detail;
        public byte[] Time;
        public byte[] Type;
        public byte[] Duration;
        public uint TextColor;
        public uint BackgroundColor;
        public uint BorderColor;
        public uint TypeColor;

        public IEnumerable<byte> ToBytes()
        {
            // The order of concatenation is the byte layout. With the sizes in the summary, Label
            // starts at offset 4, Detail at 22, Time at 47, Type at 67, Duration at 77, and the
            // colours at 87, 91, 95 and 99, ending at 103. Reordering any piece shifts every later
            // offset.
            return new[] { Header, PageNumber, ButtonNumber, Icon }
                .Concat(UsbPacketBytes.Field(Label, Constants.BUTTON_LABEL_MAX_CHARS))
                .Concat(UsbPacketBytes.Field(Detail, Constants.BUTTON_DETAILS_MAX_CHARS))
                .Concat(UsbPacketBytes.Field(Time, Constants.HISTORY_TIME_MAX_CHARS))
                .Concat(UsbPacketBytes.Field(Type, Constants.HISTORY_TYPE_MAX_CHARS))
                .Concat(UsbPacketBytes.Field(Duration, Constants.HISTORY_DURATION_MAX_CHARS))
                .Concat(UsbPacketBytes.Color(TextColor))
                .Concat(UsbPacketBytes.Color(BackgroundColor))
                .Concat(UsbPacketBytes.Color(BorderColor))
                .Concat(UsbPacketBytes.Color(TypeColor));
        }
    }
}
