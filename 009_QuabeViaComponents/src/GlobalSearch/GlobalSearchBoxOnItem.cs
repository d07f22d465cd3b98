/*
 * Wraps a Cdt box-on extension appearance model as a global search result with a Call button. The
 * constructor copies the reference number and label. It then decides visibility from whether the
 * appearance has an underlying model. With a model, the item is online and the action is enabled
 * only while the model's state is active or UBusy. Without one, the item appears offline and shows
 * no button. Executing the action invokes the appearance privately as a user action, then lets the
 * base class log and close the search.
 */
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using DrameNix.Common.Controls.Dialog;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Contracts;
using QuabeVia.Components.Authentication.LoginServices;
using QuabeVia.Components.Cdt;

namespace QuabeVia.Components.GlobalSearch
{
    public class GlobalSearchBoxOnItem : GlobalSearchButtonItem<QuabeVia.Components.Cdt.CdtBoxOnExtensionAppearanceModel>
    {
        public GlobalSearchBoxOnItem(QuabeVia.Components.Cdt.CdtBoxOnExtensionAppearanceModel underlying, DrameNix.Contracts.Pagination.IPage page, QuabeVia.Components.Authentication.LoginServices.ILoginDataManager loginDataManager, DrameNix.Common.Controls.Dialog.IClosable closable, C9Logging.Contracts.ILogService logService)
        : base(underlying, loginDataManager, closable, logService)
        {
            this.C9Ref = underlying.C9RefNum;
            var underlyingModel = underlying.Underlying;
            if (underlyingModel != null)
            {
                var state = underlyingModel.State;
                this.AppearOffLine = false;
                this.ShouldDisplayActionButton = true;
                // Any other state, neither IsActive nor IsUBusy, leaves the Call button visible
                // but disabled.
                this.CanExecuteAction = state.IsActive || state.IsUBusy;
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
                // A null page leaves the footer at the base's empty string. Example: page 3 that
                // is not a favorite gives "Page 3".
                this.Footer = page.IsFavorite ? "Favorite" : "Page " + page.Number;
            }
        }

        public override bool Selectable => true;
        public override string ActionButtonText => "Call";
        public override GlobalSearchItemType ItemType => GlobalSearchItemType.BoxOn;

        protected override void ExecuteAction()
        {
            // Invoke runs before base.ExecuteAction, which logs and closes the search dialog. The
            // third argument is passed as its type's default.
            this.Underlying.Invoke(CloudDialToneBoxedOnInvokeMode.Private, DrameNix.Common.DialPadState.InvokeSource.User, default);
            base.ExecuteAction();
        }
    }
}
