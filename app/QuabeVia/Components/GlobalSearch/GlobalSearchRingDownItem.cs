/*
 * Wraps a ring-down view model as a global search result. The constructor reads the view model's
 * state once and fixes the offline flag, button visibility, call availability, label, reference
 * number and page footer from it. It then calls UpdateFooterForSubscriberInformation with the
 * reference number, invitation service and cancellation source. Pressing Call dials the ring-down
 * in Connect mode from the UI and then runs the base action.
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
using C9CallTypes.RingDown.Contracts;
using C9CallTypes.RingDown;

namespace QuabeVia.Components.GlobalSearch
{
    /// <summary>
    /// Search result for a ring-down button.
    /// </summary>
    public class GlobalSearchRingDownItem : GlobalSearchButtonItem<RingDownViewModel>
    {
        public GlobalSearchRingDownItem(RingDownViewModel underlying, IPage page, IInvitationService invitationService, CancellationTokenSource cancellationTokenSource, ILoginDataManager loginDataManager, IClosable closable, ILogService logService) : base(underlying, loginDataManager, closable, logService)
        {
            var state = underlying.State;

            AppearOffLine = underlying.State.IsOffline;
            // An online ring-down always shows Call, even when the rule below disables it. For
            // example, a ringing, non-idle ring-down under a privacy lock shows the button but
            // cannot run it.
            ShouldDisplayActionButton = !AppearOffLine;
            // Operator precedence gives (ringing or busy, and no privacy lock) or idle, so idle
            // alone always enables the call, even under a privacy lock.
            CanExecuteAction = (state.IsPRing || state.IsUBusy) && !underlying.ShowPrivacyLock || state.IsIdle;

            Header = underlying.ButtonLabel;
            C9Ref = underlying.C9RefNum;

            if (page != null)
                Footer = page.IsFavorite ? "Favorite" : $"Page {page.Number}";

            // Called last, after Header, C9Ref and Footer are already assigned.
            UpdateFooterForSubscriberInformation(underlying.C9RefNum, invitationService, cancellationTokenSource);
        }

        public override bool Selectable => true;
        public override string ActionButtonText => "Call";

        public override GlobalSearchItemType ItemType => GlobalSearchItemType.RingDown;

        protected override void ExecuteAction()
        {
            // The ring-down is dialled before the base action runs.
            Underlying.Invoke(RingDownInvokeMode.Connect, InvokeSource.Ui);
            base.ExecuteAction();
        }
    }
}
