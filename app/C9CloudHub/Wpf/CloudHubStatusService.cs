/*
 * Switches the CloudHub settings page, the version-mismatch page and the CloudHub function keys on
 * or off from a version-check result the caller supplies. The three view models are injected and
 * changed in place. No state of its own is kept between calls.
 */
using C9CloudHub.Contracts.Device;
using C9CloudHub.Contracts.Services;
using QuabeVia.Components.Settings.CloudHub;
using QuabeVia.Components.Settings.FunctionKeys;

namespace C9CloudHub.Wpf
{
    public class CloudHubStatusService : ICloudHubStatusService
    {
        private readonly ICloudHubVersionMismatchSettingsViewModel _cloudHubVersionMismatchSettingsViewModel;
        private readonly ICloudHubSettingsViewModel _viewModel;
        private readonly IFunctionKeySettingsViewModel _fkeyViewModel;

        public CloudHubStatusService(
            ICloudHubVersionMismatchSettingsViewModel cloudHubVersionMismatchSettingsViewModel,
            ICloudHubSettingsViewModel viewModel,
            IFunctionKeySettingsViewModel fkeyViewModel)
        {
            _cloudHubVersionMismatchSettingsViewModel = cloudHubVersionMismatchSettingsViewModel;
            _viewModel = viewModel;
            _fkeyViewModel = fkeyViewModel;
        }

        /// <summary>
        /// When disable is true, all pages are hidden and CloudHub function keys are turned off.
        /// Otherwise, the mismatch page is shown only when the versions differ, and the main page
        /// and CloudHub function keys are enabled only when they match.
        /// </summary>
        public void Setup(ICloudHubDeviceController controller, bool versionMatched, bool versionRetrieveError, string currentVersion, string targetVersion, bool disable = false)
        {
            if (disable)
            {
                _viewModel.Enabled = false;
                _viewModel.Visible = false;

                // Disabling turns the function keys off and hides both pages.
                _fkeyViewModel.CloudHubOn = false;

                _cloudHubVersionMismatchSettingsViewModel.Enabled = false;
                _cloudHubVersionMismatchSettingsViewModel.Visible = false;
            }
            else
            {
                // Both pages and the function keys follow versionMatched, so exactly one of the
                // two pages is enabled and visible.
                _viewModel.Enabled = versionMatched;
                _viewModel.Visible = versionMatched;

                _fkeyViewModel.CloudHubOn = versionMatched;

                _cloudHubVersionMismatchSettingsViewModel.Enabled = !versionMatched;
                _cloudHubVersionMismatchSettingsViewModel.Visible = !versionMatched;

                // The versions, error flag and controller are passed to the mismatch page only in
                // this branch. A disabling call leaves whatever that page was given earlier.
                _cloudHubVersionMismatchSettingsViewModel.CurrentFirmwareVersion = currentVersion;
                _cloudHubVersionMismatchSettingsViewModel.NeededFirmwareVersion = targetVersion;
                _cloudHubVersionMismatchSettingsViewModel.VersionRetrieveError = versionRetrieveError;
                _cloudHubVersionMismatchSettingsViewModel.DeviceController = controller;
            }
        }
    }
}
