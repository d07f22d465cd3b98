/*
 * Backs the main application window. Network, loopback, device exclusivity, auth token, REST
 * unauthorized and performance signals each write a field, then queue CheckForErrorCondition on
 * the shared concurrent action queue, which rebuilds the warning flag and the status text. Prism
 * events open and close the right and bottom flyouts, show timed toasts, and apply login and
 * logoff state such as the user name, title, neighbor visibility and dial tone links. Commands
 * built in the constructor toggle dynamic neighbors on the server, open settings pages, relogin,
 * log out and drive the tray icon. A handler must write its field before it enqueues the check,
 * because the check reads only fields and properties.
 */
namespace DrameNix;

using C9CallTypes.CloudDialTone.Contracts.Services;
using C9CallTypes.Pbx.Contracts.Services.PbxServices;
using C9CallTypes.Pbx.Services.PbxServices;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using DrameNix.Common;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.AutoUpdate;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.Pagination;
using DrameNix.Common.Components.Performance;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Events;
using DrameNix.Common.Models;
using DrameNix.Common.Neighbor;
using DrameNix.Common.ProductType;
using C9Theme;
using QuabeVia.Components;
using QuabeVia.Components.Authentication;
using QuabeVia.Components.Authentication.LoginServices;
using QuabeVia.Components.DialBoard;
using QuabeVia.Components.ErrorHandling;
using QuabeVia.Components.FeatureAnnouncement;
using QuabeVia.Components.Neighbor;
using QuabeVia.Components.Settings;
using QuabeVia.Components.Settings.About;
using Microsoft.Win32;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

public class ShellViewModel : BindableBase, IDisposable, IShellViewModel
{
    private readonly IEventAggregator _eventAggregator;
    private readonly IRegionManager _regionManager;
    private readonly ISystemVolumeChanger _systemVolumeChanger;
    private readonly IUserInfoCacheService _userInfoCacheService;
    private readonly IUserPreferenceCacheService _userPreferenceCacheService;
    private readonly ITraderProductTypeService _productTypeService;
    private readonly INetworkConnectivityService _networkConnectivityService;
    private readonly IStatusResponseValidator _statusResponseValidator;
    private readonly IAboutViewModel _aboutViewModel;
    private readonly IDeviceExclusivityService _deviceExclusivityService;
    private readonly IGatewayService _gatewayService;
    private readonly ISettingsViewModel _settingsViewModel;
    /// <summary>
    /// Resolved through the container on the first read of Value, which happens in OnLogOff, so the
    /// service is not built while the shell is being constructed.
    /// </summary>
    private readonly Lazy<ILoginDependencySetupService> _loginDependencySetupService;
    private readonly IDynamicNeighborService _dynamicNeighborService;
    private string _bottomFlyoutHeader;
    private bool _isBottomFlyoutOpen;
    private bool _isRightFlyoutOpen;
    private bool _openToast;
    private string _rightFlyoutHeader;
    private string _title;
    private double _signalStrength;
    private bool _isWireAvailable;
    private bool _exclusiveModeError;
    private bool _authTokenInvalidError;
    private bool _warning;
    private bool _error;
    private string _systemStatus;
    private int _resourceUtilize;
    /// <summary>
    /// Starting with non-null instances in the default state lets CheckForErrorCondition read State
    /// before any PerformanceChanged event arrives.
    /// </summary>
    private CpuUsage _cpuUsage = new CpuUsage { State = default };
    private MemoryUsage _memoryUsage = new MemoryUsage { State = default };
    private string _performanceStatus;
    /// <summary>
    /// The VDI usage pair is replaced only when a gauge carries a VDI state string other than
    /// empty, so these fields can hold readings from an earlier event.
    /// </summary>
    private CpuUsage _vdiCpuUsage = new CpuUsage { State = default };
    private MemoryUsage _vdiMemoryUsage = new MemoryUsage { State = default };
    private string _vdiPerformanceStatus;
    private readonly IConcurrentActionQueue _concurrentActionQueue;
    /// <summary>
    /// Signal strength bands used by CheckForErrorCondition, keyed by name and filled in the
    /// constructor.
    /// </summary>
    private readonly Dictionary<string, double> _inetLimits = new Dictionary<string, double>();
    /// <summary>
    /// Starts as passed, so no voice UDP warning appears until a loopback test reports a failure.
    /// </summary>
    private bool _loopbackTestPassed = true;
    private bool _isLoginCompleted;
    private bool _showNeighbors;
    public string _userName;
    private IUpdateService _updateService;
    private bool _isRpcConnected;
    private IChildWindowViewModel? _childViewModel;
    /// <summary>
    /// Starts as Unknown, so the first status change that reports Online or Offline is logged.
    /// </summary>
    private System.Windows.Forms.PowerLineStatus _lastPowerStatus = System.Windows.Forms.PowerLineStatus.Unknown;
    private bool _isC2CLinkVisible;
    private bool _isCdtLinkVisible;
    private RecordingStorage? _recordingStorage;

