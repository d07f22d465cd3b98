/*
 * Turns a 32-bit value into a 32-entry BitArray with bit 0 at index 0; the uint form reuses the
 * int form through a cast.
 */
namespace C9ButtonBoard.Services.Usb
{
    using System.Collections;

    public static class BitArrayExtensions
    {
        public static BitArray ToBitArray(this int int32)
        {
            return new BitArray(new[] { int32 });
        }

        public static BitArray ToBitArray(this uint uint32)
        {
            return ((int)uint32).ToBitArray();
        }
    }
}
