/*
 * Shows a TV audio view model as a Listen row in global search, copying its label, ref number and
 * offline state. When the action runs, it connects to the TV audio from the UI and then runs the
 * base action. Offline TV audio hides the button, and the action is enabled only while the state
 * is idle.
 */
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using DrameNix.Common.Controls.Dialog;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Contracts;
using C9StateMachine;
using QuabeVia.Components.Authentication.LoginServices;
using QuabeVia.Components.DialBoard.Button;
using C9Logging.Contracts;
using C9CallTypes.Composite.Contracts;
using C9CallTypes.TvAudio;
using QuabeVia.Components.GlobalSearch.SearchResults;

namespace QuabeVia.Components.GlobalSearch
{
    public class GlobalSearchTvAudioItem : GlobalSearchButtonItem<TvAudioViewModel>
    {
        public GlobalSearchTvAudioItem(TvAudioViewModel underlying, IPage page, ILoginDataManager loginDataManager, IClosable closable, ILogService logService) : base(underlying, loginDataManager, closable, logService)
        {
            var state = underlying.State;

            AppearOffLine = underlying.State.IsOffline;
            ShouldDisplayActionButton = !AppearOffLine;
            // Only an idle state enables listening; any other online state shows the button
            // disabled.
            CanExecuteAction = state.IsIdle;

            Header = underlying.ButtonLabel;
            C9Ref = underlying.C9RefNum;

            if (page != null)
                Footer = page.IsFavorite ? "Favorite" : $"Page {page.Number}";
        }

        public override bool Selectable => true;
        public override string ActionButtonText => "Listen";

        public override GlobalSearchItemType ItemType => GlobalSearchItemType.TvAudio;

        protected override void ExecuteAction()
        {
            Underlying.Invoke(CompositeInvokeMode.Connect, DrameNix.Common.DialPadState.InvokeSource.Ui);
            base.ExecuteAction();
        }
    }
}
