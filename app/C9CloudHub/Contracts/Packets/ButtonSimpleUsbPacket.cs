using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace C9CloudHub.Contracts.Packets
{
    /// <summary>
    /// A button with a label only. ToBytes gives ButtonSimpleBytesSize (39) bytes: header, page,
    /// button, label 18, text, background, border and blink background colours, blink duty cycle,
    /// blink rate.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ButtonSimpleUsbPacket
    {
        public byte Header;
        public byte PageNumber;
        public byte ButtonNumber;
        public byte[] Label;
        public uint TextColor;
        public uint BackgroundColor;
        public uint BorderColor;
        public uint BlinkBackgroundColor;
        public byte BlinkDutyCycle;
        public byte BlinkRateHz;

        /// <summary>
        /// A steady black button with an empty label on page 1; the caller sets the button number.
        /// </summary>
        public static ButtonSimpleUsbPacket BlankButton()
        {
            return new ButtonSimpleUsbPacket
            {
                Header = (byte)CloudHubSettings.DeviceComponent.COMPONENT_SIMPLE_BUTTON | UsbPacketBytes.CommitBit,
                PageNumber = 1,
                Label = new byte[Constants.BUTTON_LABEL_MAX_CHARS],
                BlinkDutyCycle = 100,
                BlinkRateHz = 1
            };
        }

        public IEnumerable<byte> ToBytes()
        {
            return new[] { Header, PageNumber, ButtonNumber }
                .Concat(UsbPacketBytes.Field(Label, Constants.BUTTON_LABEL_MAX_CHARS))
                .Concat(UsbPacketBytes.Color(TextColor))
                .Concat(UsbPacketBytes.Color(BackgroundColor))
                .Concat(UsbPacketBytes.Color(BorderColor))
                .Concat(UsbPacketBytes.Color(BlinkBackgroundColor))
                .Concat(new[] { BlinkDutyCycle, BlinkRateHz });
        }
    }
}
