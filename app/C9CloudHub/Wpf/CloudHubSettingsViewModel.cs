/*
 * Backs the CloudHub settings page, which has two jobs: installing firmware from a chosen source,
 * and saving and sending a USB high-speed mode preference. OnLoaded subscribes to the CloudHub
 * service's property changes, refreshes the firmware source provider and sets the speed toggle
 * from the saved preference or the device's detected mode. Every state change funnels through
 * RaiseFirmwareStateChanged into RaiseHighSpeedModeStateChanged, which recomputes the availability
 * message and both commands' CanExecute. The page keeps its own firmware selection and pushes it
 * into the shared provider only during an install, restoring the provider's previous source if the
 * install fails. The CloudHub service, login data manager and main view are resolved lazily from
 * the container.
 */
using System;
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Controls.Dialog;
using DrameNix.Common.Controls.Notification;
using DrameNix.Common.Wpf.Components;
using QuabeVia.Components;
using QuabeVia.Components.Authentication.LoginServices;
using QuabeVia.Components.Settings.CloudHub;
using Prism.Commands;
using Prism.Ioc;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

namespace C9CloudHub.Wpf
{
    public class CloudHubSettingsViewModel : DirtySelectableViewModelBase, ICloudHubSettingsViewModel
    {
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly ICloudHubSettingsService _cloudHubSettingsService;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        private readonly ICloudHubFirmwareSourceProvider _firmwareSourceProvider;
        private readonly ICloudHubUpgradeTracker _cloudHubUpgradeTracker;
        private readonly IContainerProvider _containerProvider;
        private readonly ILogService _logService;
        /// <summary>
        /// Lazy, so the container is not asked for the service until a property or handler needs
        /// it. OnUnloaded relies on IsValueCreated to avoid creating it only to unsubscribe.
        /// </summary>
        private readonly Lazy<ICloudHubService> _cloudHubService;
        private readonly DelegateCommand _installSelectedFirmwareCommand;
        private readonly DelegateCommand _applyHighSpeedModeCommand;
        /// <summary>
        /// These constants double as markers: IsAvailabilityStatus compares against them to decide
        /// which messages may be cleared automatically.
        /// </summary>
        private const string NoDeviceHighSpeedModeStatus =
            "No CloudHub device is ready for USB speed mode changes.";
        private const string NoControllerHighSpeedModeStatus =
            "No CloudHub controller is ready for USB speed mode changes.";
        private const string UpgradeInProgressHighSpeedModeStatus =
            "CloudHub firmware install is in progress.";
        private const string SelectHighSpeedModeStatus =
            "Select a CloudHub USB speed mode to apply.";
        private const string ChangeHighSpeedModeStatus =
            "Current CloudHub USB speed mode is shown. Change the toggle to apply a preference.";
        private bool _canSave;
        private bool _enabled;
        private bool _visible;
        private Lazy<ICloseableMainView> _mainViewModel;
        /// <summary>
        /// Null means no mode is known or chosen. In that case Apply stays disabled and the "select
        /// a mode" message is shown.
        /// </summary>
        private bool? _cloudHubHighSpeedEnabled;
        /// <summary>
        /// Mirrors whether the application settings currently hold a preference. Either this or a
        /// user change is needed to enable Apply.
        /// </summary>
        private bool _hasSavedCloudHubHighSpeedModePreference;
        /// <summary>
        /// Set only by a user edit of the toggle. It is reset on load, after a successful apply and
        /// whenever a saved preference is loaded.
        /// </summary>
        private bool _cloudHubHighSpeedModeChangedByUser;
        /// <summary>
        /// Set while code writes the toggle, so the setter does not mistake that write for a user
        /// change.
        /// </summary>
        private bool _suppressHighSpeedModeSelectionChanged;
        /// <summary>
        /// The page's own selection. The provider's selection is changed only while an install
        /// runs.
        /// </summary>
        private ICloudHubFirmwareSource _selectedFirmwareSource;
        private string _installStatus;
        private string _highSpeedModeStatus;

        public ISoftLoginService SoftLoginService { get; }

        public Lazy<ILoginDataManager> LoginDataManager { get; }

        public ICommand CloseViewCommand => _mainViewModel.Value.CloseCommand;

