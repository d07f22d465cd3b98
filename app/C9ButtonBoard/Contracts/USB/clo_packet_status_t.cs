// Stands in for the status packet of the USB button board: byte packed, the command byte first,
// the serial number and firmware revision as zero-terminated 8-bit strings within the 64-byte
// report.
using System.Runtime.InteropServices;

namespace C9ButtonBoard.Contracts.USB
{
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct clo_packet_status_t
    {
        public byte command;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string serialno;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string firmware_rev;
    }
}
