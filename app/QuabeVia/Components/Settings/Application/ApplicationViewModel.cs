/*
 * Backs the application settings screen, reading startup, window, calling and recording options
 * from the application settings cache and the user preference cache. OnLoaded copies those values
 * in and takes a JSON snapshot of every [DataMember] property as the last saved state. While the
 * view model is Selected, each change to a persisted option calls Save, which serializes the
 * current state again, lets one SavePrefs run at a time and queues the newest state behind it. If
 * a save fails, the fields are restored from the last good snapshot. Commands toggle flex mode,
 * open the feature tour and push the global record-all toggle to buttons and appearances.
 */
namespace QuabeVia.Components.Settings.Application
{
  using C9Logging.Contracts;

  using C9RemoteContracts;
  using C9RemoteContracts.Model;

  using DrameNix.Common;
  using DrameNix.Common.Components.Audio;
  using DrameNix.Common.Components.Core;
  using DrameNix.Common.Components.Gateway;
  using DrameNix.Common.Components.UserPreferences;
  using DrameNix.Common.Controls;
  using DrameNix.Common.Controls.Notification;
  using DrameNix.Common.DialPadState;
  using DrameNix.Common.DispatcherProvider;
  using DrameNix.Common.Events;
  using DrameNix.Common.ProductType;
  using DrameNix.Common.PartialSave;

  using C9CallTypes.CloudDialTone.Contracts.Services;

  using C9CallTypes.Pbx.Contracts.Services.SipServices;
  using C9CallTypes.Pbx.Services.SipServices;

  using DrameNix.Common.Components.ApplicationConfiguration;

  using C9CloudHub.Contracts.Services;

  using C9ButtonBoard.Contracts.Services;

  using DrameNix.Contracts;

  using C9Theme;

  using QuabeVia.Components.ExtensionAppearances;
  using QuabeVia.Components.FeatureAnnouncement;

  using Newtonsoft.Json;
  using Newtonsoft.Json.Linq;

  using Prism.Commands;
  using Prism.Events;

  using System;
  using System.Diagnostics;
  using System.Runtime.Serialization;
  using System.Windows.Input;
  using System.Linq;
  using System.Threading;
  using System.Threading.Tasks;

  using Env = C9Theme.Env;
  using ConnectionState = C9RemoteContracts.Model.ConnectionState;

  /// <summary>
  /// Newtonsoft honours DataContract opt-in, so JsonConvert serializes only the [DataMember]
  /// properties; those names are exactly the keys RollbackState reads back.
  /// </summary>
  [DataContract]
  public class ApplicationViewModel : SelectableViewModelBase, IApplicationViewModel
  {
    private readonly ILogService _logService;
    private readonly IAssemblyService _assemblyService;
    private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
    private readonly IEventAggregator _eventAggregator;
    private readonly IDispatcherProvider _dispatcherProvider;
    private readonly IUserPreferenceCacheService _userPreferenceCacheService;
    private readonly IUserInfoCacheService _userInfoCacheService;
    private readonly IEnvironmentService _environmentService;
    private readonly IProcessorManager _processorManager;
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
    private readonly PropertyChangeListener<ApplicationViewModel> _propertyChangeListener;
    private bool _c2CScreenOpen;
    private bool _isC2CEnabled;
    private bool _multiPressEnabled;
    private bool _isOutlookSearchEnabled;
    private readonly IGatewayService _gatewService;
    private bool _disableOnLockedScreen;
    private bool _saveDeviceEnabled;
    private string _sipStackVersion;
    /// <summary>
    /// Status shown to the user: None while a save is pending, then Saved or Failed.
    /// </summary>
    private SaveStatus _saved;
    /// <summary>
    /// JSON of the last state known to be persisted; RollbackState restores from it when a save
    /// fails.
    /// </summary>
    private string _savedJson;
    /// <summary>
    /// JSON of the most recent state requested for saving; compared after a save completes to
    /// decide whether another save is needed.
    /// </summary>
    private string _latestJson;
    /// <summary>
    /// Set while SavePrefs is awaited so that overlapping Save calls only record their JSON instead
    /// of starting a second save.
    /// </summary>
    private bool _saving;
    private string _traderProductType;
    private string _copyToClipboard;
    /// <summary>
    /// Replaced on every SavePrefs call; the previous source is cancelled and disposed before the
    /// new one is passed to the partial save.
    /// </summary>
    private CancellationTokenSource _cancellationTokenSource;
    private readonly ICdtManager _cdtManager;
    private readonly IButtonStore _buttonStore;
    private readonly IApplicationSizeService _applicationSizeService;