        public CloudHubSettingsViewModel(
            IUserPreferenceCacheService userPreferenceCacheService,
            ICloudHubSettingsService cloudHubSettingsService,
            IApplicationSettingsCacheService applicationSettingsCacheService,
            ISoftLoginService softLoginService,
            IContainerProvider containerProvider,
            ICloudHubFirmwareSourceProvider firmwareSourceProvider,
            ICloudHubUpgradeTracker cloudHubUpgradeTracker,
            ILogService logService)
        {
            _userPreferenceCacheService = userPreferenceCacheService;
            _cloudHubSettingsService = cloudHubSettingsService;
            _applicationSettingsCacheService = applicationSettingsCacheService;
            _firmwareSourceProvider = firmwareSourceProvider;
            _cloudHubUpgradeTracker = cloudHubUpgradeTracker;
            _containerProvider = containerProvider;
            _logService = logService;

            _mainViewModel = new Lazy<ICloseableMainView>(() => _containerProvider.Resolve<ICloseableMainView>());

            SoftLoginService = softLoginService;

            LoginDataManager = new Lazy<ILoginDataManager>(() => _containerProvider.Resolve<ILoginDataManager>());
            _cloudHubService = new Lazy<ICloudHubService>(() => _containerProvider.Resolve<ICloudHubService>());
            _selectedFirmwareSource = _firmwareSourceProvider.SelectedFirmwareSource;
            // CanExecute is re-queried only when RaiseCanExecuteChanged is called, which
            // RaiseFirmwareStateChanged does.
            _installSelectedFirmwareCommand = new DelegateCommand(async () => await InstallSelectedFirmware(), () => CanInstallFirmware);
            _applyHighSpeedModeCommand = new DelegateCommand(ApplyHighSpeedMode, () => CanApplyHighSpeedMode);
        }

        public override bool Enabled
        {
            get => _enabled;
            set => SetProperty(ref _enabled, value);
        }

        public override bool Visible
        {
            get => _visible;
            set => SetProperty(ref _visible, value);
        }

        public bool CanSave
        {
            get => _canSave;
            set => SetProperty(ref _canSave, value);
        }

        public IReadOnlyList<ICloudHubFirmwareSource> FirmwareSources => _firmwareSourceProvider.FirmwareSources;

        public ICloudHubFirmwareSource SelectedFirmwareSource
        {
            get => _selectedFirmwareSource;
            set
            {
                // Null is ignored. Re-selecting the same source makes SetProperty return false, so
                // the install status is kept.
                if (value == null || !SetProperty(ref _selectedFirmwareSource, value))
                {
                    return;
                }

                InstallStatus = string.Empty;
                RaiseFirmwareStateChanged();
            }
        }

        public string CurrentFirmwareVersion
        {
            get
            {
                return _cloudHubService.Value.CloudHubFirmwareVersion ?? "Unknown";
            }
        }

        public string TargetFirmwareVersion
        {
            get
            {
                // "Unknown" covers both no selection and a source without a version.
                return SelectedFirmwareSource?.FirmwareVersion ?? "Unknown";
            }
        }

        public bool? CloudHubHighSpeedEnabled
        {
            get => _cloudHubHighSpeedEnabled;
            set
            {
                // Only a real value change counts. Code-driven writes go through
                // SetCloudHubHighSpeedModeSelection and are not treated as user edits. The status
                // is blanked and then recomputed by RaiseHighSpeedModeStateChanged.
                if (SetProperty(ref _cloudHubHighSpeedEnabled, value))
                {
                    if (!_suppressHighSpeedModeSelectionChanged)
                    {
                        _cloudHubHighSpeedModeChangedByUser = true;
                    }

                    HighSpeedModeStatus = string.Empty;
                    RaiseHighSpeedModeStateChanged();
                }
            }
        }