    public ISoftLoginService SoftLoginService { get; }

    public ILogService LogService { get; private set; }

    public ShellViewModel(
        ILogService logService,
        IEventAggregator eventAggregator,
        IRegionManager regionManager,
        IUpdateService updateService,
        IUserPreferenceCacheService userPreferenceCacheService,
        ITraderProductTypeService productTypeService,
        IUserInfoCacheService userInfoCacheService,
        INetworkConnectivityService networkConnectivityService,
        IStatusResponseValidator statusResponseValidator,
        IEnvironmentService environmentService,
        IAboutViewModel aboutViewModel,
        ISystemVolumeChanger systemVolumeChanger,
        IDeviceExclusivityService deviceExclusivityService,
        IConcurrentActionQueueFactory concurrentActionQueueFactory,
        IShellVisibilityService shellVisibilityService,
        ISoftLoginService softLoginService,
        IPbxStartManager pbxStartManager,
        IPbxManager pbxManager,
        IRefreshLoginService refreshLoginService,
        ITaskFactory taskFactory,
        IPaginationLayoutEditService paginationLayoutEditService,
        IGatewayService gatewayService,
        ICdtManager cdtManager,
        ISettingsViewModel settingsViewModel,
        IMainViewModel mainViewModel,
        IApplicationSizeService applicationSizeService,
        IContainerProvider containerProvider,
        ICloudHubUpgradeTracker cloudhubUpgradeTracker,
        IDynamicNeighborService dynamicNeighborService,
        INotificationService notificationService,
        IBusyLightService busyLightService)
    {
        this.LogService = logService;
        this.UpdateService = updateService;
        this.EnvironmentService = environmentService;
        this._eventAggregator = eventAggregator;
        this._regionManager = regionManager;
        this._userPreferenceCacheService = userPreferenceCacheService;
        this._productTypeService = productTypeService;
        this._userInfoCacheService = userInfoCacheService;
        this._aboutViewModel = aboutViewModel;
        this._deviceExclusivityService = deviceExclusivityService;
        this._gatewayService = gatewayService;
        this._settingsViewModel = settingsViewModel;
        this._loginDependencySetupService = new Lazy<ILoginDependencySetupService>(() => containerProvider.Resolve<ILoginDependencySetupService>());
 
        this.PaginationLayoutEditService = paginationLayoutEditService;
        this.SoftLoginService = softLoginService;
        this.ShellVisibilityService = shellVisibilityService;
        this.CdtManager = cdtManager;
        this.ApplicationSizeService = applicationSizeService;
        this.CloudHubUpgradeTracker = cloudhubUpgradeTracker;
        this.Toasts = new ObservableCollection<IToast>();

        this._systemVolumeChanger = systemVolumeChanger;
        // Keeps the bound MasterVolume in step with volume changes made outside the app; see
        // OnVolumeChanged.
        this._systemVolumeChanger.VolumeChanged += this.OnVolumeChanged;

        // UIThread subscriptions run their handlers on the UI thread because those handlers set
        // bound properties. The loopback and unauthorized handlers only write a field and enqueue
        // work, so they keep Prism's default publisher thread.
        this._eventAggregator.GetEvent<CloseFlyout>().Subscribe(this.OnCloseFlyout, ThreadOption.UIThread);
        this._eventAggregator.GetEvent<OpenFlyout>().Subscribe(this.OnOpenFlyout, ThreadOption.UIThread);
        this._eventAggregator.GetEvent<LoginCompleted>().Subscribe(this.OnLoginCompleted, ThreadOption.UIThread);
        this._eventAggregator.GetEvent<ShowToast>().Subscribe(this.OnShowToast, ThreadOption.UIThread);
        this._eventAggregator.GetEvent<LoopbackTestCompleted>().Subscribe(this.LoopbackTestCompleted);
        this._eventAggregator.GetEvent<RestUnauthorized>().Subscribe(this.OnRestUnauthorized);
        this._eventAggregator.GetEvent<PerformanceChanged>().Subscribe(this.OnPerformanceChanged, ThreadOption.UIThread);

        this.MouseDownCommand = new DelegateCommand(this.OnMouseDown);

        // Power mode changes are only logged. System time changes go straight to the refresh login
        // service.
        SystemEvents.PowerModeChanged += OnPowerModeChanged;
        SystemEvents.TimeChanged += refreshLoginService.OnSystemTimeChanged;

        // For example, 70 falls in the warning band and shows "Limited Internet connectivity". 40
        // falls in the error band and shows "Weak Network connection". 0 shows "No Network
        // connection", and 100 (wired) adds nothing.
        this._inetLimits["lowWarning"] = 60.1;//60.1 -- 80;
        this._inetLimits["highWarning"] = 80;
        this._inetLimits["lowError"] = 0;//0 -- 60
        this._inetLimits["highError"] = 60;

        this._networkConnectivityService = networkConnectivityService;
        this._statusResponseValidator = statusResponseValidator;
        // The handlers are attached before ProbeInternetConnection so that its result reaches
        // them. If the probe raises an event synchronously here, _concurrentActionQueue is still
        // null, and the ?. skips the status check for that event.
        this._networkConnectivityService.WirelessInternetAvailable += this.OnWirelessInternetAvailable;
        this._networkConnectivityService.WiredInternetAvailable += this.OnWiredInternetAvailable;
        this._networkConnectivityService.NoInternetConnection += this.OnNoInternetConnection;
        this._networkConnectivityService.ProbeInternetConnection();

        this._deviceExclusivityService.DeviceErrorStateChanged += this.OnDeviceErrorStateChanged;
        this.SoftLoginService.AuthTokenInvalidChanged += this.OnAuthTokenInvalidChanged;

        // The queue comes from the factory, and every status source sends CheckForErrorCondition
        // through it. It is started at the end of the constructor.
        this._concurrentActionQueue = concurrentActionQueueFactory.GetOrCreate();
        this._dynamicNeighborService = dynamicNeighborService;
        this.BusyLightService = busyLightService;

        this.PbxStartManager = pbxStartManager;
        this.PbxManager = pbxManager;
        // Neighbors stay hidden until OnLoginCompleted reads the product type.
        this._showNeighbors = false;

        // Relogin and logout only publish events that carry a reason string. The work itself is
        // done by whoever subscribes.
        this.ReloginCommand = new DelegateCommand(() =>
        {
            this._eventAggregator.GetEvent<ReLogin>().Publish("Login Diagnostics");
        });

        this.LogoutCommand = new DelegateCommand(() =>
        {
            this._eventAggregator.GetEvent<LogOff>().Publish(new LogOffMessage("Logoff Diagnostics", true));
        });

        // Command to toggle dynamic neighbor.
        this.ToggleNeighborCommand = new DelegateCommand(async () =>
        {
            this.LogService.Info("User clicked toggle button to update dynamic neighbor.");

            // The ToList before Select takes a snapshot of the current neighbors, so the id and
            // version list sent to the server is not affected when DynamicNeighbors is replaced
            // below.
            var oldNeighborsVersion = this.DynamicNeighborService.DynamicNeighbors
                .ToList()
                .Select(u => new DynamicNeighborItemWithVersion
                {
                    nbrUserId = u.Id,
                    version = u.Version
                })
                .ToList();

            StatusResponse? updateResponse;
            // When neighbors are enabled, the snapshot goes in toDisable; otherwise the same
            // snapshot goes in toRemove. The add and enable lists are always empty.
            if (this.DynamicNeighborService.IsNeighborEnabled)
            {
                updateResponse = await this.DynamicNeighborService.UpdateNeighborsSettings(
                        toAdd: new List<DynamicNeighborItem>(),
                        toEnable: new List<DynamicNeighborItemWithVersion>(),
                        toDisable: oldNeighborsVersion,
                        toRemove: new List<DynamicNeighborItemWithVersion>());
            }
            else
            {
                updateResponse = await this.DynamicNeighborService.UpdateNeighborsSettings(
                        toAdd: new List<DynamicNeighborItem>(),
                        toEnable: new List<DynamicNeighborItemWithVersion>(),
                        toDisable: new List<DynamicNeighborItemWithVersion>(),
                        toRemove: oldNeighborsVersion);
            }

            // On a success status, StatusMsg is parsed as a StatusResponse of DynamicNeighbor, and
            // its Data becomes the new neighbor list. A null Data is logged and reported as an
            // invalid response, and the current neighbors are left unchanged.
            if (updateResponse is not null && updateResponse.IsSuccessStatusCode)
            {
                var updatedNeighbors = JsonConvert.DeserializeObject<StatusResponse<DynamicNeighbor>>(updateResponse.StatusMsg).Data;
                if (updatedNeighbors is not null)
                {
                    notificationService.Publish("Neighbors were updated successfully!", NotificationLevel.Success);
                    // After the update, AnyNeighborSettingOn mirrors IsNeighborEnabled, and
                    // SerializedData holds the JSON of the new list ordered by UserName before the
                    // list is pushed to media.
                    this.DynamicNeighborService.AnyNeighborSettingOn = this.DynamicNeighborService.IsNeighborEnabled;
                    this.DynamicNeighborService.DynamicNeighbors = new ObservableCollection<DynamicNeighbor>(updatedNeighbors);
                    this.DynamicNeighborService.SerializedData = JsonConvert.SerializeObject(
                        this.DynamicNeighborService.DynamicNeighbors.OrderBy(n => n.UserName));
                    this.DynamicNeighborService.RefreshNeighborsIntoMedia(dynamicNeighborService.DynamicNeighbors);
                }
                else
                {
                    this.LogService.Error($"Backend returned null neighbor list when 200OK");
                    notificationService.Publish("Invalid response received, please contact system admin", DrameNix.Common.Components.Notifications.NotificationLevel.Error);
                }

                // Loading is cleared in both the success and the failure branch, so the UI leaves
                // its loading state whichever way the server answers.
                this.DynamicNeighborService.Loading = false;
            }
            else
            {
                if (updateResponse is not null)
                {
                    this.LogService.Error($"Failed to update neighbor result:{updateResponse.Status}, status message={updateResponse.StatusMsg}");
                    // A 417 status whose message contains "Partial success" gets its own
                    // notification. Every other failure status, and a null response, share the
                    // generic failure text.
                    if (updateResponse.Status == 417 && !string.IsNullOrEmpty(updateResponse.StatusMsg) && updateResponse.StatusMsg.Contains("Partial success"))
                    {
                        notificationService.Publish("Neighbor update partially succeeded, please contact your system admin", DrameNix.Common.Components.Notifications.NotificationLevel.Error);
                    }
                    else
                    {
                        notificationService.Publish("Failed to update neighbor settings, please contact your system admin", DrameNix.Common.Components.Notifications.NotificationLevel.Error);
                    }
                }
                else
                {
                    this.LogService.Error("Null status response when updating dynamic neighbors.");
                    notificationService.Publish("Failed to update neighbor settings, please contact your system admin", DrameNix.Common.Components.Notifications.NotificationLevel.Error);
                }

                this.DynamicNeighborService.Loading = false;
            }
        });
        // Each settings command sets OpenMode before it hands the settings view model to the main
        // view model, so the settings view opens on the chosen page.
        this.OpenApplicationSettingCommand = new DelegateCommand(() =>
        {
            this._settingsViewModel.OpenMode = SettingsViewModel.SettingsMode.Application;
            mainViewModel.CloseOpenInterfacesAndChangeView(this._settingsViewModel);
        });
        this.OpenNeighborSettingCommand = new DelegateCommand(() =>
        {
            this._settingsViewModel.OpenMode = SettingsViewModel.SettingsMode.Neighbors;
            mainViewModel.CloseOpenInterfacesAndChangeView(this._settingsViewModel);
        });
        this.OpenCdtSettingCommand = new DelegateCommand(() =>
        {
            this._settingsViewModel.OpenMode = SettingsViewModel.SettingsMode.CDT;
            mainViewModel.CloseOpenInterfacesAndChangeView(this._settingsViewModel);
        });
        this.OpenDiagnoseViewCommand = new DelegateCommand(() =>
        {
            this._eventAggregator.GetEvent<OpenChildWindow>().Publish(typeof(LogMonitorView));
        });
        this.OnTrayIconOpenWindow = new DelegateCommand(() =>
        {
            this.ShellVisibilityService.OpenCurrentWindow();
        });
        this.OnTrayIconExitApp = new DelegateCommand(() =>
        {
            this.ShellVisibilityService.ExitApplicationAsync(ExitFrom.Other);
        });

        // The queue is started last, after every handler that enqueues checks is attached. The
        // title starts as the version title, and OnLoginCompleted adds user details to it in Dev
        // and QA.
        this._concurrentActionQueue.Start();
        this.Title = this._aboutViewModel.QuabeViaVersionTitle;
    }

