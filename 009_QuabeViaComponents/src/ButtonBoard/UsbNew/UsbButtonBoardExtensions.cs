/*
 * Maps a board bit index on a page to a button index by delegating to
 * TraderButton.FromBitArrayIndex.
 */
using QuabeVia.Components.ButtonBoard.Usb;

namespace QuabeVia.Components.ButtonBoard.UsbNew
{
    public static class UsbButtonBoardExtensions
    {
        public static int ToButtonIndex(this int boardIndex, int page)
        {
            return TraderButton.FromBitArrayIndex(boardIndex, page);
        }
    }
}
