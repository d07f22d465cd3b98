/*
 * Contract for one board button: Initialize attaches a mapping and returns the button, Refresh
 * takes the board service and the current mode enum, and OnButtonPressed receives both press and
 * release with the active mode object.
 */
using C9ButtonBoard.Contracts.Modes;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.Services.Mapping;

namespace C9ButtonBoard.Contracts.Elements.Buttons
{
    public interface IButtonBoardButton
    {
        ButtonType ButtonType { get; }
        IMapping Mapping { get; }
        void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode);
        void OnButtonPressed(IButtonBoardService buttonBoardService, IButtonBoardMode mode, bool isKeyDown);
        IButtonBoardButton Initialize(IMapping mapping);
    }
}
