/*
 * Presents an intercom view model as a global search result with a "Call" action button. The
 * constructor reads the intercom's state to decide whether it looks offline, whether the button
 * appears and whether it can run, and takes its label, reference number and page footer. For user
 * intercoms the footer is then passed to the base class's subscriber lookup under the search's
 * cancellation token. Running the action sends an invite from the UI before the base action
 * handling.
 */
using System.Threading;
using C9CallTypes.Intercom.Contracts;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common.Controls.Dialog;
using DrameNix.Common.DialPadState;
using DrameNix.Contracts.Pagination;
using C9StateMachine;
using QuabeVia.Components.Authentication.LoginServices;
using QuabeVia.Components.GlobalSearch;
using QuabeVia.Components.GlobalSearch.SearchResults;
using QuabeVia.Components.RequestInvitation;

namespace C9CallTypes.Intercom.Wpf.GlobalSearchView
{
    public class GlobalSearchIntercomItem : GlobalSearchButtonItem<IntercomViewModelBase>
    {
        public GlobalSearchIntercomItem(IntercomViewModelBase underlying,
                                        IPage                 page,
                                        IInvitationService    invitationService,
                                        CancellationTokenSource cancellationTokenSource,
                                        ILoginDataManager     loginDataManager,
                                        IClosable             closable,
                                        ILogService           logService)
            : base(underlying, loginDataManager, closable, logService)
        {
            IntercomState intercomState = underlying.State;

            AppearOffLine = underlying.State.IsOffline;
            ShouldDisplayActionButton = !AppearOffLine;
            // The action is allowed only while the state reports IsUBusy or IsIdle, copied here
            // once at construction.
            CanExecuteAction = intercomState.IsUBusy || intercomState.IsIdle;
            Header = underlying.ButtonLabel;
            C9Ref = underlying.C9RefNum;
            if (page != null)
            {
                // A page numbered 3 that isn't a favorite gives "Page 3"; without a page the
                // footer keeps its base value.
                Footer = page.IsFavorite ? "Favorite" : "Page " + page.Number;
            }

            if (underlying.IntercomType == IntercomType.C9UserIntercom)
            {
                // For DORBEDEX user intercoms the footer can be replaced with subscriber details,
                // fetched under the search's cancellation token.
                UpdateFooterForSubscriberInformation(underlying.C9RefNum, invitationService, cancellationTokenSource);
            }
        }

        public override bool Selectable => true;
        public override string ActionButtonText => "Call";
        public override GlobalSearchItemType ItemType => GlobalSearchItemType.Intercom;

        protected override void ExecuteAction()
        {
            Underlying.Invoke(IntercomInvokeMode.Invite, InvokeSource.Ui);

            base.ExecuteAction();
        }
    }
}
