/*
 * Wraps a broadcast group model as a global search result whose action button places a call. The
 * constructor derives all display state from the model and the optional page. The item appears
 * offline, with its action button hidden, when multi-press is enabled and the group has no
 * members. The action is disabled when push-to-talk is set.
 */
namespace C9CallTypes.Group.Wpf.GlobalSearchView
{
    using C9Logging.Contracts;
    using MineTra.Contracts;
    using DrameNix.Common.Components.UserPreferences;
    using DrameNix.Common.Services;
    using DrameNix.Contracts.Pagination;
    using QuabeVia.Components.Authentication.LoginServices;
    using QuabeVia.Components.GlobalSearch;
    using QuabeVia.Components.GlobalSearch.SearchResults;
    using System.Linq;
    using DrameNix.Common.Controls.Dialog;
    using DrameNix.Common.DialPadState;

    public class GlobalSearchBroadcastGroupItem : GlobalSearchButtonItem<GroupModel>
    {
        public GlobalSearchBroadcastGroupItem(GroupModel underlying, IPage page, IUserPreferenceCacheService userPreferenceCacheService, ILoginDataManager loginDataManager, IClosable closable, ILogService logService)
            : base(underlying, loginDataManager, closable, logService)
        {
            var pushToTalkEnabled = underlying.PushToTalk;
            this.AppearOffLine = userPreferenceCacheService.General.IsMultiPressEnabled && !underlying.Members.Any();
            this.ShouldDisplayActionButton = !this.AppearOffLine;
            this.CanExecuteAction = !pushToTalkEnabled;
            this.Header = underlying.ButtonLabel;
            this.C9Ref = underlying.C9RefNum;

            if (page != null)
            {
                // A favorite page shows "Favorite" and any other page shows its number, such as
                // "Page 3". With no page the footer starts empty.
                this.Footer = page.IsFavorite ? "Favorite" : "Page " + page.Number;
            }

            if (!string.IsNullOrEmpty(this.Footer))
            {
                // The separator is added only when a page prefix exists, so a footer with no page
                // starts directly with the count.
                this.Footer += " | ";
            }

            var memberCount = underlying.Members.Count;
            // With page 3 and two members this gives "Page 3 | 2 Connections". With no page and
            // one member it gives "1 Connection".
            this.Footer += $"{memberCount} Connection" + (memberCount == 1 ? string.Empty : "s");
        }

        public override bool Selectable => true;

        public override string ActionButtonText => "Call";

        public override GlobalSearchItemType ItemType => GlobalSearchItemType.BroadcastGroup;

        protected override void ExecuteAction()
        {
            // The group is invoked first, and the base action runs only after the call has
            // started.
            base.Underlying.Invoke(InvokeMode.Invoke, InvokeSource.Ui);
            base.ExecuteAction();
        }
    }
}
