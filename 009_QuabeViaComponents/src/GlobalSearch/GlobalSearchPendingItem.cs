/*
 * Represents a pending button in global search as an offline row with no usable action: the button
 * is hidden, the action is disabled, and ExecuteAction does nothing. The row's item type follows
 * the button's call type, so it shows like the matching kind of button.
 */
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using DrameNix.Common.Controls.Dialog;
using DrameNix.Contracts;
using QuabeVia.Components.Authentication.LoginServices;
using QuabeVia.Components.DialBoard.Button;
using QuabeVia.Components.RequestInvitation;
using C9Logging.Contracts;

namespace QuabeVia.Components.GlobalSearch
{
    public class GlobalSearchPendingItem : GlobalSearchButtonItem<PendingButton>
    {
        public GlobalSearchPendingItem(PendingButton underlying, IPage page, ILoginDataManager loginDataManager, IClosable closable, ILogService logService) : base(underlying, loginDataManager, closable, logService)
        {
            AppearOffLine = true;
            ShouldDisplayActionButton = false;
            CanExecuteAction = false;

            Header = underlying.ButtonLabel;

            // Call types other than these four leave ItemType at the enum's default value.
            if (underlying.CallType == MineTra.Contracts.CallType.ShoutDown)
                ItemType = GlobalSearchItemType.ShoutDown;
            else if (underlying.CallType == MineTra.Contracts.CallType.RingDown)
                ItemType = GlobalSearchItemType.RingDown;
            else if (underlying.CallType == MineTra.Contracts.CallType.Intercom)
                ItemType = GlobalSearchItemType.Intercom;
            else if (underlying.CallType == MineTra.Contracts.CallType.Hoot)
                ItemType = GlobalSearchItemType.Hoot;

            // Non-favorite pages also note the pending state, so page 2 gives "Page 2 | Pending";
            // a favorite shows only "Favorite".
            if (page != null)
                Footer = page.IsFavorite ? "Favorite" : $"Page {page.Number} | Pending";
        }

        public override bool Selectable => true;

        public override string ActionButtonText => "N/A";

        public override GlobalSearchItemType ItemType { get; }

        protected override void ExecuteAction()
        {
        }
    }
}