        public bool CanApplyHighSpeedMode
        {
            get
            {
                // Every condition must hold. Example: device connected with a controller, mode
                // supported, no upgrade running and the toggle shows true from detection, but no
                // saved preference and no user edit: the result is false, so merely showing the
                // detected mode does not enable Apply.
                return _cloudHubService.Value.AnyDeviceConnected &&
                       _cloudHubService.Value.CloudHubDeviceController != null &&
                       _cloudHubService.Value.SupportsCloudHubHighSpeedMode &&
                       !_cloudHubUpgradeTracker.Upgrading &&
                       CloudHubHighSpeedEnabled.HasValue &&
                       (_hasSavedCloudHubHighSpeedModePreference || _cloudHubHighSpeedModeChangedByUser);
            }
        }

        public string DetectedUsbSpeed
        {
            get { return GetDetectedUsbSpeed(_cloudHubService.Value.ActiveIoTransportDescription); }
        }

        public string HighSpeedModeStatus
        {
            get => _highSpeedModeStatus;
            set => SetProperty(ref _highSpeedModeStatus, value);
        }

        public bool CanInstallFirmware
        {
            get
            {
                // An install needs an available source and no upgrade already tracked as running.
                return SelectedFirmwareSource?.IsAvailable == true && !_cloudHubUpgradeTracker.Upgrading;
            }
        }

        public string InstallStatus
        {
            get => _installStatus;
            set => SetProperty(ref _installStatus, value);
        }

        public ICommand InstallSelectedFirmwareCommand => _installSelectedFirmwareCommand;
        public ICommand ApplyHighSpeedModeCommand => _applyHighSpeedModeCommand;

        public override void OnLoaded()
        {
            base.OnLoaded();
            // Removing before adding keeps repeated loads from attaching the handler twice.
            _cloudHubService.Value.PropertyChanged -= OnCloudHubServicePropertyChanged;
            _cloudHubService.Value.PropertyChanged += OnCloudHubServicePropertyChanged;
            // The provider is refreshed first so its selection reflects current files. Writing the
            // field directly bypasses the setter, so the install status is not cleared here, and
            // the property change is raised below.
            _firmwareSourceProvider.Refresh();
            _selectedFirmwareSource = _firmwareSourceProvider.SelectedFirmwareSource;
            // Cleared before reselection so the device's detected mode can overwrite the toggle
            // when no preference is saved.
            _cloudHubHighSpeedModeChangedByUser = false;
            RefreshHighSpeedModeSelectionFromPreferenceOrDetection();

            // Reading Value resolves the manager from the container. The change is raised only
            // when it resolved to something.
            if (LoginDataManager.Value != null)
            {
                RaisePropertyChanged(nameof(LoginDataManager));
            }

            RaisePropertyChanged(nameof(FirmwareSources));
            RaisePropertyChanged(nameof(SelectedFirmwareSource));
            RaisePropertyChanged(nameof(CloudHubHighSpeedEnabled));
            RaiseFirmwareStateChanged();
        }

        public override bool OnUnloaded()
        {
            // Skips resolving the service just to unsubscribe when it was never created.
            if (_cloudHubService.IsValueCreated)
            {
                _cloudHubService.Value.PropertyChanged -= OnCloudHubServicePropertyChanged;
            }

            return base.OnUnloaded();
        }

