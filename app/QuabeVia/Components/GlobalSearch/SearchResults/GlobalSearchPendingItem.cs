/*
 * Shows a pending button as a search row that is always offline and has no usable action. The
 * row's item type is mapped from the button's call type, and the footer reflects its page.
 */
using QuabeVia.Components.DialBoard.Button;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using QuabeVia.Components.Authentication.LoginServices;
using DrameNix.Contracts.Pagination;
using DrameNix.Common.Controls.Dialog;
using C9Logging.Contracts;

namespace QuabeVia.Components.GlobalSearch.SearchResults
{
    public class GlobalSearchPendingItem : GlobalSearchButtonItem<PendingButton>
    {
        public GlobalSearchPendingItem(PendingButton underlying,
            IPage page,
            ILoginDataManager loginDataManager,
            IClosable closable,
            ILogService logService) : base(underlying, loginDataManager, closable, logService)
        {
            // Pending buttons cannot be acted on, so the action button is hidden and disabled.
            AppearOffLine = true;
            ShouldDisplayActionButton = false;
            CanExecuteAction = false;

            Header = underlying.ButtonLabel;

            // Only the open-line, one-to-one, intercom and speed-dial call types are mapped; any
            // other call type leaves `ItemType` at its default value.
            switch (underlying.CallType)
            {
                case CallType.OpenLine:
                    ItemType = GlobalSearchItemType.PendingOpenLine;
                    break;
                case CallType.OneToOne:
                    ItemType = GlobalSearchItemType.PendingOneToOne;
                    break;
                case CallType.Intercom:
                    ItemType = GlobalSearchItemType.PendingIntercom;
                    break;
                case CallType.SpeedDial:
                    ItemType = GlobalSearchItemType.PendingSpeedDial;
                    break;
            }

            // A favorite page shows only "Favorite", while page 2 shows "Page 2 | Pending"; with
            // no page the footer is not set here.
            if (page != null)
            {
                Footer = page.IsFavorite ? "Favorite" : $"Page {page.Number} | Pending";
            }
        }

        public override bool Selectable => true;
        public override string ActionButtonText => "N/A";
        public override GlobalSearchItemType ItemType { get; }

        /// <summary>
        /// Left empty because the action is always disabled for pending items.
        /// </summary>
        protected override void ExecuteAction()
        {

        }
    }
}
