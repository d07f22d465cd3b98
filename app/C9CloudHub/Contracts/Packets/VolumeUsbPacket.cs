/*
 * Holds one volume row packet and serializes it by hand. ToBytes emits six single bytes, then the
 * Label bytes, then the Info bytes, then the volume byte, then the two colors as four bytes each.
 * Nothing runs until the sequence is enumerated.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace C9CloudHub.Contracts.Packets
{
    /// <summary>
    /// The arrays are stored as references, so sequential layout does not place their contents
    /// inline. ToBytes is what defines the wire order.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct VolumeUsbPacket
    {
        public byte Header;
        public byte PageNumber;
        public byte Row;
        public byte LeftIcon;
        public byte RightIcon;
        public byte Type;
        public byte[] Label;
        public byte[] Info;
        public byte VolumeLevel;
        public uint BackgroundColor;
        public uint TextColor;

        /// <summary>
        /// Total length is 15 plus the two array lengths; for example, a 36-byte label and a
        /// 25-byte info give 76. A null Label or Info throws only during enumeration. Because this
        /// is a struct iterator, it works on a copy taken at the call, so later field changes are
        /// not seen.
        /// </summary>
        public IEnumerable<byte> ToBytes() 
        {
            yield return Header;
            yield return PageNumber;
            yield return Row;
            yield return LeftIcon;
            yield return RightIcon;
            yield return Type;
            foreach (var by in Label)
            {
                yield return by;
            }
            foreach (var by in Info)
            {
                yield return by;
            }
            yield return VolumeLevel;
            // BitConverter uses the machine's byte order; on little-endian, 0x11223344 comes out
            // as 44 33 22 11.
            foreach (var by in System.BitConverter.GetBytes(BackgroundColor))
            {
                yield return by;
            }

            foreach (var by in System.BitConverter.GetBytes(TextColor))
            {
                yield return by;
            }
        }
    }
}
