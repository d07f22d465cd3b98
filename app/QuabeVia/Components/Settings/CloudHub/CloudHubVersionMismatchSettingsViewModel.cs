/*
 * View model for a page shown when the hub firmware version does not match the needed one. It
 * exposes the current and needed version strings, an error flag for version lookup, and a command
 * that starts the upgrade. Running the command asks the assigned device controller to upgrade,
 * hides and unloads the page, and then tells the main view model to close open interfaces and show
 * its button pad view. The main view model is resolved from the container the first time the
 * command runs.
 */
using System.Windows.Input;
using DrameNix.Common.Controls;
using DrameNix.Common.DialPadState.CloudHub;
using ICloudHubDeviceController = C9CloudHub.Contracts.Device.ICloudHubDeviceController;
using QuabeVia.Components.DialBoard;
using Prism.Commands;
using Prism.Ioc;
using System;

namespace QuabeVia.Components.Settings.CloudHub
{
    public class CloudHubVersionMismatchSettingsViewModel : SelectableViewModelBase, ICloudHubVersionMismatchSettingsViewModel
    {
        /// <summary>
        /// Returned by both version getters while no value has been assigned, so the bound text
        /// never shows null.
        /// </summary>
        private const string EMPTY_VERSION_STRING = "00.00.00.00";
        private bool _visible;
        private string _neededFirmwareVersion;
        private readonly Lazy<IMainViewModel> _mainViewModel;
        private string _currentFirmwareVersion;

        public CloudHubVersionMismatchSettingsViewModel(IContainerProvider containerProvider)
        {
            // Resolved on first use: the main view model is built with the settings that hold this page.
            _mainViewModel = new Lazy<IMainViewModel>(() => containerProvider.Resolve<IMainViewModel>());
            UpgradeCloudhubCommand = new DelegateCommand(Upgrade);
        }

        public ICommand UpgradeCloudhubCommand { get; }

        public string CurrentFirmwareVersion
        {
            // Setting null brings the getter back to the placeholder string.
            get => _currentFirmwareVersion ?? EMPTY_VERSION_STRING;
            set => SetProperty(ref _currentFirmwareVersion, value);
        }

        public string NeededFirmwareVersion
        {
            get => _neededFirmwareVersion ?? EMPTY_VERSION_STRING;
            set => SetProperty(ref _neededFirmwareVersion, value);
        }

        private bool _versionRetrieveError;
        public bool VersionRetrieveError
        {
            get => _versionRetrieveError;
            set => SetProperty(ref _versionRetrieveError, value);
        }

        public override bool Visible 
        { 
            get => _visible; 
            set => SetProperty(ref _visible, value);
        }
        
        /// <summary>
        /// Must be assigned before the upgrade command runs, because Upgrade calls it with no null
        /// check.
        /// </summary>
        public ICloudHubDeviceController DeviceController { get; set; }

        /// <summary>
        /// Order: the upgrade request goes out first, then the page hides and unloads, and only
        /// then does the main view switch to the button pad.
        /// </summary>
        private void Upgrade()
        {
            DeviceController.UpgradeFirmwareFromViewModel();
            Visible = false;
            OnUnloaded();
            // Both reads use the same Lazy instance, so the container is queried once, the first
            // time this line runs.
            _mainViewModel.Value.CloseOpenInterfacesAndChangeView(_mainViewModel.Value.ButtonPadViewModel);
        }
    }
}
