/*
 * Shared base for trader keys: any press hands this key itself to the mode's trader handler,
 * leaving ButtonType and Refresh to subclasses.
 */
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Elements.Buttons;
using C9ButtonBoard.Contracts.Modes;
using C9ButtonBoard.Contracts.Services;

namespace C9ButtonBoard.Elements.Buttons
{
    public abstract class ButtonBoardTraderButtonBase : ButtonBoardButtonBase
    {
        public override void OnButtonPressed(IButtonBoardService buttonBoardService, IButtonBoardMode mode, bool isKeyDown)
        {
            mode.OnTraderButtonPressed(this, buttonBoardService, isKeyDown);
        }
    }
}
