/*
 * Backs the application settings page. When shown, it loads switch values from the
 * application-settings cache and the user-preference cache. Whenever a persisted switch changes
 * while the page is selected, it writes the values back. Each persisted setter calls Save, which
 * serializes the [DataMember] properties to JSON and runs SavePrefs. Changes that arrive during a
 * save in flight are merged into one follow-up save, and a failed save restores the last saved
 * JSON through RollbackState. The class also exposes version strings, help, email and log
 * commands, a flex-mode toggle, a feature-tour launcher and a global record-all toggle.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using C9ButtonBoard.Contracts;
using C9RemoteContracts.Model;
using ConnectionState = C9RemoteContracts.Model.ConnectionState;
using DrameNix.Common;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Config;
using DrameNix.Common.Controls;
using DrameNix.Common.Controls.Notification;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Events;
using DrameNix.Common.Extensions;
using DrameNix.Common.PartialSave;
using DrameNix.Common.Pbx.Models;
using DrameNix.Contracts;
using DalbeDex.Common.Components.CallManager;
using DalbeDex.Common.Components.Services.SipServices;
using C9Theme;
using QuabeVia.Components.Cdt;
using QuabeVia.Components.FeatureAnnouncement;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Events;
using C9Logging.Contracts;

namespace QuabeVia.Components.Settings.Application
{
	/// <summary>
	/// With [DataContract], Json.NET serializes only members marked [DataMember]. That JSON is both
	/// the save snapshot and the rollback source, so a new persisted switch needs the attribute, a
	/// field read in RollbackState and a copy in SavePrefs.
	/// </summary>
	[DataContract]
	public class ApplicationViewModel : SelectableViewModelBase, IApplicationViewModel
	{
		private readonly ILogService _logService;
		private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
		private readonly IEventAggregator _eventAggregator;
		private readonly IDispatcherProvider _dispatcherProvider;
		private readonly IAppSettings _appSettings;
		private readonly IUserPreferenceCacheService _userPreferenceCacheService;
		private readonly IUserInfoCacheService _userInfoCacheService;
		private readonly IEnvironmentService _environmentService;
		private readonly IProcessorManager _processorManager;
		private readonly ICdtManager _cdtManager;
		private readonly IButtonStore _buttonStore;
		private readonly IGatewayService _gatewService;

		private bool _alwaysOnTop;
		private string _alwaysOnTopText;
		private bool _autoLogin;
		private bool _isAutoStartEnabled;
		private string _autoLoginText;
		private bool _autoStart;
		private string _autoStartText;
		private bool _isVoiceRecorded;
		private bool _isVoiceRecordingLocal;
		private string _voiceRecordingOption;
		/// <summary>
		/// Runs UpdateText whenever AutoStart, AutoLogin or AlwaysOnTop raises PropertyChanged,
		/// including the raises from RollbackState.
		/// </summary>
		private readonly PropertyChangeListener<ApplicationViewModel> _propertyChangeListener;
		private bool _c2CScreenOpen;
		private bool _isC2CEnabled;
		private bool _multiPressEnabled;
		private bool _isOutlookSearchEnabled;
		private bool _disableOnLockedScreen;
		private bool _saveDeviceEnabled;
		private string _sipStackVersion;
		private ConnectionState _cTIWebsocketConnectionState;
		private bool _enableRemoteActiveButtonFlashing;

		public ApplicationViewModel(ILogService logService, IEventAggregator eventAggregator, IDispatcherProvider dispatcherProvider, IApplicationSettingsCacheService applicationSettingsCacheService, IUserPreferenceCacheService userPreferenceCacheService, IUserInfoCacheService userInfoCacheService, IAppSettings appSettings, IProcessorManager processorManager, IEnvironmentService environmentService, ICloudHubService cloudHubService, IGatewayService gatewayService, IApplicationSizeService applicationService, IRecordingOnDemandService recordingOnDemandService, ICdtManager cdtManager, IButtonStore buttonStore ,IBusyLightService busyLightService, IFeatureAnnouncementService featureAnnouncementService,IButtonBoardService buttonBoardService)
		{
			_logService = logService;
			_eventAggregator = eventAggregator;
			_dispatcherProvider = dispatcherProvider;
			_applicationSettingsCacheService = applicationSettingsCacheService;
			_userPreferenceCacheService = userPreferenceCacheService;
			_userInfoCacheService = userInfoCacheService;
			_appSettings = appSettings;
			_processorManager = processorManager;
			_environmentService = environmentService;
			RecordingOnDemandService = recordingOnDemandService;
			_cdtManager = cdtManager;
			_buttonStore = buttonStore;
			FeatureAnnouncementService = featureAnnouncementService;
			HelpCommand = new DelegateCommand(OnHelpCenter);
			EmailCommand = new DelegateCommand(OnEmail);
			FetchThinClientLog = new DelegateCommand(OnFetchThinClientLog);
			_propertyChangeListener = new PropertyChangeListener<ApplicationViewModel>(this);
			_propertyChangeListener.Subscribe(nameof(AutoStart), _ => UpdateText());
			_propertyChangeListener.Subscribe(nameof(AutoLogin), _ => UpdateText());
			_propertyChangeListener.Subscribe(nameof(AlwaysOnTop), _ => UpdateText());
			// Takes the first AssemblyCopyrightAttribute of the executing assembly, so the
			// constructor expects that attribute, and the company attribute below, to be present.
			var assembly = Assembly.GetExecutingAssembly();
			var attributes = assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
			Copyright = ((AssemblyCopyrightAttribute)attributes[0]).Copyright;

			var companyAttributes = assembly.GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
			Company = ((AssemblyCompanyAttribute)companyAttributes[0]).Company;

			CloudHubService = cloudHubService;
			ButtonBoardService = buttonBoardService;
			BusyLightService = busyLightService;
			ApplicationService = applicationService;
			_gatewService = gatewayService;
			// Starts as Closed until something assigns CTIWebsocketConnectionState.
			_cTIWebsocketConnectionState = ConnectionState.Closed;

			// Saved goes to None and then to Success so the save indicator changes even though
			// nothing is persisted here. The log prints the negated current mode, which is the
			// value about to be set.
			ToggleFlexModeCommand = new DelegateCommand(() =>
			{
				Saved = SaveStatus.None;
				_logService.Info($"Flex mode toggled from settings, is flex mode = {!ApplicationService.IsCompactMode}");
				applicationService.IsCompactMode = !ApplicationService.IsCompactMode;
				Saved = SaveStatus.Success;
			});

			// CanExecute follows ValidFeatureAnnouncement. The window-open event is queued on the
			// dispatcher, so it publishes after Init returns and this command handler finishes.
			ShowFeatureTourCommand = new DelegateCommand(() =>
			{
				FeatureAnnouncementService.Init();
				_logService.Kpi($"Show Feature Tour Button Pressed");
				_dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
				{
					_eventAggregator.GetEvent<OpenChildWindow>()
						.Publish(typeof(FeatureAnnouncementView));
				}));
			}, () => FeatureAnnouncementService.ValidFeatureAnnouncement);

			// Reads the current global recording flag and pushes it to board buttons, then to
			// every appearance across all extensions, then to every speed dial. Buttons are
			// filtered with OfType, but appearances and speed dials are cast directly, so each of
			// them must implement IRecordingOnDemandAware or the loop throws.
			RecordEverythingToggleCommand = new DelegateCommand(() =>
			{
				_logService.Kpi($"Record All Calls: {(RecordingOnDemandService.RecordingOnDemandGlobalToggleEnabled ? "On" : "Off")}");
				foreach (var button in _buttonStore.Buttons.OfType<IRecordingOnDemandAware>())
				{
					button.RecordingOnDemandGlobalChanged(RecordingOnDemandService.RecordingOnDemandGlobalToggleEnabled);
				}
				foreach (var appearance in _cdtManager.Extensions.SelectMany(e => e.Appearances))
				{
					((IRecordingOnDemandAware)appearance).RecordingOnDemandGlobalChanged(RecordingOnDemandService.RecordingOnDemandGlobalToggleEnabled);
				}
				foreach (var speedDial in _cdtManager.SpeedDials)
				{
					((IRecordingOnDemandAware)speedDial).RecordingOnDemandGlobalChanged(RecordingOnDemandService.RecordingOnDemandGlobalToggleEnabled);
				}
			});
		}

		public ICommand ToggleFlexModeCommand { get; }
		public ICommand ShowFeatureTourCommand { get; }
		public ICommand RecordEverythingToggleCommand { get; }
		public ICloudHubService CloudHubService { get; }
		public IButtonBoardService ButtonBoardService { get; }
		public IBusyLightService BusyLightService { get; }
		public IRecordingOnDemandService RecordingOnDemandService { get; }
		public IFeatureAnnouncementService FeatureAnnouncementService { get; }
		public IApplicationSizeService ApplicationService { get; }

		/// <summary>
		/// Save runs only when the value actually changes and the page is Selected; assignments
		/// made while unselected just update the field and notify bindings.
		/// </summary>
		[DataMember]
		public bool AutoLogin
		{
			get => _autoLogin;
			set
			{
				if (SetProperty(ref _autoLogin, value) && Selected)
				{
					Save();
				}
			}
		}

		public string AutoLoginText
		{
			get => _autoLoginText;
			set => SetProperty(ref _autoLoginText, value);
		}

		public bool IsAutoStartEnabled
		{
			get => _isAutoStartEnabled;
			set => SetProperty(ref _isAutoStartEnabled, value);
		}

		[DataMember]
		public bool AlwaysOnTop
		{
			get => _alwaysOnTop;
			set
			{
				if (SetProperty(ref _alwaysOnTop, value) && Selected)
				{
					Save();
				}
			}
		}

		public string AlwaysOnTopText
		{
			get => _alwaysOnTopText;
			set => SetProperty(ref _alwaysOnTopText, value);
		}

		[DataMember]
		public bool AutoStart
		{
			get => _autoStart;
			set
			{
				if (SetProperty(ref _autoStart, value) && Selected)
				{
					Save();
				}
			}
		}

		public string AutoStartText
		{
			get => _autoStartText;
			set => SetProperty(ref _autoStartText, value);
		}

		/// <summary>
		/// Display-only and never persisted; each set recomputes VoiceRecordingOption, even when
		/// the value is unchanged.
		/// </summary>
		public bool IsVoiceRecorded
		{
			get => _isVoiceRecorded;
			set
			{
				SetProperty(ref _isVoiceRecorded, value);
				SetVoiceRecordingOptionString();
			}
		}

		public bool IsVoiceRecordingLocal
		{
			get => _isVoiceRecordingLocal;
			set
			{
				SetProperty(ref _isVoiceRecordingLocal, value);
				SetVoiceRecordingOptionString();
			}
		}

		/// <summary>
		/// Produces the label shown for voice recording from IsVoiceRecorded and the storage
		/// setting in the user-preference cache.
		/// </summary>
		public void SetVoiceRecordingOptionString()
		{
			if (!IsVoiceRecorded)
			{
				VoiceRecordingOption = "None";
				return;
			}

			// Uses the storage enum's name with every "And" replaced by "&", so a name like XAndY
			// is shown as X&Y.
			VoiceRecordingOption = _userPreferenceCacheService.CallAnalytics.GetRecordingStorage().ToString().Replace("And", "&");
		}

		public string VoiceRecordingOption
		{
			get => _voiceRecordingOption;
			set => SetProperty(ref _voiceRecordingOption, value);
		}

		[DataMember]
		public bool C2CScreenOpen
		{
			get => _c2CScreenOpen;
			set
			{
				if (SetProperty(ref _c2CScreenOpen, value) && Selected)
				{
					Save();
				}
			}
		}

		public bool IsC2CEnabled
		{
			get => _isC2CEnabled;
			set => SetProperty(ref _isC2CEnabled, value);
		}

		[DataMember]
		public bool IsMultiPressEnabled
		{
			get => _multiPressEnabled;
			set
			{
				if (SetProperty(ref _multiPressEnabled, value) && Selected)
				{
					Save();
				}
			}
		}

		[DataMember]
		public bool DisableOnLockedScreen
		{
			get => _disableOnLockedScreen;
			set
			{
				if (SetProperty(ref _disableOnLockedScreen, value) && Selected)
				{
					Save();
				}
			}
		}

		/// <summary>
		/// The KPI entry is written only for a real change made while the page is selected.
		/// </summary>
		[DataMember]
		public bool EnableRemoteActiveButtonFlashing
		{
			get => _enableRemoteActiveButtonFlashing;
			set
			{
				if (SetProperty(ref _enableRemoteActiveButtonFlashing, value) && Selected)
				{
					_logService.Kpi($"User changes EnableRemoteActiveButtonFlashing to {value}");
					Save();
				}
			}
		}

		/// <summary>
		/// Backed by _saveDeviceEnabled. The cloud hub is told right away, before the save
		/// completes, and a failed save only rolls back the local field.
		/// </summary>
		[DataMember]
		public bool RememberDeviceOnHeldCalls
		{
			get => _saveDeviceEnabled;
			set
			{
				if (SetProperty(ref _saveDeviceEnabled, value) && Selected)
				{
					CloudHubService.UpdateShouldRememberDevice(value);
					_logService.Info($"User: {_userInfoCacheService.Value.UserName} from Firm: {_userInfoCacheService.Value.LoginInfo.FirmId} has updated SaveDeviceEnabled to {value}");
					Save();
				}
			}
		}

		public string QuabeViaVersion
		{
			get
			{
				var version = Assembly.GetExecutingAssembly().GetName().Version;
				var environment = _environmentService.Environment;
				if (environment == Env.Dev || environment == Env.Demo)
				{
					return $"{version.Major}.{version.Minor}.{version.Build}.{version.Revision}";
				}
				var patch = _appSettings.AutoUpdate ? "" : "m";
				return $"{version.Major}.{version.Minor}.{version.Build}" + patch;
			}
		}

		/// <summary>
		/// Returns only the revision part, the same part that QuabeViaVersion omits outside Dev and
		/// Demo.
		/// </summary>
		public string BuildNumber
		{
			get
			{
				var version = Assembly.GetExecutingAssembly().GetName().Version;
				return $"{version.Revision}";
			}
		}

		/// <summary>
		/// Loads the assembly from a relative path on every read, so the result depends on that
		/// file being found.
		/// </summary>
		public string NativeAppBridgeVersion
		{
			get
			{
				var version = Assembly.LoadFrom("x64/NativeAppBridge.dll").GetName().Version;
				return version.ToString();
			}
		}

		/// <summary>
		/// The trimmed version is cached once it is non-empty. A null or empty result is fetched
		/// again on the next read, and any exception yields an empty string without caching.
		/// </summary>
		public string SipStackVersion
		{
			get
			{
				try
				{
					if (string.IsNullOrEmpty(_sipStackVersion))
					{
						// The null-conditional skips the whole Replace chain when CAbtoPhoneClass
						// is null, leaving the cache null. Otherwise fixed labels are removed and
						// the remaining text is trimmed.
						_sipStackVersion = _processorManager.CAbtoPhoneClass?.RetrieveVersion().Replace("ABTO SIP SDK", string.Empty).Replace("Dalmemex", string.Empty).Replace("WASAPI", string.Empty).Trim();
					}
					return _sipStackVersion;
				}
				catch (Exception)
				{
					return string.Empty;
				}
			}
		}

		public string Copyright { get; }
		public string Company { get; }

		public ConnectionState CTIWebsocketConnectionState
		{
			get => _cTIWebsocketConnectionState;
			set => SetProperty(ref _cTIWebsocketConnectionState, value);
		}

		/// <summary>
		/// Restores the persisted switches from a snapshot. It needs all eight keys, which holds
		/// for JSON produced by serializing this class; a missing key makes the bool cast throw.
		/// </summary>
		private void RollbackState(JObject jObject)
		{
			// Fields are written directly instead of through the setters, so the rollback does not
			// trigger another Save and cannot loop.
			_autoStart = (bool)jObject[nameof(AutoStart)];
			_autoLogin = (bool)jObject[nameof(AutoLogin)];
			_alwaysOnTop = (bool)jObject[nameof(AlwaysOnTop)];
			_c2CScreenOpen = (bool)jObject[nameof(C2CScreenOpen)];
			_multiPressEnabled = (bool)jObject[nameof(IsMultiPressEnabled)];
			_saveDeviceEnabled = (bool)jObject[nameof(RememberDeviceOnHeldCalls)];
			_disableOnLockedScreen = (bool)jObject[nameof(DisableOnLockedScreen)];
			_enableRemoteActiveButtonFlashing = (bool)jObject[nameof(EnableRemoteActiveButtonFlashing)];
			// Raised after all fields are restored, so bindings and the listener see the final
			// rolled-back state.
			RaisePropertyChanged(nameof(AutoLogin));
			RaisePropertyChanged(nameof(AutoStart));
			RaisePropertyChanged(nameof(AlwaysOnTop));
			RaisePropertyChanged(nameof(C2CScreenOpen));
			RaisePropertyChanged(nameof(IsMultiPressEnabled));
			RaisePropertyChanged(nameof(RememberDeviceOnHeldCalls));
			RaisePropertyChanged(nameof(DisableOnLockedScreen));
			RaisePropertyChanged(nameof(EnableRemoteActiveButtonFlashing));
		}

		/// <summary>
		/// Refreshes every displayed value from the caches and then takes the save baseline.
		/// </summary>
		public override void OnLoaded()
		{
			OnUnloaded();
			Saved = SaveStatus.None;
			RaisePropertyChanged(nameof(SipStackVersion));
			// C2C is offered only when the dial-tone product is CloudCluster.
			IsC2CEnabled = _userPreferenceCacheService.General.DialToneProduct == DialPlanProduct.CloudCluster;
			IsVoiceRecorded = _userPreferenceCacheService.General.VoiceRecording;
			IsMultiPressEnabled = _userPreferenceCacheService.General.IsMultiPressEnabled;
			DisableOnLockedScreen = _userPreferenceCacheService.General.DisableOnLockedScreen;
			IsVoiceRecordingLocal = _userPreferenceCacheService.CallAnalytics.IsLocalRecordingEnabled();
			RememberDeviceOnHeldCalls = _userPreferenceCacheService.General.RememberDeviceOnHeldCalls;
			// Auto start can be changed only when the login carries no SSO token.
			IsAutoStartEnabled = string.IsNullOrEmpty(_userInfoCacheService.Value.LoginInfo.SsoToken);
			// A switch reads true only when both caches agree. For example, app-level AutoStart
			// true with a user preference of null gives GetValueOrDefault false, so the result is
			// false.
			AutoStart = _applicationSettingsCacheService.AutoStart && _userPreferenceCacheService.General.AutoStart.GetValueOrDefault();
			AutoLogin = _applicationSettingsCacheService.LoginSettings.AutoLogin && _userPreferenceCacheService.General.AutoLogin.GetValueOrDefault();
			AlwaysOnTop = _applicationSettingsCacheService.WindowSettings.AlwaysOnTop && _userPreferenceCacheService.General.AlwaysOnTop.GetValueOrDefault();
			C2CScreenOpen = _applicationSettingsCacheService.PbxSettings.C2CScreenOpen && _userPreferenceCacheService.General.C2CScreenOpen.GetValueOrDefault();
			EnableRemoteActiveButtonFlashing = _userPreferenceCacheService.General.EnableRemoteActiveButtonFlashing;

			UpdateText();
			base.OnLoaded();
			// Serialized after every property is loaded, so both the rollback baseline and the
			// coalescing marker start from the state the user sees.
			_savedJson = _latestJson = JsonConvert.SerializeObject(this);
		}

		private void UpdateText()
		{
			_eventAggregator.GetEvent<AlwaysOnTopEvent>().Publish(AlwaysOnTop);
		}

		public ICommand HelpCommand { get; set; }
		public ICommand EmailCommand { get; set; }
		public ICommand FetchThinClientLog { get; set; }

		private void OnHelpCenter()
		{
			Process.Start("https://support.vendor.example/hc/en-us/categories/6995879809812-Voice");
		}

		private SaveStatus _saved;

		public SaveStatus Saved
		{
			get => _saved;
			set => SetProperty(ref _saved, value);
		}

		private string _savedJson;
		private string _latestJson;
		private bool _saving;

		/// <summary>
		/// Sets the indicator to None while the save is pending, then snapshots the current
		/// persisted switches.
		/// </summary>
		private void Save()
		{
			Saved = SaveStatus.None;
			Save(JsonConvert.SerializeObject(this));
		}

		/// <summary>
		/// Merges overlapping saves. For example, if save A is running and changes B and C arrive,
		/// _latestJson becomes C and both return early. When A succeeds, C differs from A, so one
		/// more save runs. SavePrefs reads live properties, so that save writes C.
		/// </summary>
		private async void Save(string serializedData)
		{
			_latestJson = serializedData;
			if (_saving)
			{
				return;
			}

			// The payload is captured before the await, so a change arriving during the save
			// leaves _latestJson different and triggers the follow-up save.
			var currentData = _latestJson;
			_saving = true;
			var success = await SavePrefs();
			_saving = false;

			// On failure, pending newer changes are dropped: the UI returns to the last
			// successfully saved snapshot, and no follow-up save runs.
			if(!success)
			{
				Saved = SaveStatus.Failed;
				RollbackState(JObject.Parse(_savedJson));
				return;
			}

			Saved = SaveStatus.Success;
			_savedJson = currentData;

			// Recursion continues until a save finishes with no newer snapshot queued.
			if(currentData != _latestJson)
			{
				Save(_latestJson);
			}
		}

		private void OnFetchThinClientLog()
		{
			_gatewService.FetchThinClientLog();
		}

		private void OnEmail()
		{
			var subject = Uri.EscapeDataString("QuabeVia Support Request - " + _userInfoCacheService.Value.UserName + " - " + _userInfoCacheService.Value.LoginInfo.FirmName);
			var body = Uri.EscapeDataString("Dear Support Team:\n\n\n");
			Process.Start(new ProcessStartInfo($"mailto:helpdesk@vendor.example?subject={subject}&body={body}"));
			_logService.Kpi($"email to DORBEDEX help desk requested");
		}

		/// <summary>
		/// Replaced on every SavePrefs call, so starting a new save cancels the token handed to the
		/// previous partial save.
		/// </summary>
		private CancellationTokenSource _cancellationTokenSource;

		/// <summary>
		/// Writes the view model's persisted switches into both caches and saves both. It returns
		/// true only when the application settings and the user preferences both save successfully.
		/// </summary>
		private async Task<bool> SavePrefs()
		{
			var userPrefsSaved = false;

			_cancellationTokenSource?.Cancel();
			_cancellationTokenSource?.Dispose();
			_cancellationTokenSource = new CancellationTokenSource();

			// Applies auto start through ApplicationSettings before the caches are updated,
			// passing the auto-update flag along.
			ApplicationSettings.UpdateAutoStart(AutoStart, _appSettings.AutoUpdate);
			_userPreferenceCacheService.General.AutoStart = _applicationSettingsCacheService.AutoStart = AutoStart;
			_userPreferenceCacheService.General.AutoLogin = _applicationSettingsCacheService.LoginSettings.AutoLogin = AutoLogin;
			_userPreferenceCacheService.General.AlwaysOnTop = _applicationSettingsCacheService.WindowSettings.AlwaysOnTop = AlwaysOnTop;
			_userPreferenceCacheService.General.C2CScreenOpen = _applicationSettingsCacheService.PbxSettings.C2CScreenOpen = C2CScreenOpen;
			// The flashing change reaches the button store, the cloud hub and the button board
			// only when it differs from the cached preference, so unrelated saves do not resync
			// the board.
			if (_userPreferenceCacheService.General.EnableRemoteActiveButtonFlashing != EnableRemoteActiveButtonFlashing)
			{
				_userPreferenceCacheService.General.EnableRemoteActiveButtonFlashing = _buttonStore.EnableRemoteActiveButtonFlashing = EnableRemoteActiveButtonFlashing;
				CloudHubService.UpdateEnableRemoteActiveButtonFlashing(EnableRemoteActiveButtonFlashing);
				ButtonBoardService.SyncContext(_buttonStore, true);
			}
			_eventAggregator.GetEvent<AlwaysOnTopEvent>().Publish(AlwaysOnTop);
			// The application-settings save is synchronous and runs before the user-preference
			// save is awaited.
			var appPrefsSaved = _applicationSettingsCacheService.Save();

			_userPreferenceCacheService.General.IsMultiPressEnabled = IsMultiPressEnabled;
			_userPreferenceCacheService.General.DisableOnLockedScreen = DisableOnLockedScreen;
			_userPreferenceCacheService.General.RememberDeviceOnHeldCalls = RememberDeviceOnHeldCalls;
			// userPrefsSaved stays false unless this branch runs, so skipping it makes the whole
			// save report failure.
			if (_userInfoCacheService != null)
			{
				var partialJson = _userPreferenceCacheService.General.ToJson();
				userPrefsSaved = await _userPreferenceCacheService.PartialSaveAsync(partialJson, _userPreferenceCacheService.General.GetReflectionPath(_userPreferenceCacheService.General), _cancellationTokenSource);
			}

			// Both saves must succeed; otherwise Save marks the result Failed and rolls back.
			return appPrefsSaved && userPrefsSaved;
		}
	}

}
