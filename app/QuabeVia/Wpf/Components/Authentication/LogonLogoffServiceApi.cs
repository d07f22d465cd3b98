/*
 * Implements the hooks the login flow calls into the WPF layer, turning enum values into calls on
 * injected services and view models. SpInitiatedLoginStep runs an SP-initiated login step, and
 * ShowView either navigates MainRegion or opens a child window. The paired
 * LoginService/LogOffService and LoginView/LogOffView switches fan out to each component's logon
 * or logoff hook. The remaining members delegate directly: directory start and stop, version
 * management, the autostart registry, pending connections, main view logoff, the compliance wait
 * and application exit. No state is held beyond the readonly injected references, so the order of
 * calls is up to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using C9Logging.Contracts;
using DrameNix.Common;
using DrameNix.Common.CallWell;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.AutoUpdate;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.WebView2;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.EnhancedDirectory;
using DrameNix.Common.Events;
using DrameNix.Common.Wpf.Controls.RecordingIndicator;
using QuabeVia.Components.Authentication;
using QuabeVia.Components.Authentication.LoginServices;
using QuabeVia.Components.Authentication.LoginServices.Context;
using QuabeVia.Components.Authentication.LoginServices.LoginSteps;
using QuabeVia.Components.CallHistory;
using QuabeVia.Components.Community;
using QuabeVia.Components.Community.ConnectionInvite;
using QuabeVia.Components.DialBoard;
using QuabeVia.Components.GlobalSearch;
using QuabeVia.Components.NamedPipeManager;
using QuabeVia.Components.RequestInvitation;
using QuabeVia.Components.ToastNotifications;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using InitializedLoginState = QuabeVia.Components.Authentication.InitializedLoginState;
using QuabeVia.Components.Authentication.SAMLSso;
using DrameNix.Common.Models.Groups;
using DrameNix.Common.Community;
using C9CallTypes.Pbx.Wpf.Settings;
using C9CallTypes.CloudDialTone.Wpf.Settings;
using C9CallTypes.Group.Wpf.Settings;

namespace QuabeVia.Wpf.Components.Authentication
{

	public class LogonLogoffServiceApi : ILogonLogoffServiceApi
	{
		/// <summary>
		/// Set once in the constructor; the switch and delegating methods forward to these, while
		/// SpInitiatedLoginStep receives its collaborators as parameters instead.
		/// </summary>
		private readonly IEventAggregator _eventAggregator;
		private readonly IRegionManager _regionManager;
		private readonly IAssemblyService _assemblyService;
		private readonly IShellVisibilityService _shellVisibilityService;
		private readonly IToastNotificationsManager _toastNotificationsManager;
		private readonly ITraderDialPadService _traderDialPadService;
		private readonly IButtonDisplayService _buttonDisplayService;
		private readonly IButtonConnectionManager _buttonConnectionManager;
		private readonly INamedPipeManager _namedPipeManager;
		private readonly IUpdateService _updateService;
		private readonly IDirectoryService _directoryService;
		private readonly IEnhancedDirectoryContainer _enhancedDirectoryContainer;
		private readonly IMainViewModel _mainViewModel;
		private readonly IClickToCallSettingsViewModel _clickToCallSettingsViewModel;
		private readonly ICloudDialtoneSettingsViewModel _cloudDialtoneSettingsViewModel;
		private readonly IShellViewModel _shellViewModel;
		private readonly IGlobalSearchViewModel _globalSearchViewModel;
		private readonly ICallHistoryViewModel _callHistoryViewModel;
		private readonly IGroupsViewModel _groupsViewModel;
		private readonly ICreateConnectionViewModel _createConnectionViewModel;
		private readonly IExitComplianceProgressViewModel _exitComplianceProgressViewModel;

		// constructor
		public LogonLogoffServiceApi(
			IEventAggregator eventAggregator,
			IRegionManager regionManager,
			IAssemblyService assemblyService,
			IShellVisibilityService shellVisibilityService,
			IToastNotificationsManager toastNotificationsManager,
			ITraderDialPadService traderDialPadService,
			IButtonDisplayService buttonDisplayService,
			IButtonConnectionManager buttonConnectionManager,
			INamedPipeManager namedPipeManager,
			IUpdateService updateService,
			IDirectoryService directoryService,
			IEnhancedDirectoryContainer enhancedDirectoryContainer,
			IMainViewModel mainViewModel,
			IClickToCallSettingsViewModel clickToCallSettingsViewModel,
			ICloudDialtoneSettingsViewModel cloudDialtoneSettingsViewModel,
            IShellViewModel shellViewModel,
            IGlobalSearchViewModel globalSearchViewModel,
            ICallHistoryViewModel callHistoryViewModel,
            IGroupsViewModel groupsViewModel,
            ICreateConnectionViewModel createConnectionViewModel,
            IExitComplianceProgressViewModel exitComplianceProgressViewModel)
		{
			// Plain assignments with no null checks, so a missing dependency only surfaces when a
			// method that uses it is called.
			_eventAggregator = eventAggregator;
			_regionManager = regionManager;
			_assemblyService = assemblyService;
			_shellVisibilityService = shellVisibilityService;
			_toastNotificationsManager = toastNotificationsManager;
			_traderDialPadService = traderDialPadService;
			_buttonDisplayService = buttonDisplayService;
			_buttonConnectionManager = buttonConnectionManager;
			_namedPipeManager = namedPipeManager;
			_updateService = updateService;
			_directoryService = directoryService;
			_enhancedDirectoryContainer = enhancedDirectoryContainer;
			_mainViewModel = mainViewModel;
			_clickToCallSettingsViewModel = clickToCallSettingsViewModel;
			_cloudDialtoneSettingsViewModel = cloudDialtoneSettingsViewModel;
            _shellViewModel = shellViewModel;
            _globalSearchViewModel = globalSearchViewModel;
            _callHistoryViewModel = callHistoryViewModel;
            _groupsViewModel = groupsViewModel;
            _createConnectionViewModel = createConnectionViewModel;
            _exitComplianceProgressViewModel = exitComplianceProgressViewModel;
        }

		/// <summary>
		/// Builds a new login step on each call and awaits it with a timeout that depends on the
		/// login type. WithIwa gets the IWA step with 60 seconds, and every other
		/// InitializedLoginState value falls to the IdP step with 300 seconds. The cancellation
		/// token source and context publisher pass through unchanged, and the step's string result
		/// is returned as is.
		/// </summary>
		public async Task<LoginStepResult<string>> SpInitiatedLoginStep(InitializedLoginState loginType,
			System.Threading.CancellationTokenSource cancellationTokenSource,
			ILogService logService,
			IApplicationSettingsCacheService applicationSettingsCacheService,
			IConnectionProvider connectionProvider,
			ITaskFactory taskFactory,
			IContainerProvider containerProvider,
			ILoginStateContextPublisher loginStateContextPublisher)
		{
			if (loginType == InitializedLoginState.WithIwa)
			{
                var step = new SpInitiatedWithIwaLoginStep(logService, applicationSettingsCacheService, connectionProvider, taskFactory, containerProvider);
				return await step.StartAsync<string>(false, TimeSpan.FromSeconds(60), loginStateContextPublisher, cancellationTokenSource);  
			}
            else
            {
                var step = new SpInitiatedWithIdpLoginStep(logService, applicationSettingsCacheService, connectionProvider, taskFactory, containerProvider);
                return await step.StartAsync<string>(false, TimeSpan.FromSeconds(300), loginStateContextPublisher, cancellationTokenSource);
            }
		}

        /// <summary>
        /// Reports whether the WebView2 runtime is installed and discards the out value that
        /// WebView2Check also returns.
        /// </summary>
        public bool CanLaunchBrowser()
        {
            return WebView2Check.IsWebView2RuntimeInstalled(out _);
		}

		/// <summary>
		/// Shows the screen for a login stage. Each navigation target is a relative URI built with
		/// nameof from the view's type name, matching the name that RegisterForNavigation gives it,
		/// so renaming a view class keeps both sides in step. ForgotPassword is published as a type
		/// on the OpenChildWindow event instead, and any value outside the five handled ones throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public void ShowView(UiViewsAtLogOn viewAtLogOn)
		{
			switch (viewAtLogOn)
			{
				case UiViewsAtLogOn.MainView:
					_regionManager.RequestNavigate(RegionName.MainRegion, new Uri(nameof(MainView), UriKind.Relative));
					break;
                case UiViewsAtLogOn.ForgotPassword:
                    _eventAggregator.GetEvent<OpenChildWindow>().Publish(typeof(ForgotPassword));
                    break;
                case UiViewsAtLogOn.ChangeNeighborSettings:
					_regionManager.RequestNavigate(
						RegionName.MainRegion,
						new Uri(nameof(ChangeNeighborSetting), UriKind.Relative));
					break;
                case UiViewsAtLogOn.ChangePassword:
					_regionManager.RequestNavigate(
						RegionName.MainRegion,
						new Uri(nameof(ChangePassword), UriKind.Relative));
					break;
				case UiViewsAtLogOn.SetTouchSetting:
					_regionManager.RequestNavigate(
						RegionName.MainRegion,
						new Uri(nameof(SetTouchSettingView), UriKind.Relative));
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(viewAtLogOn), viewAtLogOn, null);
			}
		}

		/// <summary>
		/// Returns the directory service's initialization task without awaiting it, so failures
		/// reach whoever awaits the returned task.
		/// </summary>
		public Task InitEnhancedDirectory(IUserInfo userInfo)
		{
			return _directoryService.Initialize(userInfo);
		}

		/// <summary>
		/// Undoes InitEnhancedDirectory in this order: first the directory service's logoff hook
		/// runs, then the enhanced directory container is stopped.
		/// </summary>
		public void UnInitEnhancedDirectory()
		{
			_directoryService.OnLogOff();
            _enhancedDirectoryContainer.Stop();
		}

		/// <summary>
		/// Runs the logon hook of one UI service. Only ShellVisibilityService, ButtonDisplayService
		/// and NamedPipeService have logon work. ToastNotificationManager, DialPadService and
		/// ButtonConnectionManager are accepted as no-ops, so every value LogOffService handles is
		/// also accepted here, and an undeclared value throws.
		/// </summary>
		public void LoginService(UiServicesWithLogOnLogOff service)
		{
			switch (service)
			{
				case UiServicesWithLogOnLogOff.ShellVisibilityService:
					_shellVisibilityService.OnLoginCompleted();
					break;
				case UiServicesWithLogOnLogOff.ButtonDisplayService:
					_buttonDisplayService.OnLogOn();
					break;
				case UiServicesWithLogOnLogOff.NamedPipeService:
					_namedPipeManager.Start();
					break;
				case UiServicesWithLogOnLogOff.ToastNotificationManager:
				case UiServicesWithLogOnLogOff.DialPadService:
				case UiServicesWithLogOnLogOff.ButtonConnectionManager:
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(service), service, null);
			}
		}

		/// <summary>
		/// Mirror of LoginService with the opposite split: ButtonDisplayService is the no-op here,
		/// while toast notifications, the dial pad and the button connection manager have logoff
		/// work only. NamedPipeService pairs Start in LoginService with Stop here.
		/// </summary>
		public void LogOffService(UiServicesWithLogOnLogOff service)
		{
			switch (service)
			{
				case UiServicesWithLogOnLogOff.ShellVisibilityService:
					_shellVisibilityService.OnLogOff();
					break;
				case UiServicesWithLogOnLogOff.ToastNotificationManager:
					_toastNotificationsManager.OnLogoff();
					break;
				case UiServicesWithLogOnLogOff.DialPadService:
					_traderDialPadService.Close();
					break;
				case UiServicesWithLogOnLogOff.NamedPipeService:
					_namedPipeManager.Stop();
					break;
				case UiServicesWithLogOnLogOff.ButtonConnectionManager:
					_buttonConnectionManager.LogOff();
					break;
				case UiServicesWithLogOnLogOff.ButtonDisplayService:
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(service), service, null);
			}
		}

		/// <summary>
		/// Only the click-to-call and cloud dial tone settings view models have a login hook; the
		/// other five listed values are no-ops, and any other value throws.
		/// </summary>
		public void LoginView(UiViewsWithLogOnLogOff view)
		{
			switch (view)
			{
				case UiViewsWithLogOnLogOff.ClickToCallSettings:
					_clickToCallSettingsViewModel.OnLogin();
					break;
				case UiViewsWithLogOnLogOff.CloudDialToneSettings:
					_cloudDialtoneSettingsViewModel.OnLogin();
					break;
				case UiViewsWithLogOnLogOff.ShellViewModel:
				case UiViewsWithLogOnLogOff.GlobalSearch:
				case UiViewsWithLogOnLogOff.CallHistory:
				case UiViewsWithLogOnLogOff.Groups:
				case UiViewsWithLogOnLogOff.CreateConnections:
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(view), view, null);
			}
		}

		/// <summary>
		/// Every value handled here maps to its view model's logoff hook, including the five that
		/// LoginView ignores, and an unhandled value throws.
		/// </summary>
		public void LogOffView(UiViewsWithLogOnLogOff view)
		{
			switch (view)
			{
				case UiViewsWithLogOnLogOff.ClickToCallSettings:
					_clickToCallSettingsViewModel.OnLogoff();
					break;
				case UiViewsWithLogOnLogOff.CloudDialToneSettings:
					_cloudDialtoneSettingsViewModel.OnLogoff();
					break;
				case UiViewsWithLogOnLogOff.ShellViewModel:
					_shellViewModel.OnLogOff();
					break;
				case UiViewsWithLogOnLogOff.GlobalSearch:
					_globalSearchViewModel.OnLogOff();
					break;
				case UiViewsWithLogOnLogOff.CallHistory:
					_callHistoryViewModel.OnLogOff();
					break;
				case UiViewsWithLogOnLogOff.Groups:
					_groupsViewModel.OnLogOff();
					break;
				case UiViewsWithLogOnLogOff.CreateConnections:
					_createConnectionViewModel.OnLogOff();
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(view), view, null);
			}
		}

		/// <summary>
		/// Passes the update service's boolean result through; this wrapper adds no handling, so
		/// exceptions from the update service reach the caller.
		/// </summary>
		public async Task<bool> StartVersionManagementAsync(string version)
		{
            return await _updateService.StartVersionManagement(version);
		}

		/// <summary>
		/// Maps the autostart type to the boolean that RegistrySettings takes: true only for
		/// UiAutoStartType.CU and false for any other value. The location comes from the assembly
		/// service.
		/// </summary>
		public void UpdateAutoStart(bool autoStart, UiAutoStartType type)
		{
			RegistrySettings.UpdateAutoStart(autoStart, type == UiAutoStartType.CU, _assemblyService.GetLocation());
		}

		/// <summary>
		/// Wraps each pending firm connection, after Map(), in a new ConnectionViewModel and passes
		/// them to AddRange on the manager's startup list; duplicates are not filtered here. An
		/// empty sequence adds nothing, and a null sequence makes Select throw
		/// ArgumentNullException.
		/// </summary>
		public void UpdatePendingConnections(IEnumerable<FirmConnectionsWithGroups> pendingConnections)
		{
			_buttonConnectionManager.StartupPendingConnections.AddRange(
				pendingConnections.Select(connection => new ConnectionViewModel(connection.Map())));
		}

		/// <summary>
		/// Hands back the main view model's logoff task without awaiting it; its result is a
		/// TaskCompletionSource rather than a plain value, and completing it is up to the main view
		/// model.
		/// </summary>
		public Task<TaskCompletionSource<object>> LogOffMainView()
		{
			return _mainViewModel.OnLogOff();
		}

		/// <summary>
		/// The finalize call is made before the progress task is requested; swapping the two lines
		/// would return a task obtained before finalization was requested.
		/// </summary>
		public Task WaitForComplianceView()
		{
			_exitComplianceProgressViewModel.FinalizeRecordingFilesForProgressView();
			return _exitComplianceProgressViewModel.ComplianceProgressViewTask();
		}

		/// <summary>
		/// Awaits the shell visibility service's application exit for the given exit source, so its
		/// exceptions surface to the caller of ExitAsync.
		/// </summary>
		public async Task ExitAsync(ExitFrom exitFrom)
		{
			await _shellVisibilityService.ExitApplicationAsync(exitFrom);
		}
	}
}
