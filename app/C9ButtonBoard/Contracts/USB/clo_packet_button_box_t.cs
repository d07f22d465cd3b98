// Stands in for the button box packet of the USB button board: the command byte first, as the
// device protocol puts it, then the fields in the order the button board code logs them; byte
// packed, text lines as fixed 8-bit strings, so that it fits the 64-byte report.
using System.Runtime.InteropServices;

namespace C9ButtonBoard.Contracts.USB
{
    /// <summary>
    /// Label, colours and blink rate of one key. Colours are RGB565 values from Colors.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct clo_packet_button_box_t
    {
        public byte command;
        public byte index;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = UsbConstants.CLO_MAX_CHAR_PER_LINE)]
        public string line1_text;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = UsbConstants.CLO_MAX_CHAR_PER_LINE)]
        public string line2_text;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = UsbConstants.CLO_MAX_CHAR_PER_LINE)]
        public string line3_text;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = UsbConstants.CLO_MAX_CHAR_PER_LINE)]
        public string line4_text;
        public byte blink_rate;
        public ushort bkg_rgb_off;
        public ushort bkg_rgb_on;
        public ushort border_rgb_off;
        public ushort border_rgb_on;
        public ushort text_rgb_off;
        public ushort text_rgb_on;
    }
}
