using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace C9CloudHub.Contracts.Packets
{
    /// <summary>
    /// The banner line. ToBytes gives BannerBytesSize (120) bytes: header, icon, info text 100,
    /// text, background, border and icon blink colours, icon blink duty cycle, icon blink rate.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct BannerUsbPacket
    {
        public byte Header;
        public byte Icon;
        public string Info;
        public uint TextColor;
        public uint BackgroundColor;
        public uint BorderColor;
        public uint BlinkIconBackgroundColor;
        public byte BlinkIconDutyCycle;
        public byte BlinkIconRateHz;

        public IEnumerable<byte> ToBytes()
        {
            return new[] { Header, Icon }
                .Concat(Info.GetBytes(Constants.BANNER_INFO_MAX_CHARS))
                .Concat(UsbPacketBytes.Color(TextColor))
                .Concat(UsbPacketBytes.Color(BackgroundColor))
                .Concat(UsbPacketBytes.Color(BorderColor))
                .Concat(UsbPacketBytes.Color(BlinkIconBackgroundColor))
                .Concat(new[] { BlinkIconDutyCycle, BlinkIconRateHz });
        }
    }
}
