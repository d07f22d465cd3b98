// Stands in for the key event packet of the USB button board: byte packed, the command byte first,
// then the 32-bit map of the keys held.
using System.Runtime.InteropServices;

namespace C9ButtonBoard.Contracts.USB
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct clo_packet_event_t
    {
        public byte command;
        public uint button_map;
    }
}
