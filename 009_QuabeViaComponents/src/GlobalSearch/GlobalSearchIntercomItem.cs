using System.Threading;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using DrameNix.Common.Controls.Dialog;
using DrameNix.Common.DialPadState;
using DrameNix.Contracts;
using C9StateMachine;
using QuabeVia.Components.Authentication.LoginServices;
using QuabeVia.Components.DialBoard.Button;
using QuabeVia.Components.RequestInvitation;
using C9Logging.Contracts;

namespace QuabeVia.Components.GlobalSearch
{
    /// <summary>
    /// Search result for an intercom button.
    /// </summary>
    public class GlobalSearchIntercomItem : GlobalSearchButtonItem<IntercomViewModelBase>
    {
        public GlobalSearchIntercomItem(IntercomViewModelBase underlying, IPage page, IInvitationService invitationService, CancellationTokenSource cancellationTokenSource, ILoginDataManager loginDataManager, IClosable closable, ILogService logService) : base(underlying, loginDataManager, closable, logService)
        {
            var state = underlying.State;

            AppearOffLine = underlying.State.IsOffline;
            ShouldDisplayActionButton = !AppearOffLine;
            // Calling is allowed from idle or busy, so it can be enabled while the action button
            // is hidden for an offline intercom.
            CanExecuteAction = state.IsUBusy || state.IsIdle;

            Header = underlying.ButtonLabel;
            C9Ref = underlying.C9RefNum;

            if (page != null)
                Footer = page.IsFavorite ? "Favorite" : $"Page {page.Number}";

            // Only personal intercoms look up subscriber details for the footer.
            if (underlying.IntercomType == IntercomType.Personal)
                UpdateFooterForSubscriberInformation(underlying.C9RefNum, invitationService, cancellationTokenSource);
        }

        public override bool Selectable => true;
        public override string ActionButtonText => "Call";

        public override GlobalSearchItemType ItemType => GlobalSearchItemType.Intercom;

        protected override void ExecuteAction()
        {
            // The intercom is dialled before the base action runs.
            Underlying.Invoke(IntercomInvokeMode.Dial);
            base.ExecuteAction();
        }
    }
}
