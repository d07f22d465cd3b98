/*
 * Declares a presenter that owns a board view and view model, with initialize, refresh and logoff
 * calls.
 */
namespace QuabeVia.Components.Settings.ButtonBoard
{
    public interface IButtonBoardPresenter
    {
        IButtonBoardView View { get; }
        IButtonBoardViewModel ViewModel { get; }

        void RefreshButtonBoardSetting();

        void Initialize();

        void OnLogOff();

        void Refresh(bool isCancel = false);
    }
}
