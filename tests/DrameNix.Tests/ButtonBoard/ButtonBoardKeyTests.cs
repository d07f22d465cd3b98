using C9ButtonBoard.Contracts.USB;
using C9ButtonBoard.Services.Usb;
using Xunit;

namespace DrameNix.Tests.ButtonBoard
{
    public class ButtonBoardKeyTests
    {
        [Theory]
        // The bit a pressed key sets in the board's key map, the page shown, the button it presses
        // and the key its label is drawn on.
        [InlineData(0, 1, 13, 6)]
        [InlineData(1, 1, 7, 12)]
        [InlineData(4, 1, 12, 17)]
        [InlineData(1, 2, 31, 12)]
        [InlineData(23, 1, 14, 7)]
        public void APressedKeyIsTheButtonWhoseLabelItShows(int bit, int page, int button, int key)
        {
            Assert.Equal(button, bit.ToButtonIndex(page));
            Assert.Equal(key, TraderButton.ToButtonBoxIndex(button));
        }
    }
}