    private ConnectionState _cTIWebsocketConnectionState;
    private bool _isSquirrel;
    private readonly IVdiModeService _vdiModeService;
    private bool _enableRemoteActiveButtonFlashing;
    private bool _allowChangeNeighborSettingPrompt;

    public ApplicationViewModel(
      ILogService logService,
      IAssemblyService assemblyService,
      IAppSettingsService appSettingsService,
      IEventAggregator eventAggregator,
      IDispatcherProvider dispatcherProvider,
      IApplicationSettingsCacheService applicationSettingsCacheService,
      IUserPreferenceCacheService userPreferenceCacheService,
      IUserInfoCacheService userInfoCacheService,
      IProcessorManager processorManager,
      IEnvironmentService environmentService,
      ICloudHubService cloudHubService,
      IGatewayService gatewayService,
      IApplicationSizeService applicationService,
      IRecordingOnDemandService recordingOnDemandService,
      ICdtManager cdtManager,
      IButtonStore buttonStore,
      IBusyLightService busyLightService,
      IFeatureAnnouncementService featureAnnouncementService,
      IButtonBoardService buttonBoardService,
      ITraderProductTypeService traderProductTypeService,
      IVdiModeService vdiModeService,
      IApplicationSizeService applicationSizeService,
      IRemoteControllerStateHolder remoteControllerStateHolder)
    {
      _logService = logService;
      _assemblyService = assemblyService;
      _eventAggregator = eventAggregator;
      _dispatcherProvider = dispatcherProvider;
      _applicationSettingsCacheService = applicationSettingsCacheService;
      _userPreferenceCacheService = userPreferenceCacheService;
      _userInfoCacheService = userInfoCacheService;
      _processorManager = processorManager;
      _environmentService = environmentService;
      RecordingOnDemandService = recordingOnDemandService;
      _cdtManager = cdtManager;
      _buttonStore = buttonStore;
      _applicationSizeService = applicationSizeService;
      FeatureAnnouncementService = featureAnnouncementService;

      HelpCommand = new DelegateCommand(OnHelpCenter);
      EmailCommand = new DelegateCommand(OnEmail);
      FetchThinClientLog = new DelegateCommand(OnFetchThinClientLog);

      // Each change to AutoStart, AutoLogin or AlwaysOnTop re-runs UpdateText, which republishes
      // the current AlwaysOnTop value.
      _propertyChangeListener = new PropertyChangeListener<ApplicationViewModel>(this);
      _propertyChangeListener.Subscribe(nameof(AutoStart), _ => UpdateText());
      _propertyChangeListener.Subscribe(nameof(AutoLogin), _ => UpdateText());
      _propertyChangeListener.Subscribe(nameof(AlwaysOnTop), _ => UpdateText());
      _vdiModeService = vdiModeService;
      Copyright = _assemblyService.GetCopyright();
      Company = _assemblyService.GetCompany();
      // A missing setting counts as false; the value is later passed to the registry autostart
      // update.
      _isSquirrel = appSettingsService.Get(BooleanAppSetting.IsSquirrel) ?? false;
      CloudHubService = cloudHubService;
      ButtonBoardService = buttonBoardService;
      TraderProductTypeService = traderProductTypeService;
      RemoteControllerStateHolder = remoteControllerStateHolder;
      BusyLightService = busyLightService;
      ApplicationService = applicationService;
      _gatewService = gatewayService;
      // Starts Disconnected; only the public setter changes it.
      _cTIWebsocketConnectionState = ConnectionState.Disconnected;

      // The status goes to None and then to Saved around the toggle. The log shows the new mode
      // because it is computed before the flip.
      ToggleFlexModeCommand = new DelegateCommand(
        () =>
        {
          Saved = SaveStatus.None;
          _logService.Info($"Flex mode toggled from settings, is flex mode = {!ApplicationService.IsCompactMode}");
          applicationService.IsCompactMode = !ApplicationService.IsCompactMode;
          Saved = SaveStatus.Saved;
        });

      // The tour is initialized, then the child window is opened asynchronously on the UI
      // dispatcher. The command can execute only while ValidFeatureAnnouncement is true.
      ShowFeatureTourCommand = new DelegateCommand(
        () =>
        {
          FeatureAnnouncementService.Init();
          _logService.Kpi("Show Feature Tour Button Pressed");
          _dispatcherProvider.Dispatcher.BeginInvoke(
            new Action(
              () => _eventAggregator.GetEvent<OpenChildWindow>().Publish(typeof(FeatureAnnouncementView))));
        },
        () => FeatureAnnouncementService.ValidFeatureAnnouncement);

      // This command does not flip the global toggle itself; it reads the current value and pushes
      // it to every recording-aware button, extension appearance and speed dial.
      RecordEverythingToggleCommand =
        new DelegateCommand(
          () =>
          {
            _logService.Kpi(
              $"Record All Calls: {(RecordingOnDemandService.RecordingOnDemandGlobalToggleEnabled ? "On" : "Off")}");
            foreach (var t in _buttonStore.Buttons.OfType<IRecordingOnDemandAware>())
            {
              t.RecordingOnDemandGlobalChanged(RecordingOnDemandService.RecordingOnDemandGlobalToggleEnabled);
            }

            foreach (var t in _cdtManager.Extensions.SelectMany(e => e.Appearances).OfType<IRecordingOnDemandAware>())
            {
              t.RecordingOnDemandGlobalChanged(RecordingOnDemandService.RecordingOnDemandGlobalToggleEnabled);
            }

            foreach (var t in _cdtManager.SpeedDials.OfType<IRecordingOnDemandAware>())
            {
              t.RecordingOnDemandGlobalChanged(RecordingOnDemandService.RecordingOnDemandGlobalToggleEnabled);
            }
          });
    }

