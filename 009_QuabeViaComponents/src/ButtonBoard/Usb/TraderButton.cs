/*
 * Converts between button numbering schemes using arithmetic in blocks of 24, with no state.
 */
using DrameNix.Common.Components.ButtonBoardConfiguration;
using DrameNix.Contracts;

namespace QuabeVia.Components.ButtonBoard.Usb
{
    internal class TraderButton
    {
        /// <summary>
        /// Reduces viewIndex modulo 24, then reorders: remainders 7–12 become 12–17, 13–18 become
        /// 6–11, 0 becomes 23, and the rest shift down by one. Example: 31 has remainder 7 and maps
        /// to 12.
        /// </summary>
        public static int ToButtonBoxIndex(int viewIndex)
        {
            var remainder = viewIndex % 24;

            if (remainder >= 7 && remainder <= 12)
            {
                return remainder + 5;
            }

            if (remainder >= 13 && remainder <= 18)
            {
                return remainder - 7;
            }

            if (remainder == 0)
            {
                return 23;
            }

            return remainder - 1;
        }

        /// <summary>
        /// Remainders 0 and 2 are raised by 2, so remainders 0–3 become 2, 1, 4, 3. The result is
        /// then shifted by 24 for each page after the first. Example: bit 5 on page 1 gives 1*6 - 1
        /// + 0 + 1 = 6; bit 0 on page 2 gives 2*6 - 0 + 24 + 1 = 37.
        /// </summary>
        public static int FromBitArrayIndex(int bitArrayIndex, int pageNumber)
        {
            var remainder = bitArrayIndex % 4;

            switch (remainder)
            {
                case 0:
                case 2:
                    remainder += 2;
                    break;
                default:
                    break;
            }
            
            var j = 24 * (pageNumber - 1);

            return (remainder * 6) - (bitArrayIndex / 4) + j + 1;
        }
    }
}
