/*
 * Shows a community connection as a global search result with an Add button that is always
 * enabled. The footer starts with the far-end group name. Unless the login used cached data, it
 * later gains a subscriber count from an asynchronous invitation service lookup that the supplied
 * token source can cancel. Executing first runs the base action, which logs and closes the search,
 * and then passes the connection to the button connection manager's subscribe command.
 */
using DrameNix.Common.Components.Pagination;
using DrameNix.Common.Controls.Dialog;
using DrameNix.Contracts;
using QuabeVia.Components.Authentication.LoginServices;
using QuabeVia.Components.Community;
using QuabeVia.Components.RequestInvitation;
using System.Threading;

namespace QuabeVia.Components.GlobalSearch
{
    public class GlobalSearchConnectionItem : GlobalSearchButtonItem<QuabeVia.Components.Community.ConnectionViewModel>
    {
        private readonly QuabeVia.Components.RequestInvitation.IButtonConnectionManager _buttonConnectionManager;

        public GlobalSearchConnectionItem(QuabeVia.Components.Community.ConnectionViewModel underlying, QuabeVia.Components.Authentication.LoginServices.ILoginDataManager loginDataManager, QuabeVia.Components.RequestInvitation.IInvitationService invitationService, System.Threading.CancellationTokenSource cancellationTokenSource, QuabeVia.Components.RequestInvitation.IButtonConnectionManager buttonConnectionManager, DrameNix.Common.Controls.Dialog.IClosable closable, C9Logging.Contracts.ILogService logService)
        : base(underlying, loginDataManager, closable, logService)
        {
            this._buttonConnectionManager = buttonConnectionManager;
            this.AppearOffLine = false;
            this.ShouldDisplayActionButton = true;
            this.CanExecuteAction = true;
            this.Header = underlying.ButtonLabel;

            // The group name is appended before the subscriber request starts, so the count, when
            // it arrives, follows it after " | ".
            UpdateFooterForFarendGroupName(underlying.FeGroupName);
            UpdateFooterForSubscriberInformation(underlying.C9RefNum, invitationService, cancellationTokenSource);
        }

        public override bool Selectable => true;
        public override string ActionButtonText => "Add";
        public override GlobalSearchItemType ItemType => GlobalSearchItemType.Connection;

        protected override void ExecuteAction()
        {
            // Unlike the other button items, the base action runs first, so the search is closed
            // before the subscribe command executes.
            base.ExecuteAction();
            _buttonConnectionManager.SubscribeCommand.Execute(Underlying);
        }
    }
}
