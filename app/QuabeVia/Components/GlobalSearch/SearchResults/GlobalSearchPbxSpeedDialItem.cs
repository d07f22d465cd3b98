/*
 * Shows a PBX speed-dial button as a search row whose action either places a call or resumes one.
 * The constructor picks the row's state from the button's current call model and from whether the
 * PBX manager is registered. The footer combines the page position with the contact's preferred
 * number.
 */
using DrameNix.Common.DialPadState;
using C9CallTypes.Pbx.Contracts;
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using C9CallTypes.Pbx.Services.PbxServices;
using QuabeVia.Components.Authentication.LoginServices;
using QuabeVia.Components.ExtensionAppearances;
using DrameNix.Contracts.Pagination;
using DrameNix.Common.Controls.Dialog;
using C9Logging.Contracts;

namespace QuabeVia.Components.GlobalSearch.SearchResults
{
    public class GlobalSearchPbxSpeedDialItem : GlobalSearchButtonItem<IPbxSpeedDialViewModel>
    {
        public GlobalSearchPbxSpeedDialItem(IPbxSpeedDialViewModel underlying,
            IPage page,
            IPbxManager pbxManager,
            ILoginDataManager loginDataManager,
            IClosable closable,
            ILogService logService) : base(underlying, loginDataManager, closable, logService)
        {
            // The action text starts as "Call" and is switched to "Resume" only for a live call.
            C9Ref = underlying.C9RefNum;
            ActionButtonText = "Call";

            var callModel = underlying.CallModel;
            if (callModel != null)
            {
                var state = callModel.CallState;
                AppearOffLine = false;
                ShouldDisplayActionButton = true;
                // With a call present the action is enabled only in the active-verified, held or
                // held-with-music states; other call states show a disabled button.
                CanExecuteAction = state == CallUiStates.ActiveVerified || state == CallUiStates.Held || state == CallUiStates.HeldMusicOn;
                if (CanExecuteAction)
                {
                    ActionButtonText = "Resume";
                }
            }
            else if (pbxManager.IsRegistered)
            {
                // No current call but a registered PBX lets the user place a new call.
                AppearOffLine = false;
                ShouldDisplayActionButton = true;
                CanExecuteAction = true;
            }
            else
            {
                // With no call and no registration the row is shown offline with no action button.
                AppearOffLine = true;
                ShouldDisplayActionButton = false;
                CanExecuteAction = false;
            }

            Header = underlying.ButtonLabel;
            if (page != null)
            {
                Footer = page.IsFavorite ? "Favorite" : $"Page {page.Number}";
            }

            // When the footer is still empty, no separator is added and the row shows only the
            // preferred number; page 3 gives "Page 3 | " plus the number.
            if (!string.IsNullOrEmpty(Footer))
            {
                Footer += " | ";
            }
          
            Footer += underlying.Contact.PreferredNumber;
        }

        public override bool Selectable => true;
        public override string ActionButtonText { get; }
        public override GlobalSearchItemType ItemType => GlobalSearchItemType.SpeedDial;

        protected override void ExecuteAction()
        {
            // The button's own action is invoked with a null argument before the base handling
            // runs.
            Underlying.InvokeAction(null);
            base.ExecuteAction();
        }
    }
}
