/*
 * Turns a SIP dynamic intercom speed-dial button into a selectable global search entry. The
 * constructor sets three flags: offline look, button visibility and whether the action can run. It
 * picks them from the service's registration and the model's link and request state. It then fills
 * the header, footer and reference number from the model and its page. Running the action sends an
 * invite through the model and then hands over to the base class behaviour.
 */
using System.Windows;
using C9CallTypes.Intercom.Contracts.Services;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Controls.Dialog;
using DrameNix.Common.DialPadState;
using DrameNix.Contracts.Pagination;
using C9StateMachine;
using QuabeVia.Components.Authentication.LoginServices;
using QuabeVia.Components.GlobalSearch;
using QuabeVia.Components.GlobalSearch.SearchResults;
using Prism.Commands;

namespace C9CallTypes.Intercom.Wpf.GlobalSearchView
{
    /// <summary>
    /// Global search result for a SIP dynamic intercom speed-dial button.
    /// </summary>
    public class GlobalSearchSipIntercomSpeedDialItem : GlobalSearchButtonItem<SipDynamicIntercomSpeedDialModel>
    {
        public GlobalSearchSipIntercomSpeedDialItem(SipDynamicIntercomSpeedDialModel underlying,
                                                    IPage page, 
                                                    IDynamicIntercomService dynamicIntercomService,
                                                    ILoginDataManager loginDataManager,
                                                    IClosable closable,
                                                    ILogService logService) 
            : base(underlying, loginDataManager, closable, logService)
        {
            // When the service is not registered, the button is offline and cannot be called.
            if (!dynamicIntercomService.Registered)
            {
                AppearOffLine = true;
                ShouldDisplayActionButton = false;
                CanExecuteAction = false;
            }
            else if(underlying.Linked is null && !underlying.IsRequesting)
            {
                AppearOffLine = true;
                ShouldDisplayActionButton = true;
                CanExecuteAction = true;
            }
            else if(underlying.Linked is null && underlying.IsRequesting)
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
            {
                // For example, a favorite page gives "Favorite" and page 3 gives "Page 3". A null
                // page leaves Footer unset.
                Footer = page.IsFavorite ? "Favorite" : "Page " + page.Number;
            }

            C9Ref = underlying.C9RefNum;
        }

        public override bool Selectable => true;
        public override string ActionButtonText => "Call";
        public override GlobalSearchItemType ItemType => GlobalSearchItemType.Intercom;

        protected override void ExecuteAction()
        {
            Underlying.Invoke(C9CallTypes.Intercom.Contracts.IntercomInvokeMode.Invite, InvokeSource.Ui);

            // The invite is sent before the base behaviour runs.
            base.ExecuteAction();
        }
    }
}
