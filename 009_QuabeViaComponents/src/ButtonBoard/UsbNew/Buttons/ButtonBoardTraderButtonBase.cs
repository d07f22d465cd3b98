/*
 * Base class for trader buttons: every press, down or up, goes to the mode's trader handler
 * together with the pressed button.
 */
using C9ButtonBoard.Contracts;

namespace QuabeVia.Components.ButtonBoard.UsbNew.Buttons
{
    public abstract class ButtonBoardTraderButtonBase : ButtonBoardButtonBase
    {
        public override void OnButtonPressed(IButtonBoardService buttonBoardService, IButtonBoardMode mode, bool isKeyDown)
        {
            mode.OnTraderButtonPressed(this, buttonBoardService, isKeyDown);
        }
    }
}
