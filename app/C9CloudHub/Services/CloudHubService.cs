/*
 * Connects application events (buttons, call wells, pages, call history, volume, registration
 * state, banners) to a connected USB desk device, and passes the device's key presses back into
 * the active display mode. Most public methods do cheap work on the caller's thread and enqueue
 * the rest on QueueService.Queue, so most reads and writes of Storage, the connected-device list
 * and ModeFactory.CurrentMode happen inside queued actions, in the order they were submitted.
 * InitAsync creates the device controller and may paint a logo before login. OnLogOn initializes
 * modes and the device, and ConnectDevice and DisconnectDevice maintain the device list, the
 * keep-alive heartbeat and the hub-speed preference. OnLogOff and SetOffline tear this state down.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Audio;
using ICloudHubDeviceService = C9CloudHub.Contracts.Audio.ICloudHubDeviceService;
using C9CloudHub.Contracts.Device;
using C9CloudHub.Contracts.Elements;
using C9CloudHub.Contracts.Elements.Buttons;
using C9CloudHub.Contracts.Elements.CallWells;
using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Modes;
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Contracts.Services;
using C9CloudHub.Elements;
using C9CloudHub.Elements.CallWells;
using C9CloudHub.Elements.Page;
using C9Logging.Contracts;
using MineTra.Contracts;
using C9CallTypes.CloudDialTone.Contracts.CallWellDialPad;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.CallWell;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Notification;
using DrameNix.Common.Extensions;
using DrameNix.Common.FunctionKeys;
using DrameNix.Common.Services;
using DrameNix.Contracts.Pagination;
using DrameNix.Contracts.Services;
using CloudHubHighSpeedModeSupport = DrameNix.Common.DialPadState.CloudHub.CloudHubHighSpeedModeSupport;
using Prism.Ioc;
using Prism.Mvvm;

namespace C9CloudHub.Services
{
    /// <summary>
    /// Raises property changes through Prism's BindableBase for the firmware, connection and
    /// hub-speed properties. It also keeps a list of ICloudhubListener instances, which queued work
    /// notifies when button caches change.
    /// </summary>
    public class CloudHubService : BindableBase, ICloudHubService, INotifiable<ICloudhubListener>
    {
        /// <summary>
        /// These are exact file names that the constructor looks up in the application base
        /// directory; a missing file leaves the matching property null.
        /// </summary>
        private const string LcdFirmwareFileName = "LcdCpuFirmware.dfu";
        private const string LcdBootloaderFileName = "LcdCpuBootloader.dfu";
        private const string LcdHexFirmwareFileName = "LcdCpuFirmware.hex";
        private const string CpuFirmwareFileName = "MainCpuFirmware.dfu";
        private const string CpuBootloaderFileName = "MainCpuBootloader.dfu";
        private const string CpuHexFirmwareFileName = "MainCpuFirmware.hex";
        private const string FirmwareVersionFileName = "fwversion.txt";
        /// <summary>
        /// Vendor and product ids passed to the device controller when it reads the hub's USB
        /// connection speed.
        /// </summary>
        private const int CloudHubHubVendorId = 11394;
        private const int CloudHubHubProductId = 769;
        private readonly string BaseDirectory;
        private readonly ILogService _logService;
        private readonly IList<ICloudHubDeviceController> _connectedDevices;
        private readonly ICloudHubDeviceControllerFactory _cloudHubDeviceControllerFactory;
        private readonly IContainerProvider _container;
        private readonly ICloud9DeviceInteropService _cloud9DeviceInteropService;
        private readonly IDesktopSettingsService _desktopSettingsService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IDndService _dndService;
        /// <summary>
        /// Single-slot gate shared by TrySetLogoScreenAsync and TryInitializeDeviceAfterLoginAsync,
        /// so pre-login logo painting and post-login device initialization never run at the same
        /// time.
        /// </summary>
        private readonly SemaphoreSlim _cloudHubStartupDeviceSemaphore = new SemaphoreSlim(1, 1);
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        private readonly IVdiModeService _vdiModeService;
        private readonly ICloudHubDeviceService _cloudHubDeviceService;
        private readonly ITaskFactory _taskFactory;
        private readonly IDeviceExclusivityService _deviceExclusivityService;
        private readonly ICloudHubFirmwareSourceProvider _firmwareSourceProvider;
        /// <summary>
        /// OnLogOn, OnLogOff and SetOffline write _isLoggedIn on the caller's thread before they
        /// enqueue anything. Queued work and the startup methods read it to choose between logo
        /// behaviour and live behaviour.
        /// </summary>
        private bool _isLoggedIn;
        private string _cloudHubFirmwareVersion;
        private bool _notified;
        private bool _anyDeviceConnection;
        /// <summary>
        /// Controls the current keep-alive chain. Each enable replaces it, so an older chain sees
        /// its own source cancelled and stops.
        /// </summary>
        private CancellationTokenSource _keepAliveCancellationToken;
        /// <summary>
        /// Time at which the current heartbeat wait began; KeepAliveExpired measures elapsed time
        /// from here.
        /// </summary>
        private DateTime? _lastKeepAliveTime;

        /// <summary>
        /// Listeners notified from queued work when button caches are added, removed or updated;
        /// RegisterListener refuses duplicates.
        /// </summary>
        private IList<ICloudhubListener> _listeners;
        private bool _isConnected;
        /// <summary>
        /// These four are resolved lazily from the container by the matching properties below, on
        /// first access.
        /// </summary>
        private IPaginationService _paginationService;
        private ICallHistoryService _callHistoryService;
        private ITraderDialPadService _traderDialPadService;
        private IMasterVolumeController _masterVolumeController;

        public CloudHubService(ILogService logService,
                ICloudHubStorage storage,
                ICloudHubQueueService queue,
                ICloudHubModeFactory modeFactory,
                ICloudHubDeviceControllerFactory cloudHubDeviceControllerFactory,
                ITaskFactory taskFactory,
                IDispatcherProvider dispatcherProvider,
                IContainerProvider container,
                ICloud9DeviceInteropService cloud9DeviceInteropService,
                INotificationService notificationService,
                IDesktopSettingsService desktopSettingsService,
                IUserPreferenceCacheService userPreferenceCacheService,
                ICloudHubSettingsService cloudhubSettingsService,
                IDndService dndService,
                ICloudHubDeviceService cloudHubDeviceService,
                IDeviceExclusivityService deviceExclusivityService,
                ICloudHubFirmwareSourceProvider firmwareSourceProvider,
                IApplicationSettingsCacheService applicationSettingsCacheService,
                IFunctionKeyService functionKeyService,
                IVdiModeService vdiModeService,
                ICloudHubCacheGenerator cloudHubCacheGenerator)
        {
            _logService = logService;
            BaseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // GetFiles with an exact name searches only the top level of the base directory, and
            // FirstOrDefault turns "not found" into null, so each file property may be null.
            LcdFirmwareFile = Directory.GetFiles(BaseDirectory, LcdFirmwareFileName).FirstOrDefault();
            LcdBootloaderFile = Directory.GetFiles(BaseDirectory, LcdBootloaderFileName).FirstOrDefault();
            LcdHexFile = Directory.GetFiles(BaseDirectory, LcdHexFirmwareFileName).FirstOrDefault();
            CpuFirmwareFile = Directory.GetFiles(BaseDirectory, CpuFirmwareFileName).FirstOrDefault();
            CpuBootloaderFile = Directory.GetFiles(BaseDirectory, CpuBootloaderFileName).FirstOrDefault();
            CpuHexFile = Directory.GetFiles(BaseDirectory, CpuHexFirmwareFileName).FirstOrDefault();
            FirmwareVersionFile = Directory.GetFiles(BaseDirectory, FirmwareVersionFileName).FirstOrDefault();
            // ApplicationSettingsCacheService and _applicationSettingsCacheService hold the same
            // instance, as do TaskFactory and _taskFactory; the code below uses both names.
            ApplicationSettingsCacheService = applicationSettingsCacheService;
            FunctionKeyService = functionKeyService;
            _vdiModeService = vdiModeService;
            CloudHubCacheGenerator = cloudHubCacheGenerator;
            _cloudHubDeviceControllerFactory = cloudHubDeviceControllerFactory;
            _container = container;
            _cloud9DeviceInteropService = cloud9DeviceInteropService;
            _connectedDevices = new List<ICloudHubDeviceController>();
            _desktopSettingsService = desktopSettingsService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _dndService = dndService;
            _taskFactory = taskFactory;
            _applicationSettingsCacheService = applicationSettingsCacheService;
            _listeners = new List<ICloudhubListener>();

            NotificationService = notificationService;
            CloudHubSettingsService = cloudhubSettingsService;
            _cloudHubDeviceService = cloudHubDeviceService;
            _deviceExclusivityService = deviceExclusivityService;
            _firmwareSourceProvider = firmwareSourceProvider;
            Storage = storage;
            QueueService = queue;
            ModeFactory = modeFactory;
            TaskFactory = taskFactory;
            // The cache item receives this while the constructor is still running;
            // DispatcherProvider is not yet assigned at this point.
            Storage.Leds = new CloudHubLedsCacheItem(this);
            DispatcherProvider = dispatcherProvider;
            // Init runs last, so every property it may read from this is already assigned. OnLogOn
            // enqueues Init again after login.
            modeFactory.Init(this);
        }

        /// <summary>
        /// The heartbeat sends a packet after each 22-second wait. The chain counts as expired once
        /// more than 45 seconds pass between starting a wait and running its send, which allows
        /// roughly 23 seconds of queue lag.
        /// </summary>
        public int KeepAliveTimespanInSeconds => 45;

        public int KeepAliveHeartbeatIntervalInSeconds => 22;

        /// <summary>
        /// ToggleKeepAlive sets KeepAliveRunning, and the loop clears it when it detects expiry;
        /// KeepAliveExpired always returns false while it is false.
        /// </summary>
        public bool KeepAliveRunning { get; set; }

        public bool KeepAliveTimedOut { get; set; }

        /// <summary>
        /// Enabling is refused outright when the keep-alive setting is off, but disabling always
        /// goes ahead. Only devices reporting CanEnableKeepAlive are touched. When there are none,
        /// nothing changes, not even KeepAliveRunning or the token, and a running chain ends at its
        /// next tick because it finds no devices.
        /// </summary>
        public void ToggleKeepAlive(bool enable)
        {
            if (!_applicationSettingsCacheService.EnableCloudhubKeepAlive && enable) return;
            var devices = _connectedDevices.Where(d => d.CanEnableKeepAlive).ToList();
            if (devices.Any())
            {
                _logService.Info(
                    $"CloudhubTrace=Cloudhub watchdog, keepAliveEnabled={enable},number of devices: {devices.Count}");
                foreach (var device in devices)
                {
                    device.ToggleKeepAlive(enable, KeepAliveTimespanInSeconds);
                }

                if (enable)
                {
                    // Cancelling the previous source before replacing it stops any chain already
                    // scheduled, so repeated enables do not leave two heartbeat loops running.
                    _keepAliveCancellationToken?.Cancel();
                    _keepAliveCancellationToken?.Dispose();
                    _keepAliveCancellationToken = new CancellationTokenSource();

                    DelayAndSendKeepAlive(DateTime.Now, _keepAliveCancellationToken);
                }
                else { _keepAliveCancellationToken?.Cancel(); }
                // Disabling only cancels the source; it is kept until the next enable disposes it.
                KeepAliveRunning = enable;
            }
        }

        /// <summary>
        /// Schedules one heartbeat: it waits the 22-second interval, queues the send, and then
        /// reschedules itself with a fresh timestamp. The chain ends when its token is cancelled or
        /// no capable device remains. On expiry it hands over to a new chain through
        /// ToggleKeepAlive.
        /// </summary>
        private void DelayAndSendKeepAlive(DateTime lastKeepAliveTime, CancellationTokenSource tokenSource)
        {
            _lastKeepAliveTime = lastKeepAliveTime;

            // ContinueWith without options runs even when the delay is cancelled, which is why the
            // continuation checks the token before doing anything.
            _taskFactory.Delay(TimeSpan.FromSeconds(KeepAliveHeartbeatIntervalInSeconds), tokenSource.Token
                ).ContinueWith(_ =>
                {
                    if (tokenSource.IsCancellationRequested) { return; }
                    // The send runs on the queue so it is ordered with all other device work. The
                    // token is checked again because cancellation can arrive while the action
                    // waits in the queue.
                    QueueService.Queue.Enqueue(() =>
                    {
                        if (tokenSource.IsCancellationRequested) { return; }

                        var devices = _connectedDevices.Where(d => d.CanEnableKeepAlive).ToList();
                        if (!devices.Any()) { return; }

                        _logService.Trace("CloudhubTrace=Sending Cloudhub watchdog keep alive packet");
                        foreach (var device in devices) { device.SendKeepAlive(); }


                        // Example: the wait starts at t=0 and ends at t=22, but a busy queue only
                        // runs this action at t=50. Since 50 > 45, the screens are repainted and
                        // keep-alive is re-enabled with a new source instead of scheduling the
                        // next tick.
                        if (KeepAliveExpired())
                        {
                            // Cleared first, so expiry reads false until ToggleKeepAlive(true)
                            // sets it again; it stays false if that call returns early.
                            KeepAliveRunning = false;
                            _logService.Warn(
                                $"Keep alive timed out, refreshing cloudhub screen and turning on keep alive again");
                            ModeFactory.CurrentMode?.RefreshAll(this);
                            ToggleKeepAlive(true);
                        }
                        else
                        {
                            DelayAndSendKeepAlive(DateTime.Now, tokenSource);
                        }
                    });
                });
        }

        /// <summary>
        /// True only while the setting is on, a chain is running and a start time exists. Elapsed
        /// time uses DateTime.Now, so a change to the local clock also shifts the result.
        /// </summary>
        public bool KeepAliveExpired() =>
            _applicationSettingsCacheService.EnableCloudhubKeepAlive
            && KeepAliveRunning
            && _lastKeepAliveTime.HasValue
            && (DateTime.Now - _lastKeepAliveTime.Value).TotalSeconds > KeepAliveTimespanInSeconds;

        /// <summary>
        /// Paths found by the constructor; each is null when its file was absent from the base
        /// directory.
        /// </summary>
        public string CpuFirmwareFile { get; }

        public string CpuBootloaderFile { get; }

        public string CpuHexFile { get; }

        public string FirmwareVersionFile { get; }

        public string LcdFirmwareFile { get; }

        public string LcdBootloaderFile { get; }

        public string LcdHexFile { get; }

        public string RequiredFirmwareVersion { get; set; }

        /// <summary>
        /// Setting a different value also raises SupportsCloudHubHighSpeedMode, which depends on
        /// this version; an equal value raises nothing.
        /// </summary>
        public string CloudHubFirmwareVersion
        {
            get => _cloudHubFirmwareVersion;
            set
            {
                if (SetProperty(ref _cloudHubFirmwareVersion, value))
                {
                    RaisePropertyChanged(nameof(SupportsCloudHubHighSpeedMode));
                }
            }
        }

        /// <summary>
        /// These are computed on every read. ConnectDevice and DisconnectDevice raise their change
        /// notifications, since nothing else signals that the hub speed may have changed.
        /// </summary>
        public string ActiveIoTransportDescription => GetActiveIoTransportDescription();

        public bool? CurrentCloudHubHighSpeedMode => GetCurrentCloudHubHighSpeedMode();

        public bool SupportsCloudHubHighSpeedMode =>
            CloudHubHighSpeedModeSupport.IsSupported(CloudHubFirmwareVersion);

        /// <summary>
        /// Changes only through ConnectDevice and DisconnectDevice, both from queued work. On an
        /// actual change, the interop service is told through the dispatcher; an unchanged value
        /// sends nothing.
        /// </summary>
        public bool AnyDeviceConnected
        {
            get => _anyDeviceConnection;
            private set
            {
                if (SetProperty(ref _anyDeviceConnection, value))
                {
                    DispatcherProvider.Dispatcher.Invoke(() =>
                    {
                        _cloud9DeviceInteropService.CloudHubOnAnyDeviceConnected(_anyDeviceConnection);
                    });
                }
            }
        }

        public IApplicationSettingsCacheService ApplicationSettingsCacheService { get; }

        public INotificationService NotificationService { get; }

        public ICloudHubSettingsService CloudHubSettingsService { get; }

        public ICloudHubUpgradeableDeviceController CloudHubDeviceController { get; private set; }

        public ICloudHubCacheGenerator CloudHubCacheGenerator { get; }

        /// <summary>
        /// Resolved from the container on first read rather than in the constructor; later reads
        /// reuse the same instance.
        /// </summary>
        public IPaginationService PaginationService
        {
            get
            {
                if (_paginationService == null)
                {
                    _paginationService = _container.Resolve<IPaginationService>();
                }
                return _paginationService;
            }
        }

        /// <summary>
        /// Until something reads this property, OnRefreshMissedCalls receives no events. The
        /// handler is attached once, when the service is first resolved.
        /// </summary>
        public ICallHistoryService CallHistoryService
        {
            get
            {
                if (_callHistoryService == null)
                {
                    _callHistoryService = _container.Resolve<ICallHistoryService>();
                    _callHistoryService.RefreshUnseenCallHistoryEvent += OnRefreshMissedCalls;
                }
                return _callHistoryService;
            }
        }

        public ITraderDialPadService TraderDialPadService
        {
            get
            {
                if (_traderDialPadService == null)
                {
                    _traderDialPadService = _container.Resolve<ITraderDialPadService>();
                }
                return _traderDialPadService;
            }
        }

        public IMasterVolumeController MasterVolumeController
        {
            get
            {
                if (_masterVolumeController == null)
                {
                    _masterVolumeController = _container.Resolve<IMasterVolumeController>();
                }
                return _masterVolumeController;
            }
        }

        public ICloudHubStorage Storage { get; }

        public ICloudHubQueueService QueueService { get; }

        public ICloudHubModeFactory ModeFactory { get; }

        public IDispatcherProvider DispatcherProvider { get; }

        /// <summary>
        /// ButtonStore and AudioDeviceManager stay null until OnLogOn resolves them, so methods
        /// that use ButtonStore need a login first.
        /// </summary>
        public IButtonStore ButtonStore { get; private set; }

        public IAudioDeviceManager AudioDeviceManager { get; private set; }
        public ITaskFactory TaskFactory { get; }

        public IFunctionKeyService FunctionKeyService { get; }

        public bool IsConnected
        {
            get => _isConnected;
            set => SetProperty(ref _isConnected, value);
        }

        public bool PossiblyReset { get; set; }

        /// <summary>
        /// Most mode-facing updates follow this shape. The call is enqueued, so it runs after
        /// earlier device work and against whatever mode is current when it executes, not when it
        /// was requested.
        /// </summary>
        public void UpdateCallWell(ICallWellItem callWellItem)
        {
            QueueService.Queue.Enqueue(() => ModeFactory.CurrentMode.UpdateCallWell(this, callWellItem));
        }

        public void RefreshCallDurationCallWell(ICloudHubCallWell callWell)
        {
            QueueService.Queue.Enqueue(() => ModeFactory.CurrentMode.RefreshCallDuration(this, callWell));
        }

        /// <summary>
        /// Items already in ButtonLookUp are ignored. Otherwise the cache is built once and stored
        /// before the mode paints the button, and then listeners receive the new cache.
        /// </summary>
        public void AddButton(IDialPadItem toAdd)
        {
            QueueService.Queue.Enqueue(() =>
            {
                if (!Storage.ButtonLookUp.ContainsKey(toAdd))
                {
                    var value = CloudHubCacheGenerator.GenerateCloudHubCache(this, toAdd);
                    Storage.ButtonLookUp[toAdd] = value;

                    ModeFactory.CurrentMode.UpdateButton(this, toAdd);

                    foreach (var listener in _listeners) listener?.AddButton(value, this);
                }
            });
        }

        /// <summary>
        /// Removes the cache and informs listeners; the current mode is not asked to repaint here.
        /// </summary>
        public void RemoveButton(IDialPadItem toRemove)
        {
            QueueService.Queue.Enqueue(() =>
            {
                if (Storage.ButtonLookUp.TryGetValue(toRemove, out var cloudHubCacheItem))
                {
                    Storage.ButtonLookUp.Remove(toRemove);
                    foreach (var listener in _listeners) listener?.RemoveButton(cloudHubCacheItem, this);
                }
            });
        }

        /// <summary>
        /// Storage is written before the mode's ToggleMic reads it, so the repaint shows the new
        /// state.
        /// </summary>
        public void ToggleMic(bool on)
        {
            QueueService.Queue.Enqueue(() =>
            {
                Storage.MicOn = on;

                ModeFactory.CurrentMode.ToggleMic(this);
            });
        }

        public void ResetInternalAmp()
        {
            QueueService.Queue.Enqueue(() => ModeFactory.CurrentMode.ResetInternalAmp(this));
        }

        /// <summary>
        /// The session is marked logged out at once, so startup and keep-alive paths see it
        /// immediately. Teardown runs on the queue after the mic-off action enqueued just before
        /// it. The returned source completes once Storage and the device list are cleared. The
        /// device service's LogOff runs after that, so a caller continuing on completion may run
        /// first.
        /// </summary>
        public TaskCompletionSource<object> OnLogOff()
        {
            _logService.Info("CloudHubService: OnLogOff started.");
            _isLoggedIn = false;

            ToggleMic(false);

            var tcs = new TaskCompletionSource<object>();
            QueueService.Queue.Enqueue(() =>
            {
                _logService.Info("CloudHubService: Mode Logoff started.");
                ModeFactory.CurrentMode.OnLogOff(this);
                _logService.Info("CloudHubService: Mode Logoff finished.");

                _logService.Info("CloudHubService: ToggleKeepAlive started.");
                ToggleKeepAlive(false);
                _logService.Info("CloudHubService: ToggleKeepAlive finished.");

                // Blocks the queue worker for 250 ms between stopping keep-alive and logging
                // devices off; every other queued action waits through this pause.
                Thread.Sleep(250);

                _logService.Info("CloudHubService: Device Logoff started.");
                // Devices are logged off, and then Storage and the list are cleared. The list
                // refills only through ConnectDevice insertions made while logged in.
                _connectedDevices?.ForEach(d => d.OnLogOff());
                _logService.Info("CloudHubService: Device Logoff finished.");

                Storage.Clear();
                _connectedDevices?.Clear();

                tcs.SetResult(null);
                _logService.Info("CloudHubService: OnLogOff finished.");

                _cloudHubDeviceService.LogOff();
            });

            return tcs;
        }

        /// <summary>
        /// Both message arguments are ignored; the only effect is a switch to the Available mode on
        /// the queue.
        /// </summary>
        public void FirmwareNotification(string leftMessage, string rightMessage)
        {
            QueueService.Queue.Enqueue(() =>
            {
                ModeFactory.SwitchMode(CloudHubMode.Available);
            });
        }

        /// <summary>
        /// AudioDeviceManager and ButtonStore are resolved once and kept for later logins. Mode
        /// initialization is queued, while device initialization starts without being awaited.
        /// TryInitializeDeviceAfterLoginAsync catches and logs its own exceptions.
        /// </summary>
        public void OnLogOn()
        {
            _logService.Info(
                $"Cloudhub keep alive enabled : {_applicationSettingsCacheService.EnableCloudhubKeepAlive}");

            if (AudioDeviceManager == null)
                AudioDeviceManager = _container.Resolve<IAudioDeviceManager>();

            if (ButtonStore == null)
                ButtonStore = _container.Resolve<IButtonStore>();

            _isLoggedIn = true;

            QueueService.Queue.Enqueue(() => ModeFactory.Init(this));
            TryInitializeDeviceAfterLoginAsync();
        }

        /// <summary>
        /// Waits for any logo setup to finish and then checks login again, because a logoff may
        /// have happened while it waited. It also skips when no controller exists.
        /// </summary>
        private async Task TryInitializeDeviceAfterLoginAsync()
        {
            await _cloudHubStartupDeviceSemaphore.WaitAsync();

            try
            {
                if (!_isLoggedIn || CloudHubDeviceController == null)
                {
                    return;
                }

                await CloudHubDeviceController.TryInitializeDevice();
            }
            catch (Exception ex)
            {
                _logService.Error(ex, "Exception when initializing CloudHub device after login");
            }
            finally
            {
                // Released in finally, so a failed initialization never blocks later logo or login
                // attempts.
                _cloudHubStartupDeviceSemaphore.Release();
            }
        }

        /// <summary>
        /// Sends one logo packet to both displays and turns off the LEDs for this controller. It
        /// runs both from queued work and from TrySetLogoScreenAsync, and any exception becomes a
        /// warning so callers carry on.
        /// </summary>
        public void PrintLogoScreen(ICloudHubDeviceController deviceController)
        {
            try
            {
                var logoPacket = PageUsbPacket.LogoPage();
                deviceController.SendToDevice(VirtualDevice.DisplayTwo, logoPacket);
                deviceController.SendToDevice(VirtualDevice.DisplayOne, logoPacket);
                Storage.Leds.TurnOffFromTargetDevice(deviceController);
            }
            catch (Exception ex)
            {
                _logService.Warn($"failed to print logo screen due to {ex.Message} from {nameof(PrintLogoScreen)}");
            }

        }

        /// <summary>
        /// The call well decides from cancellationId whether the cancellation applies; only then is
        /// the current call well repainted.
        /// </summary>
        public void TryCancelCallWellVolumeMode(ICloudHubCallWell callWell, Guid? cancellationId)
        {
            QueueService.Queue.Enqueue(() =>
            {
                var isCurrent = callWell.TryCancelVolumeMode(cancellationId);

                if (isCurrent) ModeFactory.CurrentMode.RepaintCurrentCallWell(this, callWell, CloudHubCallWellSyncResult.RefreshUi);
            }
            );
        }

        /// <summary>
        /// Page caches are built on the caller's thread before queuing, so only the mode update
        /// waits in the queue.
        /// </summary>
        public void UpdatePages(IList<IPage> pages, IPage pageOne, IPage favoritePage)
        {
            var value = pages.Select(CloudHubCacheGenerator.GenerateStaticCloudHubCache).ToList();
            var pageOneCache = CloudHubCacheGenerator.GenerateStaticCloudHubCache(pageOne);
            var favoritePageCache = CloudHubCacheGenerator.GenerateStaticCloudHubCache(favoritePage);
            QueueService.Queue.Enqueue(() =>
            {
                ModeFactory.CurrentMode.UpdatePages(this, value, pageOneCache, favoritePageCache);
            });
        }

        /// <summary>
        /// The entries are wrapped on the caller's thread. The queued work replaces the history
        /// cache wholesale and resets paging to the first page, without triggering a repaint.
        /// </summary>
        public void InitiateCallHistoryEntries(IList<ICallHistoryEntry> entries)
        {
            var chEntries = entries.Select(entry => new CloudHubCallHistoryEntry(entry)).Cast<ICloudHubCallHistoryEntry>().ToList();
            QueueService.Queue.Enqueue(() =>
            {
                Storage.HistoryModeCurrentPageIndex = 0;
                Storage.HistoryPageCloudHubCache = new HistoryPageCloudHubCache(chEntries);

            });
        }

        /// <summary>
        /// Moves the entry to the top. The removal succeeds only if the list considers the new
        /// wrapper equal to the stored one, and then a fresh wrapper is inserted at index 0.
        /// Nothing happens until InitiateCallHistoryEntries has created the cache.
        /// </summary>
        public void AddOrUpdateCallHistoryEntry(ICallHistoryEntry toUpdate, bool doRefreshHistory)
        {
            QueueService.Queue.Enqueue(() =>
            {
                if (Storage.HistoryPageCloudHubCache != null)
                {
                    Storage.HistoryPageCloudHubCache.CallHistoryEntries.Remove(new CloudHubCallHistoryEntry(toUpdate));
                    Storage.HistoryPageCloudHubCache.CallHistoryEntries.Insert(0, new CloudHubCallHistoryEntry(toUpdate));

                    if (doRefreshHistory)
                    {
                        ModeFactory.CurrentMode.RefreshHistory(this);
                    }
                }
            });
        }

        /// <summary>
        /// Unlike the add path, a repaint is still requested when no history cache exists.
        /// </summary>
        public void RemoveCallHistoryEntry(ICallHistoryEntry toRemove, bool doRefreshHistory)
        {
            QueueService.Queue.Enqueue(() =>
            {
                Storage.HistoryPageCloudHubCache?.CallHistoryEntries.Remove(new CloudHubCallHistoryEntry(toRemove));

                if (doRefreshHistory)
                {
                    ModeFactory.CurrentMode.RefreshHistory(this);
                }
            });
        }

        /// <summary>
        /// Reads the unseen count on the event's thread and queues an update only when it differs
        /// from the stored count. The navigators are then repainted with the new value.
        /// </summary>
        private void OnRefreshMissedCalls(object sender, EventArgs args)
        {
            var count = CallHistoryService.GetUnseenCallHistoryCount();

            if (Storage.UnseenCallHistoryCount != count)
                QueueService.Queue.Enqueue(() =>
                {
                    Storage.UnseenCallHistoryCount = count;

                    ModeFactory.CurrentMode.UpdateNavigators(this);
                });
        }

        public void ResetUnseenCallHistoryCount()
        {
            CallHistoryService.ResetUnseenCallHistoryCount();
        }

        /// <summary>
        /// Only leaves AdjustVolume mode; any other current mode is left as it is.
        /// </summary>
        public void TryCancelAdjustVolumeMode()
        {
            QueueService.Queue.Enqueue(() =>
            {
                if (ModeFactory.CurrentMode.Mode == CloudHubMode.AdjustVolume)
                    ModeFactory.SwitchMode(CloudHubMode.Available);
            });
        }

        /// <summary>
        /// Repaints when the dial pad moved to another device, when its entry text changed, or when
        /// the selected extension is a different object from the previous one. That last check
        /// compares references, not values.
        /// </summary>
        public void RefreshDialPadProgressCallWell(AudioDeviceTarget openDialPadDevice, string currentEntry)
        {
            QueueService.Queue.Enqueue(() =>
            {
                var callWellDialToneDialPadItem = ButtonStore.GetTraderDialPadService().GetCallWellDialToneDialPadItem();
                var digitSelectionChanged = callWellDialToneDialPadItem != null
                    && !ReferenceEquals(
                        callWellDialToneDialPadItem.DialPadButtonPad.SelectedExtension,
                        callWellDialToneDialPadItem.DialPadButtonPad.PreviousSelectedExtension);

                if (Storage.DialPadDevice != openDialPadDevice ||
                    Storage.DialPadEntry != currentEntry ||
                    digitSelectionChanged)
                {
                    ModeFactory.CurrentMode.RefreshDialPadProgress(this, currentEntry, openDialPadDevice);
                }
            });
        }

        /// <summary>
        /// Reads Storage directly, not through the queue. It returns the entry through GetLast(50)
        /// only to the device that owns it, and emptyText to other devices or when the entry is
        /// empty.
        /// </summary>
        public string GetDialPadProgress(AudioDeviceTarget device, string emptyText)
        {
            return Storage.DialPadDevice == device && !string.IsNullOrEmpty(Storage.DialPadEntry)
                ? Storage.DialPadEntry.GetLast(50)
                : emptyText;
        }

        /// <summary>
        /// Passes straight to ButtonStore and marks the request as coming from the device;
        /// ButtonStore must already be resolved by OnLogOn.
        /// </summary>
        public void ToggleDynamicGroupIntercomCallWell(AudioDeviceTarget audioDeviceTarget)
        {
            ButtonStore.ToggleDynamicGroupIntercomDialPad(ToggleIntercomDialPadFrom.C9Device, audioDeviceTarget, null);
        }

        /// <summary>
        /// Skips the repaint when the stored flag already matches.
        /// </summary>
        public void UpdateIsCdtExclusiveHold(bool isCdtExclusiveHold)
        {
            QueueService.Queue.Enqueue(() =>
            {
                if (Storage.IsCdtExclusiveHold != isCdtExclusiveHold)
                {
                    Storage.IsCdtExclusiveHold = isCdtExclusiveHold;
                    ModeFactory.CurrentMode.UpdateCdtExclusiveHold(this);
                }
            });
        }

        /// <summary>
        /// Finds the next or previous page half that holds at least one selectable button. Each
        /// page has two halves: the first frontPanelButtonCount items (left, isRight false) and the
        /// rest (right). Searching forward visits a page's left half, then its right half, then the
        /// next page's left half. Searching backward reverses this order. Page indexes wrap, and
        /// isRight reports the chosen half.
        /// </summary>
        public IPageCloudHubCache GetValidPageCache(ICloudHubService cloudHubService,
            IPageCloudHubCache currentPageCache, bool skipCurrent, bool searchNext, ref bool isRight)
        {
            // Example: with MaxItemsToDisplay 16, each half holds 8, so items 0 to 7 form the left
            // half and items 8 onward the right half.
            var frontPanelButtonCount = cloudHubService.Storage.PageOne.MaxItemsToDisplay / 2;
            // currentPageCache is expected to be one of Storage.Pages. Pages are read from the
            // cloudHubService argument, not from this instance.
            var currentPageIndex = cloudHubService.Storage.Pages.IndexOf(currentPageCache);
            var referenceIsRight = isRight;
            var offSetIndex = currentPageIndex;

            var pageFilter = referenceIsRight;

            //if skip current is false, then check whether current page has any valid items
            //if true, return current page
            if (!skipCurrent)
            {
                // A button is selectable when it is a non-pending Intercom button or a CDT box
                // item. Because && binds tighter than ||, CDT box items count whatever their call
                // type.
                var hasItem = (isRight ? currentPageCache.Items.Skip(frontPanelButtonCount) : currentPageCache.Items.Take(frontPanelButtonCount))
                .Any(i =>
                     i.CallType == CallType.Intercom && !(i is IPendingButton) || i is ICdtBoxOnDialPadItem);
                if (hasItem) { return currentPageCache; }
            }

            // Ends at the latest when the walk returns to the starting half. Example with three
            // pages, starting on page 0 right and searching forward: the walk checks page 1 left,
            // page 1 right, page 2 left, page 2 right and page 0 left, and then reaches page 0
            // right.
            while (true)
            {
                if (searchNext)
                {
                    if (pageFilter)
                    {
                        ++offSetIndex;
                        if (offSetIndex == cloudHubService.Storage.Pages.Count) { offSetIndex = 0; }
                        pageFilter = false;
                    }
                    else
                    {
                        pageFilter = true;
                    }
                }
                else
                {
                    if (pageFilter) { pageFilter = false; }
                    else
                    {
                        pageFilter = true;
                        --offSetIndex;
                        if (offSetIndex < 0) { offSetIndex = cloudHubService.Storage.Pages.Count - 1; }
                    }
                }

                // Back at the starting half, the starting page is returned without testing it
                // again, so skipCurrent true still yields the current page when no other half
                // qualifies.
                if (currentPageIndex == offSetIndex && referenceIsRight == pageFilter)
                {
                    isRight = pageFilter;
                    return cloudHubService.Storage.Pages[offSetIndex];
                }

                var foundPageCache = cloudHubService.Storage.Pages[offSetIndex];

                var items = pageFilter
               ? foundPageCache.Items.Skip(frontPanelButtonCount)
               : foundPageCache.Items.Take(frontPanelButtonCount);

                var hasItem = items.Any(i => i.CallType == CallType.Intercom && !(i is IPendingButton) || i is ICdtBoxOnDialPadItem);

                if (hasItem)
                {
                    isRight = pageFilter;
                    return foundPageCache;
                }
            }
        }

        /// <summary>
        /// Asks the mode only when the selection differs from Storage.PreSelectedDevice; this
        /// method does not write Storage itself.
        /// </summary>
        public void UpdatePreSelectedDevice(AudioDeviceTarget selectedDevice)
        {
            QueueService.Queue.Enqueue(() =>
            {
                if (Storage.PreSelectedDevice != selectedDevice)
                {
                    ModeFactory.CurrentMode.SetDevicePreSelection(this, selectedDevice);
                }
            });
        }

        /// <summary>
        /// Acts only when this device owns a non-empty dial-pad entry, checked on the caller's
        /// thread outside the queue. DialPadDelete follows the same rule.
        /// </summary>
        public void ClearDialPad(AudioDeviceTarget device)
        {
            if (Storage.DialPadDevice == device && !string.IsNullOrEmpty(Storage.DialPadEntry))
            {
                TraderDialPadService.ClearDialPad(device);
            }
        }

        public void DialPadDelete(AudioDeviceTarget device)
        {
            if (Storage.DialPadDevice == device && !string.IsNullOrEmpty(Storage.DialPadEntry))
            {
                TraderDialPadService.DialPadBackSpace(device);
            }
        }

        /// <summary>
        /// Forwarded to the mode every time, without comparing against a stored volume.
        /// </summary>
        public void SetMasterVolume(int masterVolume)
        {
            QueueService.Queue.Enqueue(() => ModeFactory.CurrentMode.UpdateMasterVolume(this, masterVolume));
        }

        /// <summary>
        /// The button repaint and listener call happen only when a cache exists and its Sync
        /// reports a change. With isCallWellAffected, the current call well and the microphone are
        /// repainted when they match the item, whether or not the cache changed. Listeners then
        /// receive buttonCache, which is null if the item had no cache.
        /// </summary>
        public void UpdateButton(IDialPadItem dialPadItem, bool isCallWellAffected = false)
        {
            QueueService.Queue.Enqueue(() =>
            {
                if (Storage.ButtonLookUp.TryGetValue(dialPadItem, out var buttonCache) && buttonCache.Sync(this))
                {
                    ModeFactory.CurrentMode.UpdateButton(this, dialPadItem, isCallWellAffected);

                    foreach (var listener in _listeners) listener?.UpdateButton(buttonCache, this);
                }

                if (isCallWellAffected)
                {
                    var currentCallWell = Storage.GetCurrentCallWell();

                    if (currentCallWell?.IsMatched(dialPadItem) == true)
                    {
                        ModeFactory.CurrentMode.UpdateCallWell(this, currentCallWell);

                        foreach (var listener in _listeners) listener?.UpdateButton(buttonCache, this);
                    }

                    if (Storage.Microphone.IsMatched(dialPadItem))
                    {
                        ModeFactory.CurrentMode.SetMicMuteState(this, Storage.Microphone);

                        foreach (var listener in _listeners) listener?.UpdateButton(buttonCache, this);
                    }
                }
            });
        }

        /// <summary>
        /// Runs on the caller's thread, not the queue, and only for PBX call wells; the sync result
        /// tells the mode what to repaint.
        /// </summary>
        public void ResyncCurrentPbxCallwell()
        {
            var callWell = Storage.GetCurrentCallWell();
            if (callWell is ICloudHubPbxCallWell pbxCallWell)
            {
                var result = pbxCallWell.Sync(this);
                ModeFactory.CurrentMode.RepaintCurrentCallWell(this, callWell, result);
            }
        }

        public void TryDisplayCallWellVolumeMode(IDialPadItem item, int volume)
        {
            QueueService.Queue.Enqueue(() => ModeFactory.CurrentMode.UpdateCallWellVolume(this, item, volume));
        }

        public void TryDisplayPbxCallWellVolumneMode(IConnectionUnderlying connectionUnderlying, int volume)
        {
            QueueService.Queue.Enqueue(() => ModeFactory.CurrentMode.UpdatePbxCallWellVolume(this, connectionUnderlying, volume));
        }

        public void SetCallWell(ICallWellItem callWellItem)
        {
            QueueService.Queue.Enqueue(() =>
            {
                ModeFactory.CurrentMode.SetCallWell(this, callWellItem);
            });
        }

        /// <summary>
        /// Acts only when the stored default for this call type is missing or different. Setting
        /// UnpolledOutgoingPageOrIC also repaints OutgoingPage with the same device. Listeners
        /// receive every button cache whose item has exactly this call type.
        /// </summary>
        public void UpdateDefaultDevice(CallType callType, AudioDeviceTarget defaultDevice)
        {
            QueueService.Queue.Enqueue(() =>
            {
                if (!Storage.DefaultDeviceLookUp.TryGetValue(callType, out var device) || device != defaultDevice)
                {
                    Storage.DefaultDeviceLookUp[callType] = defaultDevice;

                    ModeFactory.CurrentMode.UpdateDefaultDevice(this, callType, defaultDevice);

                    if (callType == CallType.UnpolledOutgoingPageOrIC)
                        ModeFactory.CurrentMode.UpdateDefaultDevice(this, CallType.OutgoingPage,
                            defaultDevice);
                    if (callType == CallType.Intercom)
                        ModeFactory.CurrentMode.UpdateDefaultDevice(this, CallType.Intercom,
                            defaultDevice);

                    var list = Storage.ButtonLookUp.Where(kvp => kvp.Key.CallType == callType).Select(kvp => kvp.Value)
                    .ToList();

                    foreach (var listener in _listeners) listener?.UpdateButtons(list, this);
                }
            });
        }

        /// <summary>
        /// Stored only; nothing is repainted here.
        /// </summary>
        public void UpdateShouldRememberDevice(bool shouldRememberDevice)
        {
            QueueService.Queue.Enqueue(() =>
            {
                Storage.ShouldRememberDevice = shouldRememberDevice;
            });
        }

        /// <summary>
        /// Both pages are refreshed after the flag changes, so buttons on either page pick up the
        /// new flashing setting.
        /// </summary>
        public void UpdateEnableRemoteActiveButtonFlashing(bool enableRemoteActiveButtonFlashing)
        {
            QueueService.Queue.Enqueue(() =>
            {
                Storage.EnableRemoteActiveButtonFlashing = enableRemoteActiveButtonFlashing;
                ModeFactory.CurrentMode.RefreshPage(this, Storage.PageOne);
                ModeFactory.CurrentMode.RefreshPage(this, Storage.PageTwo);
            });
        }

        /// <summary>
        /// Single-page overload. Its cache is built on the caller's thread, and disableModeChange
        /// is passed to the mode unchanged.
        /// </summary>
        public void UpdatePages(IPage page1, bool disableModeChange = false)
        {
            var value = CloudHubCacheGenerator.GenerateStaticCloudHubCache(page1);
            QueueService.Queue.Enqueue(() => ModeFactory.CurrentMode.UpdatePages(this, value, disableModeChange));
        }

        /// <summary>
        /// The sequence is copied to a list before queuing, so later changes to the source do not
        /// reach the queued work. Items already cached are skipped. Listeners get a single batch of
        /// new caches, with duplicate cache objects removed by Distinct, and only when the batch is
        /// non-empty.
        /// </summary>
        public void SetupButtons(IEnumerable<IDialPadItem> items)
        {
            var toSave = items.ToList();
            QueueService.Queue.Enqueue(() =>
            {
                var list = new List<ICloudHubButtonCacheItem>();
                foreach (var dialPadItem in toSave)
                {
                    if (!Storage.ButtonLookUp.ContainsKey(dialPadItem))
                    {
                        var cloudHubCacheItem = CloudHubCacheGenerator.GenerateCloudHubCache(this, dialPadItem);
                        Storage.ButtonLookUp[dialPadItem] = cloudHubCacheItem;
                        list.Add(cloudHubCacheItem);
                    }
                }

                list = list.Distinct().ToList();
                if (list.Any()) { foreach (var listener in _listeners) listener?.AddButtons(list, this); }
            });
        }

        /// <summary>
        /// Only an insertion while logged in adds the controller to the active list, starts
        /// keep-alive for capable devices and repaints everything. Any other case paints the logo
        /// and leaves the list unchanged, so PressButton ignores key presses from that device.
        /// Either way, the connection flag and the derived speed properties are refreshed
        /// afterwards.
        /// </summary>
        public void ConnectDevice(ICloudHubDeviceController cloudHubDeviceController, CloudHubDeviceConnectMode connectMode)
        {
            QueueService.Queue.Enqueue(() =>
            {
                if (connectMode == CloudHubDeviceConnectMode.Insertion && _isLoggedIn)
                {
                    if (!_connectedDevices.Contains(cloudHubDeviceController))
                    {
                        _connectedDevices.Add(cloudHubDeviceController);
                    }

                    if (cloudHubDeviceController.CanEnableKeepAlive)
                    {
                        ToggleKeepAlive(true);
                    }
                    ModeFactory.CurrentMode.RefreshAll(this);
                }
                else
                {
                    PrintLogoScreen(cloudHubDeviceController);
                }
                AnyDeviceConnected = _connectedDevices.Any();
                // Applies the saved hub-speed preference on every connect, including logo-only
                // connects, before the speed properties are raised again.
                TryApplySavedCloudHubHighSpeedMode();
                RaisePropertyChanged(nameof(ActiveIoTransportDescription));
                RaisePropertyChanged(nameof(CurrentCloudHubHighSpeedMode));
            });
        }

        /// <summary>
        /// _notified is reset on the caller's thread when a controller exists, and the removal
        /// happens on the queue. Keep-alive is not cancelled here; its chain stops at the next tick
        /// if no capable device remains.
        /// </summary>
        public void DisconnectDevice(ICloudHubDeviceController cloudHubDeviceController)
        {
            if (CloudHubDeviceController != null)
            {
                _notified = false;
            }
            QueueService.Queue.Enqueue(() =>
            {
                _connectedDevices.Remove(cloudHubDeviceController);
                AnyDeviceConnected = _connectedDevices.Any();
                RaisePropertyChanged(nameof(ActiveIoTransportDescription));
                RaisePropertyChanged(nameof(CurrentCloudHubHighSpeedMode));
            });
        }

        public void UpdateActivityItem(IActivityDialPadItem item, bool isAdd)
        {
            QueueService.Queue.Enqueue(() => ModeFactory.CurrentMode.UpdateActivityItem(this, item, isAdd));
        }

        /// <summary>
        /// True once at least one controller was inserted while logged in; the list is read without
        /// going through the queue.
        /// </summary>
        public bool IsDeviceReady()
        {
            return _connectedDevices.Any();
        }

        /// <summary>
        /// Paints the logo before login, only when a controller exists, no session is active, the
        /// USB device is present and the VDI mode is NoneVdi. Devices are opened one by one, and
        /// the attempt stops if login completes midway or a device fails to open. The inner finally
        /// closes only the devices this method opened, including on early returns, so devices that
        /// were already open stay open.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public async Task TrySetLogoScreenAsync()
        {
            await _cloudHubStartupDeviceSemaphore.WaitAsync();

            try
            {
                var shouldContinue = CloudHubDeviceController != null && !_isLoggedIn;

                if (shouldContinue)
                {
                    shouldContinue = await CloudHubDeviceController.UsbDevicePresent();
                }

                if (!shouldContinue || _vdiModeService.VdiMode != VdiMode.NoneVdi)
                {
                    return;
                }

                var openedDevices = new List<ICloudHubDevice>();
                try
                {
                    foreach (var device in CloudHubDeviceController.Devices)
                    {
                        if (_isLoggedIn)
                        {
                            _logService.Info("Skipping CloudHub logo screen setup because login completed.");
                            return;
                        }

                        var wasConnected = device.IsConnected;
                        // Whether the open worked is judged by reading IsConnected afterwards.
                        await device.OpenAsync(false, 10);
                        if (!device.IsConnected)
                        {
                            _logService.Info($"Skipping CloudHub logo screen setup because {device.Device} did not open.");
                            return;
                        }

                        if (!wasConnected)
                        {
                            openedDevices.Add(device);
                        }
                    }

                    PrintLogoScreen(CloudHubDeviceController);
                }
                catch (Exception ex)
                {
                    _logService.Error(ex, $"Exception when resetting CloudHub screens, message=\"{ex.Message}\"");
                }
                finally
                {
                    foreach (var device in openedDevices)
                    {
                        device.Close();
                    }
                }
            }
            finally
            {
                // The outer finally releases the gate even on early returns, so
                // TryInitializeDeviceAfterLoginAsync is never left waiting.
                _cloudHubStartupDeviceSemaphore.Release();
            }
        }

        /// <summary>
        /// Returns the live list itself, not a copy, so callers see later connects and disconnects.
        /// </summary>
        public IEnumerable<ICloudHubDeviceController> GetDevices()
        {
            return _connectedDevices;
        }

        /// <summary>
        /// When USB input is disabled, the press is dropped entirely, including its log line.
        /// Otherwise the log line is written right after enqueuing, before the press is handled.
        /// The queued work ignores controllers that are not in the active list, such as logo-only
        /// connections.
        /// </summary>
        public void PressButton(ICloudHubDeviceController device, ButtonType buttonType, bool pressed, uint index)
        {
            if (!_desktopSettingsService.IsUsbInputDisabled())
            {
                QueueService.Queue.Enqueue(() =>
                {
                    if (!_connectedDevices.Contains(device))
                    {
                        return;
                    }

                    // Any other key press cancels a pending device toggle; presses of the Handset
                    // key keep it so the toggle can continue.
                    if (Storage.ToggleDeviceFrom != null && buttonType != ButtonType.Handset &&
                        pressed)
                    {
                        Storage.ToggleDeviceFrom = null;
                    }

                    switch (buttonType)
                    {
                        case ButtonType.Button:
                            // Call buttons 0 to 15 belong to PageOne, and 16 upward belong to
                            // PageTwo with 16 subtracted; for example, index 20 becomes PageTwo
                            // index 4.
                            var uPage = index < 16u ? Storage.PageOne : Storage.PageTwo;
                            var uIndex = (int)(index < 16u
                                ? index
                                : index - 16u);
                            ModeFactory.CurrentMode.PressCallButton(this, uIndex, uPage, pressed);
                            break;
                        case ButtonType.Context:
                            ModeFactory.CurrentMode.PressContextButton(this, index, pressed);
                            break;
                        case ButtonType.Group:
                            ModeFactory.CurrentMode.PressFunctionButton(this, index, pressed);
                            break;
                        case ButtonType.Dialpad:
                            ModeFactory.CurrentMode.PressDialPadButton(this, index, pressed);
                            break;
                        case ButtonType.Settings:
                            ModeFactory.CurrentMode.PressSettingsButton(this, pressed);
                            break;
                        case ButtonType.VolumeDown:
                            ModeFactory.CurrentMode.PressVolumeDownButton(this, pressed);
                            break;
                        case ButtonType.VolumeUp:
                            ModeFactory.CurrentMode.PressVolumeUpButton(this, pressed);
                            break;
                        case ButtonType.Handset:
                            ModeFactory.CurrentMode.PressDeviceButton(this, index, pressed);
                            break;
                        case ButtonType.Hold:
                            ModeFactory.CurrentMode.PressHoldButton(this, pressed);
                            break;
                        case ButtonType.Release:
                            ModeFactory.CurrentMode.PressReleaseButton(this, pressed);
                            break;
                        default:
                            // An unknown button type throws inside the queued action, not on the
                            // caller's thread.
                            throw new ArgumentOutOfRangeException(nameof(buttonType), buttonType, null);
                    }
                });
                _logService.Info($"Cloudhub Key Pressed, ButtonType={Enum.GetName(typeof(ButtonType), buttonType)}, " +
                                $"index={index}, pressed={pressed}");
            }
        }

        /// <summary>
        /// Stores the value and repaints only when the usability for this target is new or has
        /// changed.
        /// </summary>
        public void UpdateDeviceUsability(AudioDeviceTarget audioDeviceTarget, DeviceUsableMode usable)
        {
            QueueService.Queue.Enqueue(() =>
            {
                if (!Storage.DeviceUsableLookUp.TryGetValue(audioDeviceTarget, out var value) || value != usable)
                {
                    Storage.DeviceUsableLookUp[audioDeviceTarget] = usable;

                    ModeFactory.CurrentMode.UpdateDeviceUsability(this, audioDeviceTarget);
                }
            });
        }

        public void UpdateC2CRegistration(bool isRegistered)
        {
            QueueService.Queue.Enqueue(() => { ModeFactory.CurrentMode.UpdatePbxIsRegistered(this, isRegistered); });
        }

        public void UpdateCdtRegistration(bool isRegistered)
        {
            QueueService.Queue.Enqueue(() => { ModeFactory.CurrentMode.UpdateCdtIsRegistered(this, isRegistered); });
        }

        /// <summary>
        /// Stores the input flag and then reuses the mode's ToggleMic repaint.
        /// </summary>
        public void UpdateMicInputSetToCloudHub(bool isMicInputSetToCloudHub)
        {
            QueueService.Queue.Enqueue(() =>
            {
                Storage.MicInputSetToCloudHub = isMicInputSetToCloudHub;

                ModeFactory.CurrentMode.ToggleMic(this);
            });
        }

        /// <summary>
        /// The controller is created once. If the factory returns null, nothing more happens, and a
        /// later call tries the factory again.
        /// </summary>
        public async Task InitAsync()
        {
            if (CloudHubDeviceController == null)
            {
                CloudHubDeviceController = _cloudHubDeviceControllerFactory.GenerateDeviceController(this);
            }
            if (CloudHubDeviceController != null)
            {
                await TrySetLogoScreenAsync();
            }
        }

        /// <summary>
        /// Registering the same listener twice has no further effect; queued work iterates this
        /// list whenever button caches change.
        /// </summary>
        public void RegisterListener(ICloudhubListener listener)
        {
            if (!_listeners.Contains(listener))
            {
                _listeners.Add(listener);
            }
        }

        public void UnregisterListener(ICloudhubListener listener)
        {
            _listeners.Remove(listener);
        }

        /// <summary>
        /// Stores the PBX flags without a repaint.
        /// </summary>
        public void UpdateC2CType(bool isCisco, bool canTogglePrivacy)
        {
            QueueService.Queue.Enqueue(() =>
            {
                Storage.IsCisco = isCisco;
                Storage.CanToggleC2CPrivacy = canTogglePrivacy;
            });
        }

        /// <summary>
        /// Contains no await, so it completes synchronously. The version comes from the firmware
        /// source provider, and FirmwareVersionFile appears only in the log. A null or empty
        /// version yields null.
        /// </summary>
        public async Task<string> GetRequiredFirmware()
        {
            var requiredFw = _firmwareSourceProvider.GetRequiredFirmwareVersion();
            if (string.IsNullOrEmpty(requiredFw))
            {
                _logService.Info("Could not find FirmwareFile. file=" + FirmwareVersionFile);
                return null;
            }
            _logService.Info("RequiredFirmware" + requiredFw, (Exception)default, Loggers.GDNA);
            return requiredFw;
        }

        /// <summary>
        /// Returns false without contacting the device when the firmware version lacks support or
        /// no controller exists; otherwise it returns the controller's result. The controller is
        /// read once into a local, so the null check and the call use the same instance.
        /// </summary>
        public bool ApplyCloudHubHighSpeedMode(bool enabled)
        {
            if (!SupportsCloudHubHighSpeedMode)
            {
                _logService.Warn(
                    $"Cloudhub HS mode command skipped; firmware {CloudHubFirmwareVersion ?? "Unknown"} does not support it. " +
                    "Minimum=0.0.37.2.");
                return false;
            }

            var deviceController = CloudHubDeviceController;
            if (deviceController == null)
            {
                _logService.Warn("Cloudhub HS mode command skipped; no controller is available.");
                return false;
            }

            return deviceController.SetCloudHubHighSpeedMode(enabled);
        }

        /// <summary>
        /// While a device is connected and the VDI mode is NoneVdi, the text is built from the hub
        /// speed. Otherwise it falls back to the controller's own description, or to null when
        /// there is no controller.
        /// </summary>
        private string GetActiveIoTransportDescription()
        {
            if (AnyDeviceConnected && _vdiModeService.VdiMode == VdiMode.NoneVdi)
            {
                var connectionSpeed = GetCloudHubHubConnectionSpeed();
                return connectionSpeed == UsbHubConnectionSpeed.Unknown
                    ? "CloudHub hub speed=Unknown"
                    : $"CloudHub hub speed={connectionSpeed}";
            }

            return CloudHubDeviceController?.ActiveIoTransportDescription;
        }

        /// <summary>
        /// Low and Full give false; High, Super and SuperPlus give true; Unknown or any other value
        /// gives null.
        /// </summary>
        private bool? GetCurrentCloudHubHighSpeedMode()
        {
            var connectionSpeed = GetCloudHubHubConnectionSpeed();
            switch (connectionSpeed)
            {
                case UsbHubConnectionSpeed.Low:
                case UsbHubConnectionSpeed.Full:
                    return false;
                case UsbHubConnectionSpeed.High:
                case UsbHubConnectionSpeed.Super:
                case UsbHubConnectionSpeed.SuperPlus:
                    return true;
                default:
                    return null;
            }
        }

        /// <summary>
        /// When the VDI mode is not NoneVdi, or when there is no controller, the speed is reported
        /// as Unknown without querying the hub.
        /// </summary>
        private UsbHubConnectionSpeed GetCloudHubHubConnectionSpeed()
        {
            if (_vdiModeService.VdiMode != VdiMode.NoneVdi)
            {
                return UsbHubConnectionSpeed.Unknown;
            }

            return CloudHubDeviceController?.GetHubConnectionSpeed(
                CloudHubHubVendorId,
                CloudHubHubProductId,
                _logService) ?? UsbHubConnectionSpeed.Unknown;
        }

        /// <summary>
        /// Applies the saved preference only when one exists, the firmware supports it, a
        /// controller exists, and the current speed is readable and different. Example: preference
        /// true with the hub at Full means current is false, so true is applied. Preference true
        /// with the hub at High already matches and is left alone.
        /// </summary>
        private void TryApplySavedCloudHubHighSpeedMode()
        {
            var preferredHighSpeedMode = ApplicationSettingsCacheService.CloudHubHighSpeedEnabled;
            if (!preferredHighSpeedMode.HasValue || !SupportsCloudHubHighSpeedMode || CloudHubDeviceController == null)
            {
                return;
            }

            var currentHighSpeedMode = GetCurrentCloudHubHighSpeedMode();
            if (!currentHighSpeedMode.HasValue)
            {
                _logService.Info("Cloudhub HS mode preference was not auto-applied because the current hub speed could not be read.");
                return;
            }

            if (currentHighSpeedMode.Value == preferredHighSpeedMode.Value)
            {
                _logService.Info(
                    $"Cloudhub HS mode preference already matches current hub speed. Enabled={preferredHighSpeedMode.Value}.");
                return;
            }

            _logService.Info(
                $"Cloudhub HS mode preference differs from current hub speed. " +
                $"PreferredEnabled={preferredHighSpeedMode.Value}, CurrentEnabled={currentHighSpeedMode.Value}. Applying preference.");
            ApplyCloudHubHighSpeedMode(preferredHighSpeedMode.Value);
        }

        #region CallWell Logic

        /// <summary>
        /// Keeps the gateway set up to date. It repaints the current call well's UI and navigators
        /// only when a device is connected and that call well matches the item.
        /// </summary>
        public void RegisterGatewayButton(IDialPadItem item, bool isRegister)
        {
            QueueService.Queue.Enqueue(() =>
            {
                if (isRegister)
                {
                    Storage.GatewayButtons.Add(item.C9RefNum);
                }
                else
                {
                    Storage.GatewayButtons.Remove(item.C9RefNum);
                }

                if (IsDeviceReady())
                {
                    var currentCallWell = Storage.GetCurrentCallWell();
                    // IsDeviceReady only checks for connected devices; GetCurrentCallWell may be
                    // null here.
                    if (currentCallWell?.IsMatched(item) == true)
                    {
                        ModeFactory.CurrentMode.RepaintCurrentCallWell(this, currentCallWell, (CloudHubCallWellSyncResult.RefreshUi | CloudHubCallWellSyncResult.RefreshNavigators));
                    }
                }
            });
        }

        #endregion

        public void SetRecordingStatus(bool hasPendingRecordings)
        {
            QueueService.Queue.Enqueue(() => Storage.HasPendingRecordings = hasPendingRecordings);
        }

        /// <summary>
        /// Marks the session logged out at once. On the queue, it logs the mode and devices off,
        /// stops keep-alive and empties the device list. Unlike OnLogOff, it keeps Storage, does
        /// not pause, does not turn the mic off and does not call the device service.
        /// </summary>
        public void SetOffline()
        {
            _isLoggedIn = false;
            QueueService.Queue.Enqueue(() =>
            {
                ModeFactory.CurrentMode.OnLogOff(this);
                ToggleKeepAlive(false);
                _connectedDevices?.ForEach(d => d.OnLogOff());
                _connectedDevices?.Clear();
            });
        }

        public void UpdateSipDynamicIntercomRegistration(bool registered)
        {
            QueueService.Queue.Enqueue(() => ModeFactory.CurrentMode.UpdateSipDynamicSpeedDials(this, registered));
        }

        /// <summary>
        /// Waits five seconds outside the queue, then queues ShowNextBanner, so banner changes stay
        /// ordered with other display work.
        /// </summary>
        private async Task RefreshBanner()
        {
            await _taskFactory.Delay(TimeSpan.FromSeconds(5));
            QueueService.Queue.Enqueue(ShowNextBanner);
        }

        /// <summary>
        /// Storage.Banners holds the banner on screen at index 0, followed by the waiting ones.
        /// With comparePrevious, a message equal to the last one in the list is dropped. Nothing is
        /// added once the list holds five banners, counting the one on screen. Only the first
        /// banner starts the five-second rotation; later ones wait their turn.
        /// </summary>
        public void ShowBanner(string message, NotificationLevel notificationLevel, bool comparePrevious = true)
        {
            QueueService.Queue.Enqueue(() =>
            {
                var banner = new CloudHubBanner { Info = message, Level = notificationLevel };

                if (comparePrevious)
                {
                    var previousBannerInfo = Storage.Banners.LastOrDefault()?.Info;
                    if (previousBannerInfo == message) return;
                }

                if (Storage.Banners.Count >= 5) return;

                Storage.Banners.Add(banner);

                if (Storage.Banners.Count == 1)
                {
                    ModeFactory.CurrentMode.SetBanner(this, banner);
                    _taskFactory.StartNew(RefreshBanner);
                }
            });
        }

        /// <summary>
        /// Clears the entries and tells the mode, passing PageTwo, only when a history cache
        /// exists.
        /// </summary>
        public void ClearCallHistory()
        {
            QueueService.Queue.Enqueue(() =>
            {
                if (Storage.HistoryPageCloudHubCache != null)
                {
                    Storage.HistoryPageCloudHubCache.CallHistoryEntries.Clear();

                    ModeFactory.CurrentMode.OnClearCallHistory(this, Storage.PageTwo);
                }
            });
        }

        public bool Redial(ICallHistoryEntry entry, InvokeSource invokeSource)
        {
            return CallHistoryService.OnRedial(entry, invokeSource);
        }

        /// <summary>
        /// Drops the banner that was on screen, shows the next one or an empty one, and restarts
        /// the timer while banners remain. Example: with A and B queued, A shows at once, B
        /// replaces it after five seconds, and after five more an empty banner appears and the
        /// rotation stops. After logout, the list is simply cleared.
        /// </summary>
        private void ShowNextBanner()
        {
            if (!_isLoggedIn)
            {
                Storage.Banners.Clear();

                return;
            }

            if (Storage.Banners.Count > 0) Storage.Banners.RemoveAt(0);

            var banner = Storage.Banners.FirstOrDefault() ?? new CloudHubBanner { Info = string.Empty };

            ModeFactory.CurrentMode.SetBanner(this, banner);

            if (Storage.Banners.Count > 0) _taskFactory.StartNew(RefreshBanner);
        }
    }
}
