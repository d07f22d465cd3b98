/*
 * Offers a PBX extension as an Open row in global search whose availability follows the PBX
 * manager's registration at construction. Running the action opens the dial-tone dial pad for the
 * extension number on the PBX default audio device through the button store. The store and the
 * device manager are kept from construction for that later call.
 */
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using DrameNix.Common.Controls.Dialog;
using DrameNix.Common.DialPadState;
using DrameNix.Contracts;
using QuabeVia.Components.Authentication.LoginServices;
using QuabeVia.Components.Pbx;
using C9Logging.Contracts;
using C9CallTypes.Pbx.Services.PbxServices;
using QuabeVia.Components.GlobalSearch.SearchResults;
using C9CallTypes.Pbx.Contracts;

namespace QuabeVia.Components.GlobalSearch
{
    public class GlobalSearchPbxExtensionItem : GlobalSearchButtonItem<IPbxExtensionViewModel>
    {
        private readonly IButtonStore _buttonStore;
        private readonly IAudioDeviceManager _audioDeviceManager;

        public GlobalSearchPbxExtensionItem(IPbxExtensionViewModel underlying, IPage page, IPbxManager pbxManager, IButtonStore buttonStore, IAudioDeviceManager audioDeviceManager, ILoginDataManager loginDataManager, IClosable closable, ILogService logService) : base(underlying, loginDataManager, closable, logService)
        {
            _buttonStore = buttonStore;
            _audioDeviceManager = audioDeviceManager;

            // Registration is read once, so the row keeps this availability even if registration
            // changes while the results are shown.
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

            // Uses the extension's display name rather than a button label.
            Header = underlying.DisplayName;

            if (page != null)
                Footer = page.IsFavorite ? "Favorite" : $"Page {page.Number}";
        }

        public override bool Selectable => true;
        public override string ActionButtonText => "Open";

        public override GlobalSearchItemType ItemType => GlobalSearchItemType.Extension;

        protected override void ExecuteAction()
        {
            // With no usable PBX default device, the method returns without toggling the dial pad
            // and without running the base action.
            if (_audioDeviceManager.IsPbxDefaultDeviceUsable())
            {
                _buttonStore.ToggleDialToneDialPad(ToggleDialToneDialPadFrom.Other, _audioDeviceManager.PbxDefaultDevice, Underlying.ExtensionNumber, null);
                base.ExecuteAction();
            }
        }
    }
}
