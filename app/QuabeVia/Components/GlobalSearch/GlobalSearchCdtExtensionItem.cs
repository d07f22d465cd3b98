/*
 * Presents an extension view model as a global search result whose enabled state is fixed when it
 * is built, from whether the dial-tone manager is registered. The constructor takes the header
 * from the display name and, when a page is given, builds a footer naming that page. Running the
 * action opens or closes the dial-tone dial pad on the default dial-tone device with the extension
 * number, then hands over to the base action.
 */
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using DrameNix.Common.Controls.Dialog;
using DrameNix.Common.DialPadState;
using DrameNix.Contracts;
using QuabeVia.Components.Authentication.LoginServices;
using QuabeVia.Components.Cdt;
using QuabeVia.Components.GlobalSearch.SearchResults;
using C9CallTypes.CloudDialTone.Contracts.Services;
using C9CallTypes.CloudDialTone.Contracts;

namespace QuabeVia.Components.GlobalSearch
{
    /// <summary>
    /// Search result for an extension; its action opens the dial-tone dial pad with the extension
    /// number.
    /// </summary>
    public class GlobalSearchCdtExtensionItem : GlobalSearchButtonItem<C9CallTypes.CloudDialTone.Contracts.ICdtExtensionViewModel>
    {
        /// <summary>
        /// Kept for ExecuteAction, which routes the dial pad toggle through this store.
        /// </summary>
        private readonly DrameNix.Common.DialPadState.IButtonStore _buttonStore;
        /// <summary>
        /// Kept for ExecuteAction, where the default dial-tone device is read and checked for
        /// usability on each run.
        /// </summary>
        private readonly DrameNix.Common.Components.Audio.IAudioDeviceManager _audioDeviceManager;

        public GlobalSearchCdtExtensionItem(C9CallTypes.CloudDialTone.Contracts.ICdtExtensionViewModel underlying, DrameNix.Contracts.Pagination.IPage page, C9CallTypes.CloudDialTone.Contracts.Services.ICdtManager cdtManager, DrameNix.Common.DialPadState.IButtonStore buttonStore, DrameNix.Common.Components.Audio.IAudioDeviceManager audioDeviceManager, QuabeVia.Components.Authentication.LoginServices.ILoginDataManager loginDataManager, DrameNix.Common.Controls.Dialog.IClosable closable, C9Logging.Contracts.ILogService logService)
        : base(underlying, loginDataManager, closable, logService)
        {
            _buttonStore = buttonStore;
            _audioDeviceManager = audioDeviceManager;
            // Without registration the extension appears offline and cannot be opened.
            if (cdtManager.IsRegistered)
            {
                // These three flags are set only here, from the registration state at the moment
                // of construction.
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

            this.Header = underlying.DisplayName;
            // With a null page, Footer is not assigned here.
            if (page != null)
            {
                // Footer combines the location and number, for example "Page 2 | Extension 1234".
                this.Footer = (page.IsFavorite ? "Favorite" : $"Page {page.Number}") + " | Extension " + underlying.ExtensionNumber;
            }
        }

        /// <summary>
        /// Returns true even when the item appears offline and its action cannot run.
        /// </summary>
        public override bool Selectable => true;
        public override string ActionButtonText => "Open";
        public override GlobalSearchItemType ItemType => GlobalSearchItemType.Extension;

        protected override void ExecuteAction()
        {
            // Nothing happens, including closing the search and logging, unless the default
            // dial-tone device is usable.
            if (_audioDeviceManager.IsDeviceUsable(_audioDeviceManager.CloudDialToneDefaultDevice))
            {
                _buttonStore.ToggleDialToneDialPad(ToggleDialToneDialPadFrom.Other, _audioDeviceManager.CloudDialToneDefaultDevice, Underlying.ExtensionNumber);
                // Runs only after the toggle, so the base handling follows the dial pad change.
                base.ExecuteAction();
            }
        }
    }
}
