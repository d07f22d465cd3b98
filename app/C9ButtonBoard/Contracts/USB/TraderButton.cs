/*
 * Converts between trader view indexes and board button positions, both based on 24 buttons per
 * page.
 */
namespace C9ButtonBoard.Contracts.USB
{
    public class TraderButton
    {
        public static int ToButtonBoxIndex(int viewIndex)
        {
            // Only the position within a page counts. For non-negative input the result is 0-23:
            // 1-6 give 0-5, 7-12 give 12-17, 13-18 give 6-11, 19-23 give 18-22, and 0 gives 23, so
            // the middle two groups of six swap.
            int reduced = viewIndex % 24;

            if(reduced > 6 && reduced <= 12)
            {
                return reduced + 5;
            }
            else if (reduced > 12 && reduced <= 18)
            {
                return reduced - 7;
            }
            else
            {
                return (reduced == 0) ? 23 : reduced - 1;
            }
        }

        public static int FromBitArrayIndex(int bitArrayIndex, int pageNumber)
        {
            // Remaps the low two bits: 0 becomes 2, 2 becomes 4, and 1 and 3 stay. Bit 0 on page 1
            // gives 2*6 - 0 + 0 + 1 = 13, bit 4 gives 2*6 - 1 + 1 = 12, and each later page adds
            // 24.
            int newIndex = bitArrayIndex % 4;
            if(newIndex == 0 || newIndex == 2)
            {
                newIndex += 2;
            }
            int offset = 24 * (pageNumber - 1);

            return (newIndex * 6) - (bitArrayIndex / 4) + offset + 1;
        }
    }
}
