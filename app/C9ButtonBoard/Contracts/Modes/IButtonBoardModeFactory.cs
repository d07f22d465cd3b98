/*
 * Hands out mode objects by enum value, holds the current mode, switches it using the board
 * service passed in, and resets through that same service.
 */
using C9ButtonBoard.Contracts.Services;

namespace C9ButtonBoard.Contracts.Modes
{
    public interface IButtonBoardModeFactory
    {
        IButtonBoardMode GetMode(ButtonBoardMode mode);

        void SetCurrentMode(IButtonBoardMode newMode, IButtonBoardService buttonBoardService);

        IButtonBoardMode CurrentMode { get; }

        void Reset(IButtonBoardService buttonBoardService);
    }
}
