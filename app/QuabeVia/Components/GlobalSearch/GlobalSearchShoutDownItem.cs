/*
 * Wraps a shout-down view model as a global search result. The constructor fixes offline state,
 * button visibility, call availability, label, reference number and page footer from the view
 * model's state at that moment. It then calls UpdateFooterForSubscriberInformation with the
 * reference number. Call invokes the shout-down in Down mode rather than the Connect mode used by
 * the ring-down and hoot results, then runs the base action.
 */
using System.Threading;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using DrameNix.Common.Controls.Dialog;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Contracts;
using C9StateMachine;
using QuabeVia.Components.Authentication.LoginServices;
using QuabeVia.Components.DialBoard.Button;
using QuabeVia.Components.RequestInvitation;
using QuabeVia.Components.GlobalSearch.SearchResults;
using C9Logging.Contracts;
using C9CallTypes.Composite.Contracts;
using C9CallTypes.ShoutDown;

namespace QuabeVia.Components.GlobalSearch
{
    /// <summary>
    /// Search result for a shout-down button.
    /// </summary>
    public class GlobalSearchShoutDownItem : GlobalSearchButtonItem<ShoutDownViewModel>
    {
        public GlobalSearchShoutDownItem(ShoutDownViewModel underlying, IPage page, IInvitationService invitationService, CancellationTokenSource cancellationTokenSource, ILoginDataManager loginDataManager, IClosable closable, ILogService logService) : base(underlying, loginDataManager, closable, logService)
        {
            C9Ref = underlying.C9RefNum;
            var state = underlying.State;

            AppearOffLine = underlying.State.IsOffline;
            // Offline only hides the button, and a visible button can still be disabled. For
            // example, an idle, online shout-down shows Call but cannot run it.
            ShouldDisplayActionButton = !AppearOffLine;
            // Calling is allowed while the shout-down is active or busy; an idle shout-down cannot
            // be called from search.
            CanExecuteAction = state.IsActive || state.IsUBusy;

            Header = underlying.ButtonLabel;

            if (page != null)
                Footer = page.IsFavorite ? "Favorite" : $"Page {page.Number}";

            // Called after the page footer is assigned, with the invitation service and
            // cancellation source passed in by the caller.
            UpdateFooterForSubscriberInformation(underlying.C9RefNum, invitationService, cancellationTokenSource);
        }

        public override bool Selectable => true;

        public override GlobalSearchItemType ItemType => GlobalSearchItemType.ShoutDown;

        protected override void ExecuteAction()
        {
            // The shout-down is dialled before the base action runs.
            Underlying.Invoke(CompositeInvokeMode.Down, InvokeSource.Ui);
            base.ExecuteAction();
        }

        /// <summary>
        /// The label reads Call even though the invoke mode is Down.
        /// </summary>
        public override string ActionButtonText => "Call";
    }
}
