// Stands in for the LED packet of the USB button board: byte packed, the command byte first.
using System.Runtime.InteropServices;

namespace C9ButtonBoard.Contracts.USB
{
    /// <summary>
    /// Switches one LED; index is one of the LEDS_t slots.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct clo_packet_leds_t
    {
        public byte command;
        public byte index;
        public byte enable;
        public byte blink_duty;
        public byte blink_period;
        public byte green_on_intensity;
    }
}
