/*
 * Presents a broadcast Group as a global search result with a Call button. Its footer combines the
 * group's page position with a member count. Offline appearance depends on a user preference: only
 * when multi-press is enabled does a group with no members appear offline and hide its button.
 * Push-to-talk groups keep the button but have it disabled. Executing invokes the group privately
 * as a user action before the base logs and closes the search.
 */
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Controls.Dialog;
using DrameNix.Common.DialPadState;
using DrameNix.Contracts;
using QuabeVia.Components.Authentication.LoginServices;
using QuabeVia.Components.DialBoard.Button;
using System.Linq;

namespace QuabeVia.Components.GlobalSearch
{
    public class GlobalSearchBroadcastGroupItem : GlobalSearchButtonItem<Group>
    {
        public GlobalSearchBroadcastGroupItem(Group underlying, DrameNix.Contracts.Pagination.IPage page, DrameNix.Common.Components.UserPreferences.IUserPreferenceCacheService userPreferenceCacheService, QuabeVia.Components.Authentication.LoginServices.ILoginDataManager loginDataManager, DrameNix.Common.Controls.Dialog.IClosable closable, C9Logging.Contracts.ILogService logService)
        : base(underlying, loginDataManager, closable, logService)
        {
            var isPushToTalk = underlying.PushToTalk;

            // With multi-press disabled, the item never appears offline, whatever its member
            // count.
            this.AppearOffLine = userPreferenceCacheService.General.IsMultiPressEnabled ? underlying.Members.Any() == false : false;
            this.ShouldDisplayActionButton = this.AppearOffLine == false;
            this.CanExecuteAction = !isPushToTalk;
            this.Header = underlying.ButtonLabel;
            C9Ref = underlying.C9RefNum;
            if (page != null)
            {
                this.Footer = page.IsFavorite ? "Favorite" : "Page " + page.Number;
            }

            // The separator is added only when a page label was written, so a pageless group's
            // footer starts directly with the count.
            if (!string.IsNullOrEmpty(this.Footer)) this.Footer += " | ";
            var connections = underlying.Members.Count;
            // Example: a favorite group with 1 member gives "Favorite | 1 Connection". With no
            // page and 3 members it gives "3 Connections".
            this.Footer += connections + " Connection" + (connections == 1 ? string.Empty : "s");
        }

        public override bool Selectable => true;
        public override string ActionButtonText => "Call";
        public override GlobalSearchItemType ItemType => GlobalSearchItemType.BroadcastGroup;

        protected override void ExecuteAction()
        {
            Underlying.Invoke(InvokeMode.Private, DrameNix.Common.DialPadState.InvokeSource.User, default);
            base.ExecuteAction();
        }
    }
}
