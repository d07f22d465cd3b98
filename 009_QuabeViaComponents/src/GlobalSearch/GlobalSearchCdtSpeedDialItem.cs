/*
 * Shows a Cdt speed dial as a global search result whose button either calls or resumes. The
 * constructor picks one of four cases in order. With a line appearance model, the button is shown
 * and enabled only when that line is on one of the hold states, and then it reads Resume. While a
 * request is pending, the button is hidden. When the Cdt manager is registered, Call is shown and
 * enabled. Otherwise the item appears offline. The footer joins the page position with the
 * contact's preferred number, and executing runs the speed dial's InvokeAction before the base
 * logs and closes the search.
 */
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using DrameNix.Common.Controls.Dialog;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using QuabeVia.Components.Authentication.LoginServices;
using QuabeVia.Components.Cdt;
using QuabeVia.Components.ExtensionAppearances;

namespace QuabeVia.Components.GlobalSearch
{
    public class GlobalSearchCdtSpeedDialItem : GlobalSearchButtonItem<QuabeVia.Components.Cdt.ICdtSpeedDialViewModel>
    {

        public GlobalSearchCdtSpeedDialItem(QuabeVia.Components.Cdt.ICdtSpeedDialViewModel underlying, DrameNix.Contracts.Pagination.IPage page, QuabeVia.Components.Cdt.ICdtManager cdtManager, QuabeVia.Components.Authentication.LoginServices.ILoginDataManager loginDataManager, DrameNix.Common.Controls.Dialog.IClosable closable, C9Logging.Contracts.ILogService logService)
        : base(underlying, loginDataManager, closable, logService)
        {
            this.C9Ref = underlying.C9RefNum;
            // ActionButtonText is a get-only auto property overriding the abstract member, so it
            // can be assigned only in this constructor.
            this.ActionButtonText = "Call";
            var underlyingModel = underlying.LineAppearanceModel;
            if (underlyingModel != null)
            {
                var state = underlyingModel.State;
                this.AppearOffLine = false;
                this.ShouldDisplayActionButton = true;
                // A line appearance in any non-hold state keeps the button visible but disabled,
                // still labelled Call.
                this.CanExecuteAction = state.IsIHold || state.IsAllHold || state.IsITransferHold || state.IsIConferenceHold;
                if (this.CanExecuteAction)
                {
                    this.ActionButtonText = "Resume";
                }
            }
            else if (underlying.IsRequesting)
            {
                this.AppearOffLine = false;
                this.ShouldDisplayActionButton = false;
                this.CanExecuteAction = false;
            }
            else if (cdtManager.IsRegistered)
            {
                this.AppearOffLine = false;
                this.ShouldDisplayActionButton = true;
                this.CanExecuteAction = true;
            }
            else
            {
                this.AppearOffLine = true;
                this.ShouldDisplayActionButton = false;
                this.CanExecuteAction = false;
            }

            this.Header = underlying.ButtonLabel;
            if (page != null)
            {
                this.Footer = page.IsFavorite ? "Favorite" : "Page " + page.Number;
            }

            // Example: page 2 and preferred number 100 give "Page 2 | 100". With no page, the
            // footer is just the number.
            if (!string.IsNullOrEmpty(this.Footer)) this.Footer += " | ";
            this.Footer += underlying.Contact.PreferredNumber;
        }

        public override bool Selectable => true;

        public override string ActionButtonText { get; }

        public override GlobalSearchItemType ItemType => GlobalSearchItemType.SpeedDial;

        protected override void ExecuteAction()
        {
            // InvokeAction is called with null as its argument.
            Underlying.InvokeAction.Invoke(null);
            base.ExecuteAction();
        }
    }
}