        private async Task InstallSelectedFirmware()
        {
            Saved = SaveStatus.None;
            InstallStatus = string.Empty;

            // Rechecked at run time because the source or device can change after CanExecute was
            // last evaluated. These early exits happen before the try, so the finally block does
            // not raise state changes for them.
            if (SelectedFirmwareSource?.IsAvailable != true)
            {
                Saved = SaveStatus.Failed;
                InstallStatus = "Selected CloudHub firmware files are unavailable.";
                return;
            }

            var controller = _cloudHubService.Value.CloudHubDeviceController;
            if (controller == null)
            {
                Saved = SaveStatus.Failed;
                InstallStatus = "No CloudHub device is ready for firmware install.";
                return;
            }

            // The page's selection is pushed into the shared provider before the controller call
            // and rolled back on failure or exception. The provider therefore keeps the new source
            // only after a successful install.
            var previousFirmwareSource = _firmwareSourceProvider.SelectedFirmwareSource;
            var selectedFirmwareSource = SelectedFirmwareSource;

            try
            {
                _firmwareSourceProvider.SelectedFirmwareSource = selectedFirmwareSource;
                InstallStatus = "Starting CloudHub firmware install...";
                _logService.Kpi(
                    "User started CloudHub firmware install from settings. Source=" +
                    selectedFirmwareSource.DisplayName + ", Version=" + selectedFirmwareSource.FirmwareVersion);

                // A false result is reported as failed or cancelled and restores the provider's
                // previous source.
                var succeeded = await controller.UpgradeFirmwareFromViewModel();
                if (!succeeded)
                {
                    _firmwareSourceProvider.SelectedFirmwareSource = previousFirmwareSource;
                    Saved = SaveStatus.Failed;
                    InstallStatus = "CloudHub firmware install failed or was cancelled.";
                    return;
                }

                Saved = SaveStatus.Saved;
                InstallStatus = "CloudHub firmware install finished. Check notifications for status.";
                RaisePropertyChanged(nameof(CurrentFirmwareVersion));
            }
            catch (Exception ex)
            {
                _firmwareSourceProvider.SelectedFirmwareSource = previousFirmwareSource;
                _logService.Error(ex, "CloudHub firmware install from settings failed.");
                Saved = SaveStatus.Failed;
                InstallStatus = "CloudHub firmware install failed.";
            }
            finally
            {
                // Runs after success, failure or exception so that CanInstallFirmware and the
                // command refresh once the upgrade tracker may have changed.
                RaiseFirmwareStateChanged();
            }
        }

        /// <summary>
        /// Firmware changes can also affect speed-mode availability (the supported flag and upgrade
        /// state), so the speed-mode refresh is chained here.
        /// </summary>
        private void RaiseFirmwareStateChanged()
        {
            RaisePropertyChanged(nameof(CurrentFirmwareVersion));
            RaisePropertyChanged(nameof(TargetFirmwareVersion));
            RaisePropertyChanged(nameof(CanInstallFirmware));
            _installSelectedFirmwareCommand.RaiseCanExecuteChanged();
            RaiseHighSpeedModeStateChanged();
        }

        private void ApplyHighSpeedMode()
        {
            Saved = SaveStatus.None;

            // Checked in a different order from GetHighSpeedModeAvailabilityStatus. An unsupported
            // firmware is reported first, and only then device and controller.
            if (!_cloudHubService.Value.SupportsCloudHubHighSpeedMode)
            {
                HighSpeedModeStatus = GetUnsupportedFirmwareHighSpeedModeStatus();
                RaiseHighSpeedModeStateChanged();
                return;
            }

            if (!_cloudHubService.Value.AnyDeviceConnected)
            {
                HighSpeedModeStatus = NoDeviceHighSpeedModeStatus;
                RaiseHighSpeedModeStateChanged();
                return;
            }

            if (_cloudHubService.Value.CloudHubDeviceController == null)
            {
                HighSpeedModeStatus = NoControllerHighSpeedModeStatus;
                RaiseHighSpeedModeStateChanged();
                return;
            }

            var applicationSettingsCacheService = _applicationSettingsCacheService;
            // The nullable previous value is kept so either failure path can restore it exactly,
            // including "no preference".
            var previousPreference = applicationSettingsCacheService.CloudHubHighSpeedEnabled;
            var requestedPreference = CloudHubHighSpeedEnabled;

            if (!requestedPreference.HasValue)
            {
                HighSpeedModeStatus = SelectHighSpeedModeStatus;
                RaiseHighSpeedModeStateChanged();
                return;
            }

            // The preference is written and saved before the command is sent. A save failure
            // restores only the in-memory value, and a send failure restores it and saves again.
            applicationSettingsCacheService.CloudHubHighSpeedEnabled = requestedPreference.Value;

            if (!applicationSettingsCacheService.Save())
            {
                applicationSettingsCacheService.CloudHubHighSpeedEnabled = previousPreference;
                // Follows the restored value. For example, a previous value of null leaves this
                // false, so enabling Apply again depends on the user-change flag.
                _hasSavedCloudHubHighSpeedModePreference = previousPreference.HasValue;

                HighSpeedModeStatus = "Could not save CloudHub USB speed mode preference.";
                RaiseHighSpeedModeStateChanged();
                return;
            }

            if (!_cloudHubService.Value.ApplyCloudHubHighSpeedMode(requestedPreference.Value))
            {
                applicationSettingsCacheService.CloudHubHighSpeedEnabled = previousPreference;
                // The result of this rollback save is not checked.
                applicationSettingsCacheService.Save();
                _hasSavedCloudHubHighSpeedModePreference = previousPreference.HasValue;

                HighSpeedModeStatus = "CloudHub USB speed mode command could not be sent.";
                RaiseHighSpeedModeStateChanged();
                return;
            }

            // After success the saved flag alone keeps Apply enabled, so the user-change flag is
            // cleared.
            _hasSavedCloudHubHighSpeedModePreference = true;
            _cloudHubHighSpeedModeChangedByUser = false;
            HighSpeedModeStatus = requestedPreference.Value
                ? "High-speed mode requested. The CloudHub may briefly reconnect."
                : "Full-speed-only mode requested. The CloudHub may briefly reconnect.";
            RaiseHighSpeedModeStateChanged();
        }

