using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace C9CloudHub.Contracts.Packets
{
    /// <summary>
    /// One bezel LED. The colours carry their intensity in the top byte, so Intensity is not sent;
    /// ToBytes gives 10 bytes: colour, blink colour, blink rate, duty cycle.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LedDataUsbPacket
    {
        public uint Color;
        public uint BlinkColor;
        public byte BlinkRate;
        public byte DutyCycle;
        public uint Intensity;

        public IEnumerable<byte> ToBytes()
        {
            return UsbPacketBytes.Color(Color)
                .Concat(UsbPacketBytes.Color(BlinkColor))
                .Concat(new[] { BlinkRate, DutyCycle });
        }
    }
}
