// Stands in for the ticker packet of the USB button board: byte packed, the command byte first,
// the text as a fixed 8-bit string of one ticker set.
using System.Runtime.InteropServices;

namespace C9ButtonBoard.Contracts.USB
{
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct clo_packet_ticker_t
    {
        public byte command;
        public byte enable;
        public byte index;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = UsbConstants.CLO_MAX_NUMBER_OF_CHARS_PER_TICKER_SETS)]
        public string text;
    }
}