    public IRecordingOnDemandService RecordingOnDemandService { get; }

    public IVdiModeService VdiModeService => _vdiModeService;

    public ICommand ToggleFlexModeCommand { get; }
    public ICommand ShowFeatureTourCommand { get; }
    public ICommand RecordEverythingToggleCommand { get; }
    public ICloudHubService CloudHubService { get; }
    public IButtonBoardService ButtonBoardService { get; }
    public ITraderProductTypeService TraderProductTypeService { get; }
    public IRemoteControllerStateHolder RemoteControllerStateHolder { get; }
    public IUserInfoCacheService UserInfoCacheService => _userInfoCacheService;

    public string TraderProductType
    {
      get => _traderProductType;
      private set => SetProperty(ref _traderProductType, value);
    }

    public string CopyToClipboard
    {
      get => _copyToClipboard;
      private set => SetProperty(ref _copyToClipboard, value);
    }

    public IBusyLightService BusyLightService { get; }
    public IFeatureAnnouncementService FeatureAnnouncementService { get; }
    public IApplicationSizeService ApplicationService { get; }

    [DataMember]
    public bool AutoLogin
    {
      get => _autoLogin;
      set
      {
        // Only a real change made while Selected persists; assignments made while not Selected
        // just update the field and notify.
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
        if (SetProperty(ref _alwaysOnTop, value))
        {
          if (Selected)
          {
            Save();
          }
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
        if (SetProperty(ref _autoStart, value))
        {
          if (Selected)
          {
            Save();
          }
        }
      }
    }

    public string AutoStartText
    {
      get => _autoStartText;
      set => SetProperty(ref _autoStartText, value);
    }

    public bool IsVoiceRecorded
    {
      get => _isVoiceRecorded;
      set
      {
        // The option string is recomputed even when the value is unchanged.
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
    /// Shows "None" when recording is off; otherwise shows the storage enum name with "And"
    /// replaced, so a name like XAndY becomes "X&amp;Y".
    /// </summary>
    public void SetVoiceRecordingOptionString()
    {
      if (IsVoiceRecorded == false)
      {
        VoiceRecordingOption = "None";
      }
      else
      {
        VoiceRecordingOption = _userPreferenceCacheService.CallAnalytics.GetRecordingStorage().ToString().Replace("And","&");
      }
    }

    public bool AllowChangeNeighborSettingPrompt
    {
      get => _allowChangeNeighborSettingPrompt;
      set
      {
        // This option is kept out of the JSON snapshot and Save. It writes the inverted suppress
        // flag and saves the application settings directly, even when not Selected. The status
        // becomes Saved only if the task did not fault and returned true; otherwise it becomes
        // Failed.
        if (SetProperty(ref _allowChangeNeighborSettingPrompt, value))
        {
          Saved = SaveStatus.None;
          _applicationSettingsCacheService.SuppressChangeNeighborSetting = !value;
          _applicationSettingsCacheService
            .SaveAsync()
            .ContinueWith(
              x => Saved = x.IsFaulted == false && x.Result ? SaveStatus.Saved : SaveStatus.Failed);
        }
      }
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
        if (SetProperty(ref _c2CScreenOpen, value))
        {
          if (Selected)
          {
            Save();
          }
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
      // The stored flag survives when the product disallows the feature, but the getter then reads
      // false. Because serialization uses the getter, the snapshot and any rollback also see
      // false.
      get => TraderProductTypeService.CurrentProductType.AllowRememberHoldDevice && _multiPressEnabled;
      set
      {
        if (SetProperty(ref _multiPressEnabled, value))
        {
          if (Selected)
          {
            Save();
          }
        }
      }
    }

    [DataMember]
    public bool DisableOnLockedScreen
    {
      get => _disableOnLockedScreen;
      set
      {
        if (SetProperty(ref _disableOnLockedScreen, value))
        {
          if (Selected)
          {
            Save();
          }
        }
      }
    }

    [DataMember]
    public bool EnableRemoteActiveButtonFlashing
    {
      // Gated by the product the same way as IsMultiPressEnabled; the KPI is logged only for user
      // changes made while Selected.
      get => TraderProductTypeService.CurrentProductType.AllowRemoteActiveButtonFlashing &&
             _enableRemoteActiveButtonFlashing;
      set
      {
        if (SetProperty(ref _enableRemoteActiveButtonFlashing, value))
        {
          if (Selected)
          {
            _logService.Kpi($"User changes EnableRemoteActiveButtonFlashing to {value}");
            Save();
          }
        }
      }
    }

    [DataMember]
    public bool RememberDeviceOnHeldCalls
    {
      // Shares the AllowRememberHoldDevice gate with IsMultiPressEnabled.
      get => TraderProductTypeService.CurrentProductType.AllowRememberHoldDevice && _saveDeviceEnabled;
      set
      {
        if (SetProperty(ref _saveDeviceEnabled, value))
        {
          if (Selected)
          {
            // Cloud hub is told immediately, before Save runs, so it gets the new value even if
            // the later save fails and rolls back.
            CloudHubService.UpdateShouldRememberDevice(value);
            _logService.Info(
              $"User: {_userInfoCacheService.Value.UserName} from Firm: {_userInfoCacheService.Value.LoginInfo.FirmId} has updated SaveDeviceEnabled to {value}");
            Save();
          }
        }
      }
    }

    public string QuabeViaVersion =>
      _environmentService.Environment switch
      {
        Env.Staging or Env.Prod15 or Env.Prod16 => _assemblyService.GetAssemblyVersion(),
        _ => _assemblyService.GetAssemblyVersionObject().ToString(3)
      };

    /// <summary>
    /// Same environment split: a git hash in Staging and Prod, otherwise the revision number, for
    /// example "4" from 1.2.3.4.
    /// </summary>
    public string BuildNumber =>
      _environmentService.Environment switch
      {
        Env.Staging or Env.Prod15 or Env.Prod16 => _assemblyService.GetGitHash(),
        _ => _assemblyService.GetAssemblyVersionObject().Revision.ToString()
      };

    public string NativeAppBridgeVersion => _assemblyService.GetNativeAppBridgeVersion();

    public string SipStackVersion
    {
      get
      {
        try
        {
          // Cached after the first non-empty result. A null phone class makes the whole
          // null-conditional chain yield null, so the lookup is retried on the next read.
          if (string.IsNullOrEmpty(_sipStackVersion))
          {
            // Known vendor and driver words are stripped from the version text, and the remainder
            // is trimmed.
            _sipStackVersion = _processorManager.CAbtoPhoneClass?
              .RetrieveVersion()
              .Replace("ABTO SIP SDK", string.Empty)
              .Replace("Dalmemex", string.Empty)
              .Replace("WASAPI", string.Empty)
              .Trim();
          }

          return _sipStackVersion;
        }
        catch (Exception)
        {
          // Any failure reads as an empty string, and nothing is cached, so a later read retries.
          return string.Empty;
        }
      }
    }

    public bool IsVdiMode { get; }

    public string Copyright { get; }

    public string Company { get; }

    public ConnectionState CTIWebsocketConnectionState
    {
      get => _cTIWebsocketConnectionState;
      set => SetProperty(ref _cTIWebsocketConnectionState, value);
    }

    private bool _enableTouchMode;

    [DataMember]
    public bool EnableTouchMode
    {
      get => _enableTouchMode;
      set
      {
        if (SetProperty(ref _enableTouchMode, value))
        {
          if (Selected)
          {
            // The user name uses a null-conditional, so a missing user record logs an empty name
            // instead of throwing.
            _logService.Kpi($"User has toggled Touch Mode to {(value ? "On" : "Off")}; username={_userInfoCacheService.Value?.UserName}; deviceType={_vdiModeService.VdiMode}");
            Save();
          }
        }
      }
    }

    public ICommand HelpCommand { get; set; }
    public ICommand EmailCommand { get; set; }
    public ICommand FetchThinClientLog { get; set; }

    public SaveStatus Saved
    {
      get => _saved;
      set => SetProperty(ref _saved, value);
    }

    /// <summary>
    /// Writes backing fields directly because the public setters would call Save again while
    /// Selected. Notifications are then raised so bindings show the restored values. Each key
    /// exists because the snapshot was serialized from this class.
    /// </summary>
    private void RollbackState(JObject jObject)
    {
      _autoStart = (bool) jObject["AutoStart"];
      _autoLogin = (bool) jObject["AutoLogin"];
      _alwaysOnTop = (bool) jObject["AlwaysOnTop"];
      _c2CScreenOpen = (bool) jObject["C2CScreenOpen"];
      _multiPressEnabled = (bool)jObject["IsMultiPressEnabled"];
      _saveDeviceEnabled = (bool)jObject["RememberDeviceOnHeldCalls"];
      _disableOnLockedScreen = (bool)jObject["DisableOnLockedScreen"];
      _enableRemoteActiveButtonFlashing = (bool)jObject["EnableRemoteActiveButtonFlashing"];
      _enableTouchMode = (bool)jObject["EnableTouchMode"];

      RaisePropertyChanged(nameof(AutoLogin));
      RaisePropertyChanged(nameof(AutoStart));
      RaisePropertyChanged(nameof(AlwaysOnTop));
      RaisePropertyChanged(nameof(C2CScreenOpen));
      RaisePropertyChanged(nameof(IsMultiPressEnabled));
      RaisePropertyChanged(nameof(RememberDeviceOnHeldCalls));
      RaisePropertyChanged(nameof(DisableOnLockedScreen));
      RaisePropertyChanged(nameof(EnableRemoteActiveButtonFlashing));
      RaisePropertyChanged(nameof(EnableTouchMode));
    }

    public override void OnLoaded()
    {
      OnUnloaded();
      Saved = SaveStatus.None;
      TraderProductType = TraderProductTypeService.CurrentProductType.DisplayName;
      CopyToClipboard =
        $"Version: {QuabeViaVersion}\nBuild: {BuildNumber}\nSubscription: {TraderProductType}";
      RaisePropertyChanged(nameof(SipStackVersion));
      // Click-to-call options apply only when the dial tone product is ClickToCall.
      IsC2CEnabled = _userPreferenceCacheService.General.DialToneProduct ==
                     DrameNix.Common.Components.UserPreferences.DialPlanProduct.ClickToCall;

      IsVoiceRecorded = _userPreferenceCacheService.General.VoiceRecording;
      IsMultiPressEnabled = _userPreferenceCacheService.General.IsMultiPressEnabled;
      DisableOnLockedScreen = _userPreferenceCacheService.General.DisableOnLockedScreen;
      IsVoiceRecordingLocal = _userPreferenceCacheService.CallAnalytics.IsLocalRecordingEnabled();
      RememberDeviceOnHeldCalls = _userPreferenceCacheService.General.RememberDeviceOnHeldCalls;
      // Auto start can be offered when IWA or SP-initiated SSO is enabled, or when the user has no
      // SSO token.
      IsAutoStartEnabled = (_applicationSettingsCacheService.LoginSettings.IwaEnabled ||
                           _applicationSettingsCacheService.LoginSettings.SpInitiatedSsoEnabled ||
                           string.IsNullOrEmpty(_userInfoCacheService.Value.LoginInfo.SsoToken));
      AutoStart = _applicationSettingsCacheService.AutoStart;
      // The effective value needs both the application setting and the user preference; a null
      // preference counts as false.
      AutoLogin = _applicationSettingsCacheService.LoginSettings.AutoLogin &&
                  _userPreferenceCacheService.General.AutoLogin.GetValueOrDefault();
      AlwaysOnTop = _applicationSettingsCacheService.WindowSettings.AlwaysOnTop &&
                    _userPreferenceCacheService.General.AlwaysOnTop.GetValueOrDefault();
      C2CScreenOpen = _applicationSettingsCacheService.PbxSettings.C2CScreenOpen &&
                      _userPreferenceCacheService.General.C2CScreenOpen.GetValueOrDefault();
      EnableRemoteActiveButtonFlashing = _userPreferenceCacheService.General.EnableRemoteActiveButtonFlashing;
      // The field is set directly so loading does not trigger that property's immediate save;
      // notification is raised below.
      _allowChangeNeighborSettingPrompt = !_applicationSettingsCacheService.SuppressChangeNeighborSetting;

      // Assigned to the field so loading does not log a KPI or save; notified two lines below.
      _enableTouchMode = _applicationSettingsCacheService.WindowSettings.TouchEnabled.GetValueOrDefault();
      RaisePropertyChanged(nameof(AllowChangeNeighborSettingPrompt));
      RaisePropertyChanged(nameof(EnableTouchMode));
      UpdateText();
      base.OnLoaded();
      // Taken after every value is loaded, so it is the baseline for rollback and for the first
      // save comparison.
      _savedJson = JsonConvert.SerializeObject(this);
      _latestJson = _savedJson;
    }

    /// <summary>
    /// Publishes the current AlwaysOnTop value on the event aggregator; the text properties are not
    /// touched here.
    /// </summary>
    private void UpdateText()
    {
      _eventAggregator.GetEvent<AlwaysOnTopEvent>().Publish(AlwaysOnTop);
    }

    /// <summary>
    /// Opens the help page through the shell's default handler.
    /// </summary>
    private void OnHelpCenter()
    {
      Process.Start("https://help.example/hc/en-us/categories/6995879809812-Voice");
    }

    /// <summary>
    /// Clears the status, then serializes the current [DataMember] state and hands it to the
    /// coalescing save.
    /// </summary>
    private void Save()
    {
      Saved = SaveStatus.None;
      Save(JsonConvert.SerializeObject(this));
    }

    /// <summary>
    /// Coalesces saves. Example: change A starts saving JSON A; change B arrives mid-save, records
    /// B and returns. When A succeeds, A becomes the saved baseline and, since B differs, Save(B)
    /// runs next. If A fails, fields roll back to the previous baseline and B is not retried.
    /// </summary>
    private async void Save(string serializedData)
    {
      _latestJson = serializedData;
      if (_saving)
      {
        return;
      }

      // Captured before awaiting so the later comparison can detect changes queued during the
      // save.
      var currentData = _latestJson;
      _saving = true;
      var saved = await SavePrefs();
      _saving = false;

      if (saved == false)
      {
        Saved = SaveStatus.Failed;
        RollbackState(JObject.Parse(_savedJson));
      }
      else
      {
        Saved = SaveStatus.Saved;
        _savedJson = currentData;
        if (currentData != _latestJson)
        {
          Save(_latestJson);
        }
      }
    }

    private void OnFetchThinClientLog() => _gatewService.FetchThinClientLog();

    /// <summary>
    /// Subject and body are URI-escaped so spaces, dashes and newlines survive in the mailto link
    /// opened by the default mail client.
    /// </summary>
    private void OnEmail()
    {
      var subject = Uri.EscapeDataString(
        $"QuabeVia Support Request - {_userInfoCacheService.Value.UserName} - {_userInfoCacheService.Value.LoginInfo.FirmName}");
      var body = Uri.EscapeDataString("Dear Support Team:\n\n\n");
      Process.Start($"mailto:helpdesk@support.example?subject={subject}&body={body}");
      _logService.Kpi($"email to DORBEDEX help desk requested");
    }

    private async Task<bool> SavePrefs()
    {
      bool userPreferencesSaved = false;

      // Cancels and disposes the previous source before creating a fresh one, so each partial save
      // gets its own token.
      _cancellationTokenSource?.Cancel();
      _cancellationTokenSource?.Dispose();
      _cancellationTokenSource = new CancellationTokenSource();

      // The registry autostart entry is updated before any cache write and is not part of the
      // returned result.
      RegistrySettings.UpdateAutoStart(AutoStart, _isSquirrel, _assemblyService.GetLocation());

      // Chained assignments write one value into both the user preference and the application
      // settings caches.
      _userPreferenceCacheService.General.AutoStart =
        _applicationSettingsCacheService.AutoStart = AutoStart;
      _userPreferenceCacheService.General.AutoLogin =
        _applicationSettingsCacheService.LoginSettings.AutoLogin = AutoLogin;
      _userPreferenceCacheService.General.AlwaysOnTop =
        _applicationSettingsCacheService.WindowSettings.AlwaysOnTop = AlwaysOnTop;
      _userPreferenceCacheService.General.C2CScreenOpen =
        _applicationSettingsCacheService.PbxSettings.C2CScreenOpen = C2CScreenOpen;

      _applicationSizeService.TouchModeEnabled = EnableTouchMode;
      _applicationSettingsCacheService.WindowSettings.TouchEnabled = EnableTouchMode;


      // Only a real change is stored, pushed to cloud hub and followed by a button board sync with
      // mapping.
      if (_userPreferenceCacheService.General.EnableRemoteActiveButtonFlashing != EnableRemoteActiveButtonFlashing)
      {
        _userPreferenceCacheService.General.EnableRemoteActiveButtonFlashing = 
          _buttonStore.EnableRemoteActiveButtonFlashing = EnableRemoteActiveButtonFlashing;

        CloudHubService.UpdateEnableRemoteActiveButtonFlashing(EnableRemoteActiveButtonFlashing);
        ButtonBoardService.SyncContext(syncMapping: true);
      }
      
      _eventAggregator.GetEvent<AlwaysOnTopEvent>().Publish(AlwaysOnTop);
      // Application settings are saved synchronously here. The three preferences below are copied
      // afterwards, so they reach only the user preference partial save.
      var appPrefsSaved = _applicationSettingsCacheService.Save();
      _userPreferenceCacheService.General.IsMultiPressEnabled = IsMultiPressEnabled;
      _userPreferenceCacheService.General.DisableOnLockedScreen = DisableOnLockedScreen;
      _userPreferenceCacheService.General.RememberDeviceOnHeldCalls = RememberDeviceOnHeldCalls;
      // When this branch is skipped, userPreferencesSaved stays false, so the whole save reports
      // failure.
      if (_userInfoCacheService != null)
      {
        var json = _userPreferenceCacheService.General.ToJson();
        userPreferencesSaved = await _userPreferenceCacheService.PartialSaveAsync(
          json,
          _userPreferenceCacheService.General.GetReflectionPath(),
          _cancellationTokenSource);
      }

      // Both stores must succeed; a false here makes Save set Failed and roll the fields back.
      return appPrefsSaved && userPreferencesSaved;
    }
  }
}