    public ICommand ToggleNeighborCommand { get; }
    public ICommand OpenApplicationSettingCommand { get; }
    public ICommand OpenNeighborSettingCommand { get; }
    public ICommand OpenDiagnoseViewCommand { get; }
    public DelegateCommand OnTrayIconOpenWindow { get; }
    public DelegateCommand OnTrayIconExitApp { get; }
    public IShellVisibilityService ShellVisibilityService { get; }
    public IPaginationLayoutEditService PaginationLayoutEditService { get; }
    public ICdtManager CdtManager { get; }
    public IDynamicNeighborService DynamicNeighborService => this._dynamicNeighborService;
    public IBusyLightService BusyLightService { get; }
    public IApplicationSizeService ApplicationSizeService { get; }
    public IChildWindowViewModel? ChildViewModel
    {
        get => this._childViewModel;
        set
        {
            // The unsubscribe runs before SetProperty, so this.ChildViewModel still returns the
            // old view model here.
            if (this._childViewModel is not null && value is null)
                this.ChildViewModel.PropertyChanged -= this.ChildViewModelPropertyChanged;
            // The handler is attached only when the value actually changed and is non-null.
            if (this.SetProperty(ref this._childViewModel, value) && this._childViewModel is not null)
                this.ChildViewModel.PropertyChanged += this.ChildViewModelPropertyChanged;
        }
    }

