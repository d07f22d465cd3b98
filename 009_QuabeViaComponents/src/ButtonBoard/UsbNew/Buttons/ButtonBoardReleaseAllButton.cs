/*
 * Release-all key that inherits all drawing and press handling from the empty button.
 */
using C9ButtonBoard.Contracts;

namespace QuabeVia.Components.ButtonBoard.UsbNew.Buttons
{
    public class ButtonBoardReleaseAllButton : ButtonBoardEmptyButton
    {
        public override ButtonType ButtonType => ButtonType.ReleaseAll;
    }
}
