/*
 * Extension form of TraderButton.FromBitArrayIndex, turning a board bit index and page into a
 * button index.
 */
using C9ButtonBoard.Contracts.USB;

namespace C9ButtonBoard.Services.Usb
{
    public static class UsbButtonBoardExtensions
    {
        public static int ToButtonIndex(this int boardIndex, int page)
        {
            return TraderButton.FromBitArrayIndex(boardIndex, page);
        }
    }
}
