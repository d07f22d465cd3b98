using DrameNix.Common.Components.Logging;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using DrameNix.Common.Controls.Dialog;
using DrameNix.Common.DialPadState;
using DrameNix.Contracts;
using QuabeVia.Components.Authentication.LoginServices;
using QuabeVia.Components.DialBoard.Button;
using C9Logging.Contracts;

namespace QuabeVia.Components.GlobalSearch
{
    /// <summary>
    /// Search result for a SIP intercom speed dial.
    /// </summary>
    public class GlobalSearchSipIntercomSpeedDialItem : GlobalSearchButtonItem<SipDynamicIntercomSpeedDialModel>
    {
        public GlobalSearchSipIntercomSpeedDialItem(SipDynamicIntercomSpeedDialModel underlying, IPage page, IDynamicIntercomService dynamicIntercomService, ILoginDataManager loginDataManager, IClosable closable, ILogService logService) : base(underlying, loginDataManager, closable, logService)
        {
            // The branches are checked in order. Unregistered: hidden and disabled. Unlinked with
            // no request pending: shown offline with the action enabled. Request pending: enabled
            // look but action disabled. Linked: action disabled.
            if (!dynamicIntercomService.Registered)
            {
                AppearOffLine = true;
                ShouldDisplayActionButton = false;
                CanExecuteAction = false;
            }
            else if (underlying.Linked == null && !underlying.IsRequesting)
            {
                AppearOffLine = true;
                ShouldDisplayActionButton = true;
                CanExecuteAction = true;
            }
            else if (underlying.Linked == null && underlying.IsRequesting)
            {
                AppearOffLine = false;
                ShouldDisplayActionButton = true;
                CanExecuteAction = false;
            }
            else if (underlying.Linked != null)
            {
                AppearOffLine = false;
                ShouldDisplayActionButton = true;
                CanExecuteAction = false;
            }

            Header = underlying.ButtonLabel;

            if (page != null)
                Footer = page.IsFavorite ? "Favorite" : $"Page {page.Number}";

            // Set last, after the footer; no earlier step reads it.
            C9Ref = underlying.C9RefNum;
        }

        public override bool Selectable => true;
        public override string ActionButtonText => "Call";

        public override GlobalSearchItemType ItemType => GlobalSearchItemType.Intercom;

        protected override void ExecuteAction()
        {
            Underlying.Invoke(IntercomInvokeMode.Dial);
            base.ExecuteAction();
        }
    }
}
