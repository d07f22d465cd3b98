/*
 * Builds and initializes the device controller that a CloudHub service uses to reach its hardware.
 * The factory is given every shared service once and passes those same instances on to whichever
 * controller it creates, so the controllers receive their dependencies from here.
 * GenerateDeviceController reloads application settings and then chooses between
 * CloudHubRpcDeviceController and CloudHubDeviceController, based on the VDI mode and the USB
 * redirect setting. It calls Init with the given service before handing the controller back.
 */
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Audio;
using C9CloudHub.Contracts.Device;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Models;
using Prism.Events;

namespace C9CloudHub.Device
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
		private readonly ICloudHubStatusService _cloudHubStatusService;
		private readonly IApplicationParameters _applicationParameters;
		private readonly ISystemIOService _ioService;
		private readonly ISystemUsbService _systemUsbService;
		private readonly IUserPreferenceCacheService _userPreferenceCacheService;
		private readonly IVdiModeService _vdiModeService;
		private readonly IUsbChildDeviceChecker _usbChildDeviceChecker;
		private readonly ICloudHubFirmwareSourceProvider _firmwareSourceProvider;

		/// <summary>
		/// Only stores the dependencies. Nothing is validated, loaded or started here, so building
		/// the factory has no side effects.
		/// </summary>
		public CloudHubDeviceControllerFactory(ILogService logService, IGatewayService gatewayService,
			ITaskFactory taskFactory, IEventAggregator eventAggregator,
			IApplicationSettingsCacheService applicationSettings,
			INotificationService notificationService,
			IDispatcherProvider dispatcherProvider,
			ICloudHubSettingsService cloudHubSettingsService,
			ICloudHubDeviceService cloudHubDeviceService,
			ICloudHubUpgradeTracker cloudhubUpgradeTracker,
			ICloudHubStatusService cloudHubStatusService,
			IApplicationParameters applicationParameters, ISystemIOService ioService,
			ISystemUsbService systemUsbService, IUserPreferenceCacheService userPreferenceCacheService,
			ICloudHubFirmwareSourceProvider firmwareSourceProvider,
			IVdiModeService vdiModeService,
			IUsbChildDeviceChecker usbChildDeviceChecker)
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
			_cloudHubStatusService = cloudHubStatusService;
			_applicationParameters = applicationParameters;
			_ioService = ioService;
			_systemUsbService = systemUsbService;
			_userPreferenceCacheService = userPreferenceCacheService;
			_firmwareSourceProvider = firmwareSourceProvider;
			_vdiModeService = vdiModeService;
			_usbChildDeviceChecker = usbChildDeviceChecker;
		}

		/// <summary>
		/// Builds a new controller on every call, with nothing cached, and returns it already
		/// initialized with cloudHubService, so callers can use it at once.
		/// </summary>
		public ICloudHubUpgradeableDeviceController GenerateDeviceController(ICloudHubService cloudHubService)
		{
			// Loads the settings first so that the UseUsbRedirect test below reads freshly loaded
			// values.
			_applicationSettingsCacheService.Load();

			// Only a ServerApp VDI session with USB redirect turned off takes the RPC branch. Any
			// other VDI mode, or ServerApp with UseUsbRedirect set to true, gets the local USB
			// controller.
			if (_vdiModeService.VdiMode == VdiMode.ServerApp &&
			    !_applicationSettingsCacheService.UseUsbRedirect)
			{
				// The RPC controller is the only one not given the system USB service. Every other
				// dependency is the same instance that the local controller receives.
				var controller = new CloudHubRpcDeviceController(
					_logService,
					_gatewayService,
					_taskFactory,
					_eventAggregator,
					_applicationSettingsCacheService,
					_dispatcherProvider,
					_notificationService,
					_cloudHubSettingsService,
					_cloudHubDeviceService,
					_cloudhubUpgradeTracker,
					_cloudHubStatusService,
					_firmwareSourceProvider,
					_applicationParameters,
					_ioService,
					_userPreferenceCacheService,
					_vdiModeService,
					_usbChildDeviceChecker);
				controller.Init(cloudHubService);
				return controller;
			}
			else
			{
				var controller = new CloudHubDeviceController(
					_logService,
					_gatewayService,
					_taskFactory,
					_eventAggregator,
					_applicationSettingsCacheService,
					_notificationService,
					_dispatcherProvider,
					_cloudHubSettingsService,
					_cloudHubDeviceService,
					_cloudhubUpgradeTracker,
					_cloudHubStatusService,
					_firmwareSourceProvider,
					_applicationParameters,
					_ioService,
					_systemUsbService,
					_userPreferenceCacheService,
					_vdiModeService,
					_usbChildDeviceChecker);
				controller.Init(cloudHubService);
				return controller;
			}
		}
	}
}