        private void RaiseHighSpeedModeStateChanged()
        {
            // The status is recomputed before CanApplyHighSpeedMode is raised, so the view sees a
            // message that matches the command state.
            RefreshHighSpeedModeAvailabilityStatus();
            RaisePropertyChanged(nameof(CanApplyHighSpeedMode));
            RaisePropertyChanged(nameof(DetectedUsbSpeed));
            _applyHighSpeedModeCommand.RaiseCanExecuteChanged();
        }

        private void OnCloudHubServicePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only these service properties trigger a refresh. Other property changes from the
            // service are ignored.
            if (e.PropertyName == nameof(ICloudHubService.CloudHubFirmwareVersion) ||
                e.PropertyName == nameof(ICloudHubService.AnyDeviceConnected) ||
                e.PropertyName == nameof(ICloudHubService.ActiveIoTransportDescription) ||
                e.PropertyName == nameof(ICloudHubService.CurrentCloudHubHighSpeedMode) ||
                e.PropertyName == nameof(ICloudHubService.SupportsCloudHubHighSpeedMode))
            {
                RefreshHighSpeedModeSelectionFromPreferenceOrDetection();
                RaiseFirmwareStateChanged();
            }
        }

        /// <summary>
        /// Precedence is saved preference, then an unsaved user edit, then the detected mode.
        /// Example: no saved value, the user set true and the device reports false, so the toggle
        /// stays true.
        /// </summary>
        private void RefreshHighSpeedModeSelectionFromPreferenceOrDetection()
        {
            var savedPreference = _applicationSettingsCacheService.CloudHubHighSpeedEnabled;
            _hasSavedCloudHubHighSpeedModePreference = savedPreference.HasValue;

            if (savedPreference.HasValue)
            {
                SetCloudHubHighSpeedModeSelection(savedPreference.Value);
                _cloudHubHighSpeedModeChangedByUser = false;
                return;
            }

            if (_cloudHubHighSpeedModeChangedByUser)
            {
                return;
            }

            // The detected mode may be null, which clears the toggle and leads to the "select a
            // mode" message.
            SetCloudHubHighSpeedModeSelection(_cloudHubService.Value.CurrentCloudHubHighSpeedMode);
            _cloudHubHighSpeedModeChangedByUser = false;
        }

        private void SetCloudHubHighSpeedModeSelection(bool? value)
        {
            // The try/finally clears the suppression flag even if the setter or a change handler
            // throws.
            _suppressHighSpeedModeSelectionChanged = true;
            try
            {
                CloudHubHighSpeedEnabled = value;
            }
            finally
            {
                _suppressHighSpeedModeSelectionChanged = false;
            }
        }

