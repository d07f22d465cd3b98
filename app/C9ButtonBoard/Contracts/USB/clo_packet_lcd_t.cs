// Stands in for the backlight packet of the USB button board: byte packed, the command byte first.
using System.Runtime.InteropServices;

namespace C9ButtonBoard.Contracts.USB
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct clo_packet_lcd_t
    {
        public byte command;
        public byte enable;
        public byte brightness;
        public byte page_index;
    }
}
