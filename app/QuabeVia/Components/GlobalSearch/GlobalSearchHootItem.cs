/*
 * Presents a non-multicast hoot as a global search row, taking its label, ref number and
 * availability from the hoot view model and connecting to the hoot from the UI when the action
 * runs. Subscriber information for the hoot's ref number is requested unconditionally, unlike the
 * intercom row, which asks only for personal intercoms.
 */
using System.Threading;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using DrameNix.Common.Controls.Dialog;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Contracts;
using QuabeVia.Components.Authentication.LoginServices;
using QuabeVia.Components.DialBoard.Button;
using QuabeVia.Components.RequestInvitation;
using QuabeVia.Components.GlobalSearch.SearchResults;
using C9Logging.Contracts;
using C9CallTypes.Composite.Contracts;
using C9CallTypes.Hoot;

namespace QuabeVia.Components.GlobalSearch
{
    public class GlobalSearchHootItem : GlobalSearchButtonItem<NonMultiCastHootViewModel>
    {
        public GlobalSearchHootItem(NonMultiCastHootViewModel underlying, IPage page, IInvitationService invitationService, CancellationTokenSource cancellationTokenSource, ILoginDataManager loginDataManager, IClosable closable, ILogService logService) : base(underlying, loginDataManager, closable, logService)
        {
            C9Ref = underlying.C9RefNum;
            var state = underlying.State;

            AppearOffLine = underlying.State.IsOffline;
            // Only talkers get an action: a button that is not a talker never shows the action. A
            // talker can act only while the state is UBusy or active, so an online talker in
            // neither state shows the button disabled.
            ShouldDisplayActionButton = !AppearOffLine && underlying.Button.IsTalker;
            CanExecuteAction = (state.IsUBusy || state.IsActive) && underlying.Button.IsTalker;

            Header = underlying.ButtonLabel;

            if (page != null)
                Footer = page.IsFavorite ? "Favorite" : $"Page {page.Number}";

            UpdateFooterForSubscriberInformation(underlying.C9RefNum, invitationService, cancellationTokenSource);
        }

        public override bool Selectable => true;
        public override string ActionButtonText => "Call";

        public override GlobalSearchItemType ItemType => GlobalSearchItemType.Hoot;

        protected override void ExecuteAction()
        {
            Underlying.Invoke(CompositeInvokeMode.Connect, InvokeSource.Ui);
            base.ExecuteAction();
        }
    }
}
