/*
 * Gives the handset toggle slot its own button type, inheriting all drawing and press handling
 * from ButtonBoardEmptyButton.
 */
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Modes;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.USB;

namespace C9ButtonBoard.Elements.Buttons.Function
{
    public class ButtonBoardHandsetToggleButton : ButtonBoardEmptyButton
    {
        public override ButtonType ButtonType => ButtonType.HandsetToggle;
    }
}