    private void ChildViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Reacts only to IsOpen turning false. Setting ChildViewModel to null then detaches this
        // handler through the setter.
        if (e.PropertyName.Equals(nameof(IChildWindowViewModel.IsOpen)) && !this.ChildViewModel!.IsOpen)
            this.ChildViewModel = null;
    }

    public string Icon
    {
        get
        {
            // Env.QA gives the QA icon path and Env.Dev gives the DEV path. Prod, or any other
            // value, gives the default icon.
            return this.EnvironmentService.Environment switch
            {
                Env.QA => "Assets/DrameNix_QA.ico",
                Env.Dev => "Assets/DrameNix_DEV.ico",
                _ => "Assets/DrameNix.ico"
            };
        }
    }

    public RecordingStorage? RecordingStorage
    {
        get => this._recordingStorage;
        set => this.SetProperty(ref this._recordingStorage, value);
    }

    /// <summary>
    /// The payload string is ignored. The recheck reflects whatever auth token state
    /// OnAuthTokenInvalidChanged last recorded.
    /// </summary>
    private void OnRestUnauthorized(string e)
    {
        this._concurrentActionQueue?.Enqueue(() =>
        {
            this.CheckForErrorCondition();
        });
    }

    private void LoopbackTestCompleted(bool passed)
    {
        // The flag is written before the check is queued, so the queued CheckForErrorCondition
        // sees the new result.
        this._loopbackTestPassed = passed;
        this._concurrentActionQueue?.Enqueue(() =>
        {
            this.CheckForErrorCondition();
        });
    }

    private void OnNoInternetConnection()
    {
        // A signal of zero lands in the error band and puts "No Network connection" in the status.
        // NetworkChanged subscribers learn that every network is offline.
        this.SignalStrength = 0;
        this.IsWireAvailable = false;
        this._concurrentActionQueue?.Enqueue(() => this.CheckForErrorCondition());
        this._eventAggregator.GetEvent<NetworkChanged>().Publish(new NetworkStatusInfo { Type = NetworkType.AllNetworkOffline });
    }

    private void OnWiredInternetAvailable(InternetConnectionChangesEventArgs args)
    {
        // A wired connection sets full strength, which is above every band, so no connectivity
        // warning appears while wired.
        this.SignalStrength = 100;
        this.IsWireAvailable = true;
        this._concurrentActionQueue?.Enqueue(() => this.CheckForErrorCondition());
        this._eventAggregator.GetEvent<NetworkChanged>().Publish(new NetworkStatusInfo { Type = NetworkType.WireAvailable });
    }

    private void OnWirelessInternetAvailable(InternetConnectionChangesEventArgs args)
    {
        // While a wire is available, the wireless strength is ignored and 100 is kept. Otherwise
        // the reported strength is used, so 70, for example, gives "Limited Internet
        // connectivity". IsWireAvailable is left unchanged here.
        this.SignalStrength = this.IsWireAvailable ? 100 : args.SignalStrength;
        this._concurrentActionQueue?.Enqueue(() => this.CheckForErrorCondition());
        this._eventAggregator.GetEvent<NetworkChanged>().Publish(new NetworkStatusInfo { Type = NetworkType.WirelessAvailable });
    }

    private void OnDeviceErrorStateChanged(DeviceErrorStateChangedEventArgs args)
    {
        // This follows the same pattern as the other handlers: record the flag, then queue the
        // recheck.
        this._exclusiveModeError = args.Error;
        this._concurrentActionQueue?.Enqueue(() =>
        {
            this.CheckForErrorCondition();
        });
    }

    private void OnAuthTokenInvalidChanged(AuthTokenInvalidChangedEventArgs args)
    {
        this._authTokenInvalidError = args.AuthTokenInvalid;
        this._concurrentActionQueue?.Enqueue(() =>
        {
            this.CheckForErrorCondition();
        });
    }

    /// <summary>
    /// Rebuilds the status from scratch on each call. It gathers messages into infoList and raises
    /// warning if any source warns, then publishes the result, so conditions that have cleared
    /// disappear on the next run.
    /// </summary>
    private void CheckForErrorCondition()
    {
        bool error = false;
        bool warning = false;
        List<string> infoList = new List<string>();

        if (!string.IsNullOrEmpty(this._performanceStatus))
        {
            infoList.Add(this._performanceStatus);
            // && binds tighter than ||, so this reads as "CPU red or memory red", with each part
            // guarded for null. A status string with neither part red adds its text without
            // setting a warning.
            if (this._cpuUsage is not null &&
                   this._cpuUsage.State == CpuUsageState.Red ||
                   this._memoryUsage is not null &&
                   this._memoryUsage.State == AvailableMemoryState.Red)
                warning = true;
        }

        if (!string.IsNullOrEmpty(this._vdiPerformanceStatus))
        {
            infoList.Add(this._vdiPerformanceStatus);
            if (this._vdiCpuUsage is not null &&
                   this._vdiCpuUsage.State == CpuUsageState.Red ||
                   this._vdiMemoryUsage is not null &&
                   this._vdiMemoryUsage.State == AvailableMemoryState.Red)
                warning = true;
        }

        // The upper band is checked first: 60.1 to 80 inclusive is limited connectivity, otherwise
        // 0 to 60 inclusive is weak or no connection. A negative value or one above 80 adds
        // nothing.
        if (this.SignalStrength >= this._inetLimits["lowWarning"] && this.SignalStrength <= this._inetLimits["highWarning"])
        {
            infoList.Add("Limited Internet connectivity");
            warning = true;
            this.LogService.Warn(infoList.Last());
        }
        else if (this.SignalStrength >= this._inetLimits["lowError"] && this.SignalStrength <= this._inetLimits["highError"])
        {
            infoList.Add(this.SignalStrength != 0 ? "Weak Network connection" : "No Network connection");
            warning = true;
            this.LogService.Warn(infoList.Last());
        }

        if (!this._loopbackTestPassed)
        {
            infoList.Add("Unable to make Voice UDP connection");
            warning = true;
            this.LogService.Warn(infoList.Last());
        }

        if (this._exclusiveModeError)
        {
            infoList.Add("Exclusive mode is not available");
            warning = true;
            this.LogService.Warn(infoList.Last());
        }

        // The flags and text are reset first. The gathered diagnostics are published only when
        // ShowDiagnose is set or the environment is not Prod; in Prod they are logged but not
        // shown.
        this.IsError = false;
        this.IsWarning = false;
        this.SystemStatus = string.Empty;
        if (this.EnvironmentService.ShowDiagnose || this.EnvironmentService.Environment != Env.Prod)
        {
            this.IsError = error;
            this.IsWarning = warning;
            this.SystemStatus = string.Join("\n", infoList);
        }

        // The auth message is appended in every environment, after a newline only when text
        // already exists. For example, in Prod without ShowDiagnose, SystemStatus becomes just the
        // auth message and IsWarning is true, even though the other warnings stay hidden.
        if (this._authTokenInvalidError)
        {
            if (!string.IsNullOrEmpty(this.SystemStatus))
                this.SystemStatus += "\n";
            this.SystemStatus += "Authentication failed. Please re-login to access Community, Settings and Favorites features.";
            this.IsWarning = true;
            this.LogService.Info(this.SystemStatus);
        }
    }

    public IPbxStartManager PbxStartManager { get; }

    public IPbxManager PbxManager { get; }

    public ICloudHubUpgradeTracker CloudHubUpgradeTracker { get; }

    public ICommand MouseDownCommand { get; set; }

    public ICommand UpdateApplicationCommand { get; set; }

    public string SystemStatus
    {
        get => this._systemStatus;
        set => this.SetProperty(ref this._systemStatus, value);
    }

    public string UserName
    {
        get => this._userName;
        set => this.SetProperty(ref this._userName, value);
    }

    public string Title
    {
        get => this._title;
        set => this.SetProperty(ref this._title, value);
    }

    public bool IsLoginCompleted => this._isLoginCompleted;

    public bool ShowNeighbors
    {
        get => this._showNeighbors;
        set => this.SetProperty(ref this._showNeighbors, value);
    }

    public bool IsError
    {
        get => this._error;
        set => this.SetProperty(ref this._error, value);
    }

    public bool IsWarning
    {
        get => this._warning;
        set => this.SetProperty(ref this._warning, value);
    }

    public double SignalStrength
    {
        get => this._signalStrength;
        set => this.SetProperty(ref this._signalStrength, value);
    }

    public bool IsWireAvailable
    {
        get => this._isWireAvailable;
        set => this.SetProperty(ref this._isWireAvailable, value);
    }

    /// <summary>
    /// There is no backing field: the getter reads the system volume each time, and OnVolumeChanged
    /// raises the change notification so that bindings read it again.
    /// </summary>
    public int MasterVolume
    {
        get => this._systemVolumeChanger.GetVolume();
        set => this._systemVolumeChanger.SetVolume(value);
    }

    public bool IsC2CLinkVisible
    {
        get => this._isC2CLinkVisible;
        set => this.SetProperty(ref this._isC2CLinkVisible, value);
    }

    public bool IsCDTLinkVisible
    {
        get => this._isCdtLinkVisible;
        set => this.SetProperty(ref this._isCdtLinkVisible, value);
    }

    public IUpdateService UpdateService
    {
        get => this._updateService;
        set => this.SetProperty(ref this._updateService, value);
    }

    public IEnvironmentService EnvironmentService
    {
        get;
    }

    public bool IsRightFlyoutOpen
    {
        get => this._isRightFlyoutOpen;
        set => this.SetProperty(ref this._isRightFlyoutOpen, value);
    }

    public string RightFlyoutHeader
    {
        get => this._rightFlyoutHeader;
        set => this.SetProperty(ref this._rightFlyoutHeader, value);
    }

    public bool IsBottomFlyoutOpen
    {
        get => this._isBottomFlyoutOpen;
        set => this.SetProperty(ref this._isBottomFlyoutOpen, value);
    }

    public string BottomFlyoutHeader
    {
        get => this._bottomFlyoutHeader;
        set => this.SetProperty(ref this._bottomFlyoutHeader, value);
    }

    public bool OpenToast
    {
        get => this._openToast;
        set => this.SetProperty(ref this._openToast, value);
    }

    public int ResourceUtilize
    {
        get => this._resourceUtilize;
        set => this.SetProperty(ref this._resourceUtilize, value);
    }

    public ObservableCollection<IToast> Toasts { get; set; }

    /// <summary>
    /// Suspend and Resume are always logged. StatusChange is logged only when the power line status
    /// differs from the last one seen.
    /// </summary>
    private void OnPowerModeChanged(object? sender, PowerModeChangedEventArgs e)
    {
        switch (e.Mode)
        {
            case PowerModes.Suspend:
                this.LogService.Info("Computer entering suspend mode");
                break;
            case PowerModes.Resume:
                this.LogService.Info("Computer resuming from suspend mode");
                break;
            case PowerModes.StatusChange:
                var currentStatus = System.Windows.Forms.SystemInformation.PowerStatus.PowerLineStatus;
                if (this._lastPowerStatus == currentStatus)
                    break;
                switch (currentStatus)
                {
                    case System.Windows.Forms.PowerLineStatus.Offline:
                        this.LogService.Info("Power source changed to battery");
                        break;
                    case System.Windows.Forms.PowerLineStatus.Online:
                        this.LogService.Info("Power source changed to plugged-in");
                        break;
                    case System.Windows.Forms.PowerLineStatus.Unknown:
                        this.LogService.Info("Power source is unknown");
                        break;
                }
                this._lastPowerStatus = currentStatus;
                break;
        }
    }

    /// <summary>
    /// Reverses OnLoginCompleted: it releases mouse capture, ends the busy light session, clears
    /// the recording storage, and returns the Dev and QA title to the plain version title. Then it
    /// navigates back through the login dependency service.
    /// </summary>
    public void OnLogOff()
    {
        System.Windows.Input.Mouse.Capture(null);
        this.BusyLightService.Logoff();

        this.RecordingStorage = null;

        if (this.EnvironmentService.Environment is Env.Dev or Env.QA)
            this.Title = this._aboutViewModel.QuabeViaVersionTitle;

        this._loginDependencySetupService.Value.Navigate();
        // Both flyouts are closed by publishing CloseFlyout, which this class handles itself in
        // OnCloseFlyout on the UI thread.
        this._eventAggregator.GetEvent<CloseFlyout>().Publish(FlyoutLocation.Right);
        this._eventAggregator.GetEvent<CloseFlyout>().Publish(FlyoutLocation.Bottom);
        if (this.ChildViewModel is FeatureAnnouncementViewModel featureAnnouncementViewModel)
            featureAnnouncementViewModel.Logout();
        // After every open Prism dialog window is closed, the neighbors link is hidden and
        // IsLoginCompleted reads false.
        CloseDialogs();
        this.ShowNeighbors = false;
        this._isLoginCompleted = false;
    }

    private static void CloseDialogs()
    {
        // With no current Application, the null-conditional yields null and nothing is closed.
        var dialogs = System.Windows.Application.Current?.Windows.OfType<Prism.Services.Dialogs.DialogWindow>();
        if (dialogs is null) return;
        foreach (var dialog in dialogs)
            dialog.Close();
    }

    /// <summary>
    /// A click in the shell while the bottom flyout is open asks the call history and button board
    /// flyouts to close. When that flyout is closed, the click does nothing.
    /// </summary>
    private void OnMouseDown()
    {
        if (this.IsBottomFlyoutOpen)
        {
            this._eventAggregator.GetEvent<CloseCallHistory>().Publish(string.Empty);
            this._eventAggregator.GetEvent<CloseButtonBoardFlyout>().Publish(string.Empty);
        }
    }

    private void OnVolumeChanged(int obj)
    {
        this.RaisePropertyChanged(nameof(this.MasterVolume));
    }

    private void OnShowToast(string toastText)
    {
        // A toast is dropped, not queued, when the visibility service is not the concrete
        // ShellVisibilityService or when its window is minimized or not visible.
        if (this.ShellVisibilityService is not ShellVisibilityService svc) return;
        if (svc.ShellWindow.WindowState == WindowState.Minimized ||
            svc.ShellWindow.Visibility != Visibility.Visible)
            return;

        var toast = new Toast(toastText);
        this.Toasts.Add(toast);

        this.OpenToast = true;
        // Each toast is removed 4 seconds later on the captured synchronization context, which is
        // the UI thread for this subscription. OpenToast turns false only when the last toast
        // leaves: toasts shown at 0s and 1s keep it open until 5s.
        Task.Factory
            .StartNew(() => Thread.Sleep((int)TimeSpan.FromSeconds(4).TotalMilliseconds))
            .ContinueWith(
                (task) =>
                {
                    this.Toasts.Remove(toast);
                    if (this.Toasts.Any())
                        return;
                    this.OpenToast = false;
                }, TaskScheduler.FromCurrentSynchronizationContext());
    }

    private void OnLoginCompleted(UserInfo userInfo)
    {
        // The login flag and ShowNeighbors are set before the user cache check, so they apply even
        // when no user info is cached. In that case everything after the check is skipped.
        this._isLoginCompleted = true;
        this.ShowNeighbors = this._productTypeService.CurrentProductType.AllowNeighbors;
        if (this._userInfoCacheService.Value == null)
        {
            return;
        }

        this.BusyLightService.Logon();

        // The dial tone product preference picks which link is shown. This class sets these flags
        // to true and nowhere sets them back.
        if (this._userPreferenceCacheService.General.DialToneProduct == DialPlanProduct.ClickToCall)
            this.IsC2CLinkVisible = true;
        if (this._userPreferenceCacheService.General.DialToneProduct == DialPlanProduct.CDT)
            this.IsCDTLinkVisible = true;
        this.UserName = this._userInfoCacheService.Value.UserName;

        // In Dev and QA, the title becomes the version title followed by a User segment with first
        // and last name and a Firm segment with the firm name.
        if (this.EnvironmentService.Environment is Env.Dev or Env.QA)
            this.Title = this._aboutViewModel.QuabeViaVersionTitle + "     User: " +
                         this._userInfoCacheService.Value.LoginInfo.FirstName + " " +
                         this._userInfoCacheService.Value.LoginInfo.LastName + "     Firm: " +
                         this._userInfoCacheService.Value.LoginInfo.FirmName;
    }

    private void OnOpenFlyout(FlyoutPayload flyoutPayload)
    {
        // Only the bottom flyout takes its header from the payload. Left and Top are accepted and
        // ignored, and any other enum value throws.
        switch (flyoutPayload.Location)
        {
            case FlyoutLocation.Right:
                this.IsRightFlyoutOpen = true;
                break;
            case FlyoutLocation.Bottom:
                this.IsBottomFlyoutOpen = true;
                this.BottomFlyoutHeader = flyoutPayload.Header;
                break;
            case FlyoutLocation.Left:
                break;
            case FlyoutLocation.Top:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private void OnCloseFlyout(FlyoutLocation flyoutLocation)
    {
        switch (flyoutLocation)
        {
            case FlyoutLocation.Right:
                this.IsRightFlyoutOpen = false;
                break;
            case FlyoutLocation.Bottom:
                this.IsBottomFlyoutOpen = false;
                break;
            case FlyoutLocation.Left:
                break;
            case FlyoutLocation.Top:
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(flyoutLocation), flyoutLocation, null);
        }
    }

    private void OnPerformanceChanged(object obj)
    {
        // The payload is cast without a type check, so an object that is not a PerformanceGauge
        // throws InvalidCastException here.
        PerformanceGauge? guage = (PerformanceGauge)obj;

        this._cpuUsage = guage.CpuUsageInfo;
        this._memoryUsage = guage.MemoryUsageInfo;
        this._performanceStatus = guage.StateInfo;
        this._vdiPerformanceStatus = guage.VdiStateInfo;

        // VDI usage is copied only when the VDI state string is not empty. When it is empty, the
        // VDI status text is cleared, so the check skips the VDI block and the older usage values
        // go unused.
        if (guage.VdiStateInfo != string.Empty)
        {
            this._vdiCpuUsage = guage.VdiCpuInfo;
            this._vdiMemoryUsage = guage.VdiMemoryInfo;
        }
        this._concurrentActionQueue?.Enqueue(() =>
        {
            this.CheckForErrorCondition();
        });
    }

    /// <summary>
    /// Disposes the volume changer and detaches the network and device handlers. The early return
    /// for a null network service also skips detaching the device handler.
    /// </summary>
    public void Dispose()
    {
        if (this._systemVolumeChanger != null)
            this._systemVolumeChanger.Dispose();

        if (this._networkConnectivityService == null) return;
        this._networkConnectivityService.WirelessInternetAvailable -= this.OnWirelessInternetAvailable;
        this._networkConnectivityService.WiredInternetAvailable -= this.OnWiredInternetAvailable;
        this._networkConnectivityService.NoInternetConnection -= this.OnNoInternetConnection;
        this._deviceExclusivityService.DeviceErrorStateChanged -= this.OnDeviceErrorStateChanged;
    }

    public ICommand ReloginCommand { get; }
    public ICommand LogoutCommand { get; }
    public ICommand OpenCdtSettingCommand { get; }
}
