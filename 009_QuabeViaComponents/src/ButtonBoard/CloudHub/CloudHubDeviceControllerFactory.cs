/*
 * Builds the controller that drives the CloudHub button board and initializes it before returning
 * it. The controller is either an RPC-based one or the direct one. The factory receives one
 * instance of each service through its constructor and passes those same instances to every
 * controller it creates, so controllers built by one factory share them. GenerateDeviceController
 * reloads the application settings cache first, because the choice reads the cached UseUsbRedirect
 * flag. It then constructs the chosen controller and calls Init with the given CloudHub service
 * before returning it.
 */
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Contracts;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.DispatcherProvider;
using Prism.Events;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.CloudHub;
using QuabeVia.Components.Settings.CloudHub;
using QuabeVia.Components.Settings.FunctionKeys;
using DrameNix.Common.Models;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Components.UserPreferences;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    public class CloudHubDeviceControllerFactory : ICloudHubDeviceControllerFactory
    {
        private readonly ILogService _logService;
        private readonly IGatewayService _gatewayService;
        private readonly ITaskFactory _taskFactory;
        private readonly IEventAggregator _eventAggregator;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        private readonly INotificationService _notificationService;
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly ICloudHubSettingsService _cloudHubSettingsService;
        private readonly ICloudHubDeviceService _cloudHubDeviceService;
        private readonly ICloudHubUpgradeTracker _cloudhubUpgradeTracker;
        private readonly ICloudHubVersionMismatchSettingsViewModel _cloudHubVersionMismatchSettingsViewModel;
        private readonly ICloudHubSettingsViewModel _viewModel;
        private readonly IFunctionKeySettingsViewModel _fkeyViewModel;
        private readonly IApplicationParameters _applicationParameters;
        private readonly ISystemIOService _ioService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IVdiModeService _vdiModeService;

        /// <summary>
        /// The constructor only stores its arguments and checks none for null, so a null dependency
        /// only surfaces when a controller later uses it.
        /// </summary>
        public CloudHubDeviceControllerFactory(ILogService logService,
            IGatewayService gatewayService,
            ITaskFactory taskFactory,
            IEventAggregator eventAggregator,
            IApplicationSettingsCacheService applicationSettings,
            INotificationService notificationService,
            IDispatcherProvider dispatcherProvider,
            ICloudHubSettingsService cloudHubSettingsService,
            ICloudHubDeviceService cloudHubDeviceService,
            ICloudHubUpgradeTracker cloudhubUpgradeTracker,
            ICloudHubVersionMismatchSettingsViewModel cloudHubVersionMismatchSettingsViewModel,
            ICloudHubSettingsViewModel viewModel,
            IFunctionKeySettingsViewModel fkeyViewModel,
            IApplicationParameters applicationParameters,
            ISystemIOService ioService,
            IUserPreferenceCacheService userPreferenceCacheService,
            IVdiModeService vdiModeService)
        {
            _logService = logService;
            _gatewayService = gatewayService;
            _taskFactory = taskFactory;
            _eventAggregator = eventAggregator;
            _applicationSettingsCacheService = applicationSettings;
            _notificationService = notificationService;
            _dispatcherProvider = dispatcherProvider;
            _cloudHubSettingsService = cloudHubSettingsService;
            _cloudHubDeviceService = cloudHubDeviceService;
            _cloudhubUpgradeTracker = cloudhubUpgradeTracker;
            _cloudHubVersionMismatchSettingsViewModel = cloudHubVersionMismatchSettingsViewModel;
            _viewModel = viewModel;
            _fkeyViewModel = fkeyViewModel;
            _applicationParameters = applicationParameters;
            _ioService = ioService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _vdiModeService = vdiModeService;
        }

        public ICloudHubUpgradeableDeviceController GenerateDeviceController(ICloudHubService cloudHubService)
        {
            // The settings are reloaded before UseUsbRedirect is read, so the choice below does
            // not rest on whatever the cache held before this call.
            _applicationSettingsCacheService.Load();

            // The RPC controller is chosen only when the VDI mode is Citrix and USB redirection is
            // off. Example: Citrix with UseUsbRedirect false gives CloudHubRpcDeviceController,
            // while Citrix with it true, or any other VDI mode, gives CloudHubDeviceController.
            if (_vdiModeService.VdiMode == VdiMode.Citrix &&
                !_applicationSettingsCacheService.UseUsbRedirect)
            {
                // This constructor takes the dispatcher provider before the notification service,
                // the reverse of the direct controller below, so keep each argument list matched
                // to its own constructor when editing.
                var cloudHubDeviceController = new CloudHubRpcDeviceController(_logService,
                    _gatewayService,
                    _taskFactory,
                    _eventAggregator,
                    _applicationSettingsCacheService,
                    _dispatcherProvider,
                    _notificationService,
                    _cloudHubSettingsService,
                    _cloudHubDeviceService,
                    _cloudhubUpgradeTracker,
                    _cloudHubVersionMismatchSettingsViewModel,
                    _viewModel,
                    _fkeyViewModel,
                    _applicationParameters,
                    _ioService,
                    _userPreferenceCacheService,
                    _vdiModeService);

                // Init is called with the caller's service before the controller is returned, so
                // callers receive a controller that is already attached to that service.
                cloudHubDeviceController.Init(cloudHubService);
                return cloudHubDeviceController;
            }

            // This is the default path for every case the Citrix check above does not catch.
            var deviceController = new CloudHubDeviceController(_logService,
                _gatewayService,
                _taskFactory,
                _eventAggregator,
                _applicationSettingsCacheService,
                _notificationService,
                _dispatcherProvider,
                _cloudHubSettingsService,
                _cloudHubDeviceService,
                _cloudhubUpgradeTracker,
                _cloudHubVersionMismatchSettingsViewModel,
                _viewModel,
                _fkeyViewModel,
                _applicationParameters,
                _ioService,
                _userPreferenceCacheService,
                _vdiModeService);

            // Like the RPC branch, this initializes the controller with the given service before
            // handing it back.
            deviceController.Init(cloudHubService);
            return deviceController;
        }
    }
}
