using DrameNix.Common.DialPadState.CloudHub.Packet;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace C9CloudHub.Contracts.Packets
{
    /// <summary>
    /// One full button: label, detail, the left info (icon, text, colour, opacity) and the right
    /// info (two icons, text), its colours and its blink. ToBytes gives ButtonBytesSize (86)
    /// bytes: header, page, button, label 18, detail 25, left icon 1, left info 4, left text
    /// colour, left opacity, right icons 2, right info 10, text, background, border and blink
    /// background colours, blink duty cycle, blink rate.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ButtonUsbPacket
    {
        /// <summary>
        /// The button component in the low bits of the header.
        /// </summary>
        public const byte ButtonHeader = (byte)CloudHubSettings.DeviceComponent.COMPONENT_BUTTON;
        public const byte BasicHeader = ButtonHeader;
        /// <summary>
        /// The top header bit that makes the device take the button.
        /// </summary>
        public const byte HeaderButtonEvent = UsbPacketBytes.CommitBit;
        public const byte HeaderIsCustomButton = HeaderButtonEvent;
        public const byte InfoHeader = HeaderButtonEvent;
        public const int InfoLeftLength = Constants.BUTTON_LEFT_MAX_ICONS;
        public const int InfoRightLength = Constants.BUTTON_RIGHT_MAX_ICONS;

        public byte Header;
        public byte PageNumber;
        public byte ButtonNumber;
        public byte[] Label;
        public byte[] Detail;
        public ButtonLeftStruct InfoLeft;
        public ButtonRightStruct InfoRight;
        public uint TextColor;
        public uint BackgroundColor;
        public uint BorderColor;
        public uint BlinkBackgroundColor;
        /// <summary>
        /// 100 keeps the button steady; any other value blinks it.
        /// </summary>
        public byte BlinkDutyCycle;
        public byte BlinkRateHz;

        /// <summary>
        /// Returns a copy that blinks between its background and the given colour, half the time
        /// each, once a second or twice a second when fast.
        /// </summary>
        public ButtonUsbPacket ApplyBlink(CloudHubSettings.Color blinkColor, bool fast = false)
        {
            var packet = this;
            packet.BlinkBackgroundColor = CloudHubSettings.Colors[blinkColor];
            packet.BlinkDutyCycle = 50;
            packet.BlinkRateHz = (byte)(fast ? 2 : 1);
            return packet;
        }

        /// <summary>
        /// Returns a copy marked as carrying an encrypted call or not. No part gives the packet a
        /// field for that mark, so the copy is the packet as it is.
        /// </summary>
        public ButtonUsbPacket ChangeEncryptedState(bool isEncrypted)
        {
            return this;
        }

        public IEnumerable<byte> ToBytes()
        {
            return new[] { Header, PageNumber, ButtonNumber }
                .Concat(UsbPacketBytes.Field(Label, Constants.BUTTON_LABEL_MAX_CHARS))
                .Concat(UsbPacketBytes.Field(Detail, Constants.BUTTON_DETAILS_MAX_CHARS))
                .Concat(UsbPacketBytes.Field(InfoLeft.Icon, Constants.BUTTON_LEFT_MAX_ICONS))
                .Concat(UsbPacketBytes.Field(InfoLeft.Info, Constants.BUTTON_LEFT_INFO_MAX_CHARS))
                .Concat(UsbPacketBytes.Color(InfoLeft.TextColor))
                .Concat(new[] { InfoLeft.Opacity })
                .Concat(UsbPacketBytes.Field(InfoRight.Icon, Constants.BUTTON_RIGHT_MAX_ICONS))
                .Concat(UsbPacketBytes.Field(InfoRight.Info, Constants.BUTTON_RIGHT_INFO_MAX_CHARS))
                .Concat(UsbPacketBytes.Color(TextColor))
                .Concat(UsbPacketBytes.Color(BackgroundColor))
                .Concat(UsbPacketBytes.Color(BorderColor))
                .Concat(UsbPacketBytes.Color(BlinkBackgroundColor))
                .Concat(new[] { BlinkDutyCycle, BlinkRateHz });
        }
    }
}
