using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace C9CloudHub.Contracts.Packets
{
    /// <summary>
    /// The page frame of one screen: title, info, the three navigator labels and their badges.
    /// ToBytes gives PageBytesSize (111) bytes: header, page, title 20, info icon, info text 4,
    /// text, background and context text colours, navigator labels 3 x 12, then for each
    /// navigator its badge text 4, badge background and badge text colours.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PageUsbPacket
    {
        public byte Header;
        public byte PageNumber;
        public byte[] Title;
        public byte InfoIcon;
        public byte[] InfoText;
        public uint TextColor;
        public uint BackgroundColor;
        public uint ContextTextColor;
        public byte[] Left;
        public byte[] Middle;
        public byte[] Right;
        public byte[] LeftBadgeText;
        public uint LeftBadgeBackgroundColor;
        public uint LeftBadgeTextColor;
        public byte[] MiddleBadgeText;
        public uint MiddleBadgeBackgroundColor;
        public uint MiddleBadgeTextColor;
        public byte[] RightBadgeText;
        public uint RightBadgeBackgroundColor;
        public uint RightBadgeTextColor;

        /// <summary>
        /// Page number 0 shows the logo instead of a page.
        /// </summary>
        public static PageUsbPacket LogoPage()
        {
            return new PageUsbPacket
            {
                Header = (byte)(CloudHubSettings.DeviceComponent.COMPONENT_PAGE) | UsbPacketBytes.CommitBit,
                PageNumber = 0
            };
        }

        public IEnumerable<byte> ToBytes()
        {
            return new[] { Header, PageNumber }
                .Concat(UsbPacketBytes.Field(Title, Constants.PAGE_TITLE_MAX_CHARS))
                .Concat(new[] { InfoIcon })
                .Concat(UsbPacketBytes.Field(InfoText, Constants.PAGE_INFO_MAX_CHARS))
                .Concat(UsbPacketBytes.Color(TextColor))
                .Concat(UsbPacketBytes.Color(BackgroundColor))
                .Concat(UsbPacketBytes.Color(ContextTextColor))
                .Concat(UsbPacketBytes.Field(Left, Constants.CONTEXT_LABEL_MAX_CHARS))
                .Concat(UsbPacketBytes.Field(Middle, Constants.CONTEXT_LABEL_MAX_CHARS))
                .Concat(UsbPacketBytes.Field(Right, Constants.CONTEXT_LABEL_MAX_CHARS))
                .Concat(UsbPacketBytes.Field(LeftBadgeText, Constants.BADGE_MAX_CHARS))
                .Concat(UsbPacketBytes.Color(LeftBadgeBackgroundColor))
                .Concat(UsbPacketBytes.Color(LeftBadgeTextColor))
                .Concat(UsbPacketBytes.Field(MiddleBadgeText, Constants.BADGE_MAX_CHARS))
                .Concat(UsbPacketBytes.Color(MiddleBadgeBackgroundColor))
                .Concat(UsbPacketBytes.Color(MiddleBadgeTextColor))
                .Concat(UsbPacketBytes.Field(RightBadgeText, Constants.BADGE_MAX_CHARS))
                .Concat(UsbPacketBytes.Color(RightBadgeBackgroundColor))
                .Concat(UsbPacketBytes.Color(RightBadgeTextColor));
        }
    }
}
