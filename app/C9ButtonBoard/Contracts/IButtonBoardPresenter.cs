/*
 * Presenter entry points: initialize, reload settings, log off, and refresh, which can be flagged
 * as a cancel.
 */
using C9ButtonBoard.Contracts.USB;

namespace C9ButtonBoard.Contracts
{
    public interface IButtonBoardPresenter
    {
        void RefreshButtonBoardSetting();
        void Initialize();
        void OnLogOff();
        void Refresh(bool isCancel = false);
    }
}
