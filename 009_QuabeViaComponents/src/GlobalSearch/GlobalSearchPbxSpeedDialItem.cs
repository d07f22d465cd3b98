/*
 * Builds a global search row for a PBX speed dial. Availability and the button text come from the
 * speed dial's current call or, when there is no call, from whether the PBX is registered. The
 * footer combines page placement with the contact's preferred number, and the action invokes the
 * speed dial's own action before the base action.
 */
using DalbeDex.Common.Components.CallManager;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using DrameNix.Common.Controls.Dialog;
using DrameNix.Common.DialPadState;
using DrameNix.Common.Pbx.Models;
using DrameNix.Contracts;
using QuabeVia.Components.Authentication.LoginServices;
using QuabeVia.Components.Pbx;
using C9Logging.Contracts;

namespace QuabeVia.Components.GlobalSearch
{
    public class GlobalSearchPbxSpeedDialItem : GlobalSearchButtonItem<IPbxSpeedDialViewModel>
    {
        public GlobalSearchPbxSpeedDialItem(IPbxSpeedDialViewModel underlying, IPage page, IPbxManager pbxManager, ILoginDataManager loginDataManager, IClosable closable, ILogService logService) : base(underlying, loginDataManager, closable, logService)
        {
            C9Ref = underlying.C9RefNum;

            ActionButtonText = "Call";

            var callModel = underlying.CallModel;

            // An existing call keeps the row online. The action is enabled only for Held,
            // Voicemail or ActionableMessageTree calls, and then the button reads "Resume" instead
            // of "Call".
            if (callModel != null)
            {
                var callState = callModel.CallState;

                AppearOffLine = false;
                ShouldDisplayActionButton = true;
                CanExecuteAction = callState == CallUiStates.Held || callState == CallUiStates.Voicemail || callState == CallUiStates.ActionableMessageTree;
                if (CanExecuteAction)
                    ActionButtonText = "Resume";
            }
            else
            {
                if (pbxManager.IsRegistered)
                {
                    AppearOffLine = false;
                    ShouldDisplayActionButton = true;
                    CanExecuteAction = true;
                }
                else
                {
                    AppearOffLine = true;
                    ShouldDisplayActionButton = false;
                    CanExecuteAction = false;
                }
            }

            Header = underlying.ButtonLabel;

            if (page != null)
                Footer = page.IsFavorite ? "Favorite" : $"Page {page.Number}";

            // The separator is added only after a page label. With no page, Footer is still null,
            // and appending to null yields just the number: "Page 3" with 555 gives "Page 3 |
            // 555", while no page gives "555".
            if (!string.IsNullOrEmpty(Footer))
                Footer = $"{Footer} | ";

            Footer += $"{underlying.Contact.PreferredNumber}";
        }

        public override bool Selectable => true;
        public override string ActionButtonText { get; }

        public override GlobalSearchItemType ItemType => GlobalSearchItemType.BoxOn;

        protected override void ExecuteAction()
        {
            Underlying.InvokeAction(null);
            base.ExecuteAction();
        }
    }
}
