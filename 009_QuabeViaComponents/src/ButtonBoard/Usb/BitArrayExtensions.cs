/*
 * Turns a 32-bit integer into a BitArray of its 32 bits.
 */
using System.Collections;

namespace QuabeVia.Components.ButtonBoard.Usb
{
    public static class BitArrayExtensions
    {
        public static BitArray ToBitArray(this int int32)
        {
            return new BitArray(new[] { int32 });
        }
        
        public static BitArray ToBitArray(this uint uint32)
        {
            // The cast keeps the same 32 bits in an unchecked context, so both overloads give
            // identical bit patterns.
            return ((int)uint32).ToBitArray();
        }        
    }
}
