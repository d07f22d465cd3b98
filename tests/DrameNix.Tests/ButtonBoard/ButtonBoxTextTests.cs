/*
 * Tests ButtonBoxText, which splits a label into lines of a given width, here 8. Whole words fill
 * the first line, an over-long word is cut at the width with its rest carried on, and the second
 * line is cut at the width.
 */
using System.Linq;
using C9ButtonBoard.Contracts.USB;
using Xunit;

namespace DrameNix.Tests.ButtonBoard
{
    public class ButtonBoxTextTests
    {
        [Fact]
        public void WordsFillTheFirstLineThenTheSecond()
        {
            Assert.Equal(new[] { "SALES", "DESK NY" }, "SALES DESK NY".ButtonBoxText(8).ToArray());
        }

        [Fact]
        public void ALongFirstWordIsCutAndItsRestOpensTheSecondLine()
        {
            Assert.Equal(new[] { "ABCDEFGH", "IJ" }, "ABCDEFGHIJ".ButtonBoxText(8).ToArray());
        }

        [Fact]
        public void TheSecondLineIsCutAtTheWidth()
        {
            // CDEFGHIJKLMN has 12 characters. The second line keeps the first 8, and the rest is
            // dropped.
            Assert.Equal(new[] { "AB", "CDEFGHIJ" }, "AB CDEFGHIJKLMN".ButtonBoxText(8).ToArray());
        }
    }
}