        /// <summary>
        /// Maps a transport description to a display label by case-insensitive substring match,
        /// checking hub speeds first, then bulk speeds, then HID. Example: "...CloudHub hub
        /// speed=High..." gives "CloudHub hub: high-speed". An empty or whitespace description
        /// gives "Not connected". Non-empty text matching none of the patterns is returned
        /// unchanged.
        /// </summary>
        private static string GetDetectedUsbSpeed(string transportDescription)
        {
            if (string.IsNullOrWhiteSpace(transportDescription))
            {
                return "Not connected";
            }

            if (transportDescription.IndexOf("CloudHub hub speed=SuperPlus", StringComparison.OrdinalIgnoreCase) >= 0 ||
                transportDescription.IndexOf("CloudHub hub speed=Super", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return "CloudHub hub: super-speed or higher";
            }

            if (transportDescription.IndexOf("CloudHub hub speed=High", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return "CloudHub hub: high-speed";
            }

            if (transportDescription.IndexOf("CloudHub hub speed=Full", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return "CloudHub hub: full-speed";
            }

            if (transportDescription.IndexOf("CloudHub hub speed=Low", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return "CloudHub hub: low-speed";
            }

            if (transportDescription.IndexOf("CloudHub hub speed=Unknown", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return "CloudHub hub: speed unavailable";
            }

            // All three bulk patterns map to the same full-speed label.
            if (transportDescription.IndexOf("Bulk speed=FullOrLow", StringComparison.OrdinalIgnoreCase) >= 0 ||
                transportDescription.IndexOf("Bulk speed=Full", StringComparison.OrdinalIgnoreCase) >= 0 ||
                transportDescription.IndexOf("Bulk speed=Low", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return "Bulk interface: full-speed";
            }

            if (transportDescription.IndexOf("HID", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return "Legacy HID transport";
            }

            return transportDescription;
        }

        /// <summary>
        /// An availability message always replaces the current status. When none applies, only a
        /// previous availability message is cleared, so results like "High-speed mode requested..."
        /// stay visible after the follow-up refresh.
        /// </summary>
        private void RefreshHighSpeedModeAvailabilityStatus()
        {
            var statusMessage = GetHighSpeedModeAvailabilityStatus();
            if (!string.IsNullOrEmpty(statusMessage))
            {
                HighSpeedModeStatus = statusMessage;
                return;
            }

            if (IsAvailabilityStatus(HighSpeedModeStatus))
            {
                HighSpeedModeStatus = string.Empty;
            }
        }

        /// <summary>
        /// The first failing check wins: support, upgrade, device, controller, toggle value, then
        /// whether the toggle reflects a saved or user-set choice. An empty result means Apply is
        /// usable.
        /// </summary>
        private string GetHighSpeedModeAvailabilityStatus()
        {
            if (!_cloudHubService.Value.SupportsCloudHubHighSpeedMode)
            {
                return GetUnsupportedFirmwareHighSpeedModeStatus();
            }

            if (_cloudHubUpgradeTracker.Upgrading)
            {
                return UpgradeInProgressHighSpeedModeStatus;
            }

            if (!_cloudHubService.Value.AnyDeviceConnected)
            {
                return NoDeviceHighSpeedModeStatus;
            }

            if (_cloudHubService.Value.CloudHubDeviceController == null)
            {
                return NoControllerHighSpeedModeStatus;
            }

            if (!CloudHubHighSpeedEnabled.HasValue)
            {
                return SelectHighSpeedModeStatus;
            }

            if (_hasSavedCloudHubHighSpeedModePreference || _cloudHubHighSpeedModeChangedByUser)
            {
                return string.Empty;
            }

            return ChangeHighSpeedModeStatus;
        }

        /// <summary>
        /// Ordinal comparison against all six availability messages, including the
        /// unsupported-firmware text built by GetUnsupportedFirmwareHighSpeedModeStatus.
        /// </summary>
        private static bool IsAvailabilityStatus(string status)
        {
            return string.Equals(status, GetUnsupportedFirmwareHighSpeedModeStatus(), StringComparison.Ordinal) ||
                   string.Equals(status, NoDeviceHighSpeedModeStatus, StringComparison.Ordinal) ||
                   string.Equals(status, NoControllerHighSpeedModeStatus, StringComparison.Ordinal) ||
                   string.Equals(status, UpgradeInProgressHighSpeedModeStatus, StringComparison.Ordinal) ||
                   string.Equals(status, SelectHighSpeedModeStatus, StringComparison.Ordinal) ||
                   string.Equals(status, ChangeHighSpeedModeStatus, StringComparison.Ordinal);
        }

        private static string GetUnsupportedFirmwareHighSpeedModeStatus()
        {
            return "CloudHub firmware 0.0.37.2 or newer is required.";
        }
    }
}
