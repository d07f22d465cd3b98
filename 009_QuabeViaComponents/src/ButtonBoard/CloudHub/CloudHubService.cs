/*
 * Drives one or more CloudHub USB devices from the application's call, page, dial pad, banner and
 * settings state. Almost every public method wraps its work in an action on QueueService.Queue.
 * That action updates the shared Storage cache and then asks ModeFactory.CurrentMode to repaint,
 * so all device output runs in call order on the queue. Button cache changes are also passed to
 * every registered ICloudhubListener. Connected controllers are tracked in _connectedDevices,
 * which gates keep-alive heartbeats and, through AnyDeviceConnected, the button board view. The
 * expected order is construction, then InitAsync to create the device controller, then OnLogOn to
 * resolve services and initialise modes, and later OnLogOff or SetOffline to tear down.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DrameNix.Common.CallWell;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using CloudHubCallHistoryEntry = C9CloudHub.Elements.CloudHubCallHistoryEntry;
using DrameNix.Common.DialPadState.CloudHub.Packet;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Extensions;
using DrameNix.Common.FunctionKeys;
using DrameNix.Common.Notification;
using DrameNix.Common.Services;
using MineTra.Contracts;
using Prism.Mvvm;
using QuabeVia.Components.Cdt;
using QuabeVia.Components.ButtonBoard.CloudHub.CallWells;
using QuabeVia.Components.ButtonBoard.CloudHub.Leds;
using QuabeVia.Components.Settings.ButtonBoard;
using QuabeVia.Components.Settings.CloudHub;
using QuabeVia.Components.DialBoard.Button;
using Prism.Ioc;
using ILogService = C9Logging.Contracts.ILogService;
using Loggers = C9Logging.Contracts.Loggers;

namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    /// <summary>
    /// Most public members return as soon as their work is enqueued, so a caller cannot assume the
    /// device has been repainted or Storage updated when the call returns. Members that read
    /// Storage directly, such as GetDialPadProgress, ClearDialPad, DialPadDelete and
    /// ResyncCurrentPbxCallwell, can see state that queued actions have not yet changed.
    /// </summary>
    public class CloudHubService : BindableBase, ICloudHubService, INotifiable<ICloudhubListener>
    {
        /// <summary>
        /// Holds the application's base directory. Directory.GetFiles is called without a
        /// SearchOption, so only this folder is searched for firmware files and subfolders are
        /// ignored.
        /// </summary>
        private readonly string BaseDirectory;

        /// <summary>
        /// These names contain no wildcard characters, so each GetFiles lookup in the constructor
        /// finds that one file or nothing.
        /// </summary>
        private const string LcdFirmwareFileName = "LcdCpuFirmware.dfu";
        private const string LcdBootloaderFileName = "LcdCpuBootloader.dfu";
        private const string LcdHexFirmwareFileName = "LcdCpuFirmware.hex";

        private const string CpuFirmwareFileName = "MainCpuFirmware.dfu";
        private const string CpuBootloaderFileName = "MainCpuBootloader.dfu";
        private const string CpuHexFirmwareFileName = "MainCpuFirmware.hex";

        /// <summary>
        /// Read by GetRequiredFirmware, which takes its first line as the firmware version this
        /// application expects.
        /// </summary>
        private const string FirmwareVersionFileName = @"fwversion.txt";

        private readonly ILogService _logService;
        /// <summary>
        /// Holds the controllers currently driving a screen. ConnectDevice adds a controller only
        /// while logged in and checks Contains first, so each controller appears at most once.
        /// DisconnectDevice, OnLogOff and SetOffline remove entries inside queued actions.
        /// </summary>
        private readonly IList<ICloudHubDeviceController> _connectedDevices;
        /// <summary>
        /// RegisterListener keeps this list free of duplicates. Button add, remove and update
        /// actions loop over it with a null-conditional call on each entry.
        /// </summary>
        private IList<ICloudhubListener> _listeners;

        private IAudioDeviceManager _audioDeviceManager;
        private readonly ICloudHubDeviceControllerFactory _cloudHubDeviceControllerFactory;
        private readonly IContainerProvider _container;
        private readonly IDesktopSettingsService _desktopSettingsService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly ICloudHubSettingsViewModel _viewModel;
        private readonly IDndService _dndService;
        private IButtonBoardPresenter _buttonBoardPresenter;
        private C9ButtonBoard.Contracts.Services.IButtonBoardService _buttonBoardService;
        private readonly ICloudHubDeviceService _cloudHubDeviceService;
        private readonly IDeviceExclusivityService _deviceExclusivityService;
        private readonly ICloudHubVersionMismatchSettingsViewModel _cloudHubVersionMismatchSettingsViewModel;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        private readonly IVdiModeService _vdiModeService;
        /// <summary>
        /// Set on the caller's thread by OnLogOn, OnLogOff and SetOffline, before their queued work
        /// runs. ConnectDevice and RefreshBanner read it inside queued actions, so they see the
        /// latest value at the moment they run, not the value at enqueue time.
        /// </summary>
        private bool _isLoggedIn;
        private string _cloudHubFirmwareVersion;
        private bool _notified;
        private bool _anyDeviceConnection;
        /// <summary>
        /// One source per heartbeat chain. Enabling keep-alive cancels and disposes the previous
        /// source before creating a new one, so only the newest chain keeps sending.
        /// </summary>
        private CancellationTokenSource _keepAliveCancellationToken;
        private readonly ITaskFactory _taskFactory;
        /// <summary>
        /// Time at which the current heartbeat delay started. KeepAliveExpired measures the elapsed
        /// time against this value.
        /// </summary>
        private DateTime? _lastKeepAliveTime;

        public CloudHubService(
            ILogService logService,
            IVirtualCloudHubService virtualCloudHubService,
            ICloudHubStorage storage,
            ICloudHubQueueService queue,
            ICloudHubModeFactory modeFactory,
            ICloudHubDeviceControllerFactory cloudHubDeviceControllerFactory,
            ITaskFactory taskFactory,
            IDispatcherProvider dispatcherProvider,
            IContainerProvider container,
            INotificationService notificationService,
            IDesktopSettingsService desktopSettingsService,
            IUserPreferenceCacheService userPreferenceCacheService,
            ICloudHubSettingsViewModel viewModel,
            ICloudHubSettingsService cloudhubSettingsService,
            IDndService dndService,
            ICloudHubDeviceService cloudHubDeviceService,
            IDeviceExclusivityService deviceExclusivityService,
            ICloudHubVersionMismatchSettingsViewModel cloudHubVersionMismatchSettingsViewModel,
            IApplicationSettingsCacheService applicationSettingsCacheService,
            IFunctionKeyService functionKeyService,
            IVdiModeService vdiModeService)
        {
            _logService = logService;
            // Files are located once here. A firmware file placed in the folder after construction
            // is not seen, and a missing file leaves its property null.
            BaseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            
            // FirstOrDefault turns "no match" into null instead of throwing, so each file property
            // is either a full path or null.
            LcdFirmwareFile = Directory.GetFiles(BaseDirectory, LcdFirmwareFileName).FirstOrDefault();
            LcdBootloaderFile = Directory.GetFiles(BaseDirectory, LcdBootloaderFileName).FirstOrDefault();
            LcdHexFile = Directory.GetFiles(BaseDirectory, LcdHexFirmwareFileName).FirstOrDefault();

            CpuFirmwareFile = Directory.GetFiles(BaseDirectory, CpuFirmwareFileName).FirstOrDefault();
            CpuBootloaderFile = Directory.GetFiles(BaseDirectory, CpuBootloaderFileName).FirstOrDefault();
            CpuHexFile = Directory.GetFiles(BaseDirectory, CpuHexFirmwareFileName).FirstOrDefault();
            FirmwareVersionFile = Directory.GetFiles(BaseDirectory, FirmwareVersionFileName).FirstOrDefault();

            ApplicationSettingsCacheService = applicationSettingsCacheService;
            FunctionKeyService = functionKeyService;
            _vdiModeService = vdiModeService;

            _cloudHubDeviceControllerFactory = cloudHubDeviceControllerFactory;
            _container = container;
            _connectedDevices = new List<ICloudHubDeviceController>();
            _desktopSettingsService = desktopSettingsService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _viewModel = viewModel;
            _dndService = dndService;
            _taskFactory = taskFactory;
            _applicationSettingsCacheService = applicationSettingsCacheService;
            _listeners = new List<ICloudhubListener>();

            NotificationService = notificationService;
            CloudHubSettingsService = cloudhubSettingsService;

            _cloudHubVersionMismatchSettingsViewModel = cloudHubVersionMismatchSettingsViewModel;
            _cloudHubDeviceService = cloudHubDeviceService;
            _deviceExclusivityService = deviceExclusivityService;
            // Hands this instance to the virtual hub service before Storage and ModeFactory are
            // assigned below.
            virtualCloudHubService.Init(this);
            Storage = storage;
            QueueService = queue;
            ModeFactory = modeFactory;
            TaskFactory = taskFactory;
            // Replaces the LED cache in the shared storage with one built around this service.
            // PrintLogoScreen later uses it to switch LEDs off per controller.
            Storage.Leds = new CloudHubLedsCacheItem(this);
            DispatcherProvider = dispatcherProvider;
            // Modes are initialised once here. OnLogOn queues ModeFactory.Init again on every
            // logon.
            modeFactory.Init(this);
        }

        #region KeepAlive
        /// <summary>
        /// This timeout is sent to each device and also used by KeepAliveExpired. Heartbeats go out
        /// every 22 seconds, so two heartbeats (2 × 22 = 44 seconds) fit inside one 45-second
        /// window.
        /// </summary>
        public int KeepAliveTimespanInSeconds => 45;
        public int KeepAliveHeartbeatIntervalInSeconds => 22;
        /// <summary>
        /// Set by ToggleKeepAlive only when at least one connected device supports keep-alive.
        /// Cleared when KeepAliveExpired reports a timeout.
        /// </summary>
        public bool KeepAliveRunning { get; set; }
        public bool KeepAliveTimedOut { get; set; }

        /// <summary>
        /// Enabling is refused while the EnableCloudhubKeepAlive setting is off, but disabling
        /// always proceeds, so a running chain can still be stopped after the setting changes. When
        /// no connected device supports keep-alive, nothing changes: no token is cancelled and
        /// KeepAliveRunning keeps its value.
        /// </summary>
        public void ToggleKeepAlive(bool enable)
        {
            if (!_applicationSettingsCacheService.EnableCloudhubKeepAlive && enable)
            {
                return;
            }

            var devicesCanEnableKeepAlive = _connectedDevices.Where(d => d.CanEnableKeepAlive).ToList();
            if (devicesCanEnableKeepAlive.Any())
            {
                _logService.Trace($"CloudhubTrace=Cloudhub watchdog, keepAliveEnabled={enable},number of devices: {devicesCanEnableKeepAlive.Count}");
                foreach (var device in devicesCanEnableKeepAlive)
                {
                    // Each capable device receives the same 45-second timeout. Incapable devices
                    // are skipped entirely.
                    device.ToggleKeepAlive(enable, KeepAliveTimespanInSeconds);
                }
                if (enable)
                {
                    // Every enable call, from ConnectDevice or from the expiry path, restarts the
                    // chain. Cancelling the old source first stops its pending delay or queued
                    // send from scheduling another heartbeat.
                    _keepAliveCancellationToken?.Cancel();
                    _keepAliveCancellationToken?.Dispose();
                    _keepAliveCancellationToken = new CancellationTokenSource();
                    DelayAndSendKeepAlive(DateTime.Now, _keepAliveCancellationToken);
                }
                else
                {
                    // Disabling only cancels the source. It is disposed on the next enable, and
                    // callbacks still waiting can safely check IsCancellationRequested on it.
                    _keepAliveCancellationToken?.Cancel();
                }
                KeepAliveRunning = enable;
            }
        }

        /// <summary>
        /// Records the start time, waits one heartbeat interval, then enqueues a send to every
        /// capable device. A successful send calls this method again with the same source, so
        /// heartbeats continue until the source is cancelled, no capable device remains, or the
        /// expiry check restarts keep-alive.
        /// </summary>
        private void DelayAndSendKeepAlive(DateTime lastKeepAliveTime, CancellationTokenSource tokenSource)
        {
            _lastKeepAliveTime = lastKeepAliveTime;
            _taskFactory
                .Delay(TimeSpan.FromSeconds(KeepAliveHeartbeatIntervalInSeconds), tokenSource.Token)
                .ContinueWith(_ =>
                    {
                        // ContinueWith without options also runs when the delay is cancelled, so
                        // this check is what ends a cancelled chain after the wait.
                        if (tokenSource.IsCancellationRequested)
                        {
                            return;
                        }
                        QueueService.Queue.Enqueue(() =>
                        {
                            // Checked again because the source can be cancelled while the action
                            // waits in the queue behind other work.
                            if (tokenSource.IsCancellationRequested)
                            {
                                return;
                            }
                            var devicesCanEnableKeepAlive = _connectedDevices.Where(d => d.CanEnableKeepAlive).ToList();
                            // When every capable device has disconnected, the chain stops here
                            // without rescheduling, and KeepAliveRunning keeps its last value.
                            if (!devicesCanEnableKeepAlive.Any())
                            {
                                return;
                            }
                            _logService.Trace("CloudhubTrace=Sending Cloudhub watchdog keep alive packet");
                            foreach (var device in devicesCanEnableKeepAlive)
                            {
                                device.SendKeepAlive();
                            }
                            // Expiry means the queue was slow. If the delay started at t=0 and
                            // this action only runs at t=50, then 50 > 45, which is more than the
                            // devices' timeout.
                            if (KeepAliveExpired())
                            {
                                // Cleared before ToggleKeepAlive(true), which sets it again if
                                // capable devices remain. The restart creates a new source and
                                // cancels this chain's source, so this chain does not reschedule
                                // itself.
                                KeepAliveRunning = false;
                                _logService.Warn("Keep alive timed out, refreshing cloudhub screen and turning on keep alive again");
                                ModeFactory.CurrentMode?.RefreshAll(this);
                                ToggleKeepAlive(true);
                            }
                            else
                            {
                                DelayAndSendKeepAlive(DateTime.Now, tokenSource);
                            }
                        });
                    }
                );
        }

        /// <summary>
        /// Returns false unless the setting is on, keep-alive is running and a start time has been
        /// recorded. The comparison is strictly greater, so exactly 45 seconds still counts as
        /// alive.
        /// </summary>
        public bool KeepAliveExpired()
        {
            if (_applicationSettingsCacheService.EnableCloudhubKeepAlive && KeepAliveRunning && _lastKeepAliveTime != null)
            {
                var timeSpan = DateTime.Now - _lastKeepAliveTime.Value;
                return timeSpan.TotalSeconds > KeepAliveTimespanInSeconds;
            }
            return false;
        }

        #endregion

        public string CpuFirmwareFile { get; }
        public string CpuBootloaderFile { get; }
        public string CpuHexFile { get; }
        public string FirmwareVersionFile { get; }
        public string LcdFirmwareFile { get; }
        public string LcdBootloaderFile { get; }
        public string LcdHexFile { get; }
        public string RequiredFirmwareVersion { get; set; }
        
        /// <summary>
        /// SetProperty raises PropertyChanged only when the new string differs from the stored one.
        /// </summary>
        public string CloudHubFirmwareVersion
        {
            get => _cloudHubFirmwareVersion;
            set => SetProperty(ref _cloudHubFirmwareVersion, value);
        }

        /// <summary>
        /// Side effects run only when the value actually changes. The presenter and the button
        /// board service are resolved from the container on the first change and reused afterwards.
        /// </summary>
        public bool AnyDeviceConnected
        {
            get => _anyDeviceConnection;
            private set
            {
                if (SetProperty(ref _anyDeviceConnection, value))
                {
                    if(_buttonBoardPresenter == null)
                    {
                        _buttonBoardPresenter = _container.Resolve<IButtonBoardPresenter>();
                    }
                    if (_buttonBoardService == null)
                    {
                        _buttonBoardService = _container.Resolve<C9ButtonBoard.Contracts.Services.IButtonBoardService>();
                    }

                    // The button board calls and view-model flags are applied through the
                    // dispatcher rather than on the queue's thread.
                    DispatcherProvider.Dispatcher.Invoke(() =>
                    {
                        // Tells the button board service whether a CloudHub is in use. Its return
                        // value decides whether the button board may be shown.
                        var bbAvailable = _buttonBoardService.CloudHubConnected(_anyDeviceConnection);
                        // Both operands are already computed bools, so the single & is a plain
                        // logical AND. For example, connected = true gives Enabled = false
                        // whatever bbAvailable is; connected = false copies bbAvailable.
                        _buttonBoardPresenter.ViewModel.Enabled = !_anyDeviceConnection & bbAvailable;
                        _buttonBoardPresenter.ViewModel.Visible = !_anyDeviceConnection & bbAvailable;
                    });
                }
            }
        }

        public IApplicationSettingsCacheService ApplicationSettingsCacheService { get; }
        public INotificationService NotificationService { get; }
        public ICloudHubSettingsService CloudHubSettingsService { get; }
        /// <summary>
        /// Assigned by InitAsync. OnLogOn and TrySetLogoScreenAsync dereference it, so InitAsync
        /// must have produced a controller before those are called.
        /// </summary>
        public ICloudHubUpgradeableDeviceController CloudHubDeviceController { get; private set; }

        public IPaginationService PaginationService { get; private set; }
        public ICallHistoryService CallHistoryService { get; private set; }
        public ITraderDialPadService TraderDialPadService { get; private set; }
        public IMasterVolumeController MasterVolumeController { get; set; }
        public ICloudHubStorage Storage { get; }
        public ICloudHubQueueService QueueService { get; }
        public ICloudHubModeFactory ModeFactory { get; }
        public IDispatcherProvider DispatcherProvider { get; }
        public IButtonStore ButtonStore { get; private set; }
        public IAudioDeviceManager AudioDeviceManager { get; private set; }
        public ITaskFactory TaskFactory { get; }
        public IFunctionKeyService FunctionKeyService { get; }

        private bool _isConnected;
        public bool IsConnected
        {
            get => _isConnected;
            set => SetProperty(ref _isConnected, value);
        }

        public bool PossiblyReset { get; set; }

        #region Service Registration

        public void RegisterPaginationService(IPaginationService paginationService)
        {
            PaginationService = paginationService;
        }

        public void RegisterCallHistoryService(ICallHistoryService callHistoryService)
        {
            CallHistoryService = callHistoryService;
            // Once registered, unseen missed-call count changes flow through OnRefreshMissedCalls
            // to the navigators.
            CallHistoryService.RefreshUnseenCallHistoryEvent += OnRefreshMissedCalls;
        }

        public void RegisterTraderDialPadService(ITraderDialPadService traderDialPadService)
        {
            TraderDialPadService = traderDialPadService;
        }

        /// <summary>
        /// CurrentMode is read when the action runs, so a mode switch queued earlier determines
        /// which mode handles this update.
        /// </summary>
        public void UpdateCallWell(ICallWellItem callWellItem)
        {
            QueueService.Queue.Enqueue(() =>
            {
                ModeFactory.CurrentMode.UpdateCallWell(this, callWellItem);
            });
        }

        public void RefreshCallDurationCallWell(ICloudHubCallWell callWell)
        {
            QueueService.Queue.Enqueue(() =>
            {
                ModeFactory.CurrentMode.RefreshCallDuration(this, callWell);
            });
        }

        /// <summary>
        /// Items already in ButtonLookUp are ignored, so a repeated add neither rebuilds the cache
        /// nor notifies listeners twice. The cache is generated inside the queued action.
        /// </summary>
        public void AddButton(IDialPadItem toAdd)
        {
            QueueService.Queue.Enqueue(() =>
            {
                if (!Storage.ButtonLookUp.ContainsKey(toAdd))
                {
                    var buttonCache = toAdd.GenerateCloudHubCache(this);
                    Storage.ButtonLookUp[toAdd] = buttonCache;
                    ModeFactory.CurrentMode.UpdateButton(this, toAdd);

                    foreach (var listener in _listeners)
                    {
                        listener?.AddButton(buttonCache, this);
                    }
                }
            });
        }

        /// <summary>
        /// Drops the cached entry and informs listeners. Unlike AddButton, it does not ask the
        /// current mode to repaint.
        /// </summary>
        public void RemoveButton(IDialPadItem toRemove)
        {
            QueueService.Queue.Enqueue(() =>
            {
                if (Storage.ButtonLookUp.TryGetValue(toRemove, out var button))
                {
                    Storage.ButtonLookUp.Remove(toRemove);
                    foreach (var listener in _listeners)
                    {
                        listener?.RemoveButton(button, this);
                    }
                }
            });
        }

        public void ToggleMic(bool on)
        {
            QueueService.Queue.Enqueue(() =>
            {
                // The state is stored before the mode runs, because ToggleMic in the mode reads it
                // from Storage. UpdateMicInputSetToCloudHub reuses the same repaint.
                Storage.MicOn = on;
                ModeFactory.CurrentMode.ToggleMic(this);
            });
        }

        public void ResetInternalAmp()
        {
            QueueService.Queue.Enqueue(() =>
            {
                ModeFactory.CurrentMode.ResetInternalAmp(this);
            });
        }

        /// <summary>
        /// Login state is cleared at once, so ConnectDevice actions queued after this call show the
        /// logo instead of tracking the device. The mic-off action is enqueued ahead of the
        /// teardown and therefore runs first.
        /// </summary>
        public TaskCompletionSource<object> OnLogOff()
        {
            _isLoggedIn = false;
            ToggleMic(false);
            var tcs = new TaskCompletionSource<object>();
            QueueService.Queue.Enqueue(() =>
            {
                ModeFactory.CurrentMode.OnLogOff(this);
                ToggleKeepAlive(false);
                Thread.Sleep(250); // 14-10-22 try to remove hang on logo screen.
                // Devices are told to log off before Storage and the device list are emptied.
                _connectedDevices.ForEach(d => d.OnLogOff());

                Storage.Clear();
                _connectedDevices?.Clear();
                // The returned source completes after storage and devices are cleared, but before
                // _cloudHubDeviceService.LogOff runs, so awaiting its Task does not wait for that
                // final call.
                tcs.SetResult(null);

                _cloudHubDeviceService.LogOff();
            });
            return tcs;
        }

        public void FirmwareNotification(string leftMessage, string rightMessage)
        {
            QueueService.Queue.Enqueue(() =>
            {
                ModeFactory.SwitchMode(CloudHubMode.Normal);
            });
        }

        /// <summary>
        /// AudioDeviceManager and ButtonStore are resolved only on the first logon and kept
        /// afterwards. ModeFactory.Init is queued, while TryInitializeDevice runs immediately on
        /// the caller's thread, so device initialisation can start before the modes are
        /// re-initialised.
        /// </summary>
        public void OnLogOn()
        {
            _logService.Info($"Cloudhub keep alive enabled : {_applicationSettingsCacheService.EnableCloudhubKeepAlive}");
            AudioDeviceManager ??= _container.Resolve<IAudioDeviceManager>();
            ButtonStore ??= _container.Resolve<IButtonStore>();
            _isLoggedIn = true;
            QueueService.Queue.Enqueue(() =>
            {
                ModeFactory.Init(this);
            });
            CloudHubDeviceController.TryInitializeDevice();
        }

        /// <summary>
        /// Sends the same logo page packet to both virtual devices of one controller and turns that
        /// controller's LEDs off. Any exception is logged as a warning and swallowed, so a failing
        /// device does not abort the queued action that called this method.
        /// </summary>
        public void PrintLogoScreen(ICloudHubDeviceController deviceController)
        {
            try
            {
                var pageCommand = PageUsbPacket.LogoPage();
                deviceController.SendToDevice(VirtualDevice.C9LinkTopDevice, pageCommand);
                deviceController.SendToDevice(VirtualDevice.GooseneckDevice, pageCommand);
                Storage.Leds.TurnOffFromTargetDevice(deviceController);
            }
            catch (Exception e)
            {
                _logService.Warn("failed to print logo screen due to " + e.Message + " from PrintLogoScreen");
            }
        }

        /// <summary>
        /// The call well decides, using the cancellation id, whether it leaves volume mode. A
        /// repaint happens only when it did.
        /// </summary>
        public void TryCancelCallWellVolumeMode(ICloudHubCallWell callWell, Guid? cancellationId)
        {
            QueueService.Queue.Enqueue(() =>
            {
                if (callWell.TryCancelVolumeMode(cancellationId))
                {
                    ModeFactory.CurrentMode.RepaintCurrentCallWell(this, callWell, CloudHubCallWellSyncResult.SynchronizedExtensionCycle);
                }
            });
        }

        public void UpdatePages(IList<IPage> pages, IPage pageOne, IPage favoritePage)
        {
            // Page caches are generated on the caller's thread before enqueuing, so the queued
            // action works on a snapshot taken at call time.
            var pageCaches = pages.Select(p => p.GenerateStaticCloudHubCache()).ToList();
            var pageOneCahce = pageOne.GenerateStaticCloudHubCache();
            var favoritePageCache = favoritePage.GenerateStaticCloudHubCache();

            QueueService.Queue.Enqueue(() =>
            {
                ModeFactory.CurrentMode.UpdatePages(this, pageCaches, pageOneCahce, favoritePageCache);
            });
        }

        /// <summary>
        /// Both steps are enqueued in order. The remove runs first and the add then reinserts the
        /// entry at position 0, and only the add refreshes the history view.
        /// </summary>
        public void UpdateCallHistoryEntry(ICallHistoryEntry entry)
        {
            RemoveCallHistoryEntry(entry);
            AddCallHistoryEntry(entry, true);
        }

        public void InitiateCallHistoryEntries(IList<ICallHistoryEntry> entries)
        {
            // Wrappers are built on the caller's thread. The queued action then replaces the whole
            // history cache, which AddCallHistoryEntry and RemoveCallHistoryEntry rely on
            // existing.
            var chEntries = entries.Select(entry => new CloudHubCallHistoryEntry(entry)).ToList();
            QueueService.Queue.Enqueue(() =>
            {
                Storage.HistoryPageCloudHubCache = new HistoryPageCloudHubCache(chEntries);
            });
        }

        public void AddCallHistoryEntry(ICallHistoryEntry toAdd, bool doRefreshHistory = false)
        {
            if (toAdd == null)
            {
                return;
            }
            QueueService.Queue.Enqueue(() =>
            {
                // Inserting at index 0 keeps the newest entry first.
                Storage.HistoryPageCloudHubCache.CallHistoryEntries.Insert(0, new CloudHubCallHistoryEntry(toAdd));
                if (doRefreshHistory)
                {
                    ModeFactory.CurrentMode.RefreshHistory(this);
                }
            });
        }

        public void RemoveCallHistoryEntry(ICallHistoryEntry toRemove, bool doRefreshHistory = false)
        {
            if (toRemove == null)
            {
                return;
            }
            QueueService.Queue.Enqueue(() =>
            {
                // A fresh wrapper is passed to Remove, so finding the stored entry depends on
                // CloudHubCallHistoryEntry's equality. If nothing matches, the list is unchanged.
                Storage.HistoryPageCloudHubCache.CallHistoryEntries.Remove(new CloudHubCallHistoryEntry(toRemove));
                if (doRefreshHistory)
                {
                    ModeFactory.CurrentMode.RefreshHistory(this);
                }
            });
        }

        private void OnRefreshMissedCalls(object sender, EventArgs args)
        {
            // The count is read on the event's thread. Storing it and updating the navigators
            // happen later on the queue.
            var unseenMissedCallCount = CallHistoryService.GetUnseenCallHistoryCount();
            QueueService.Queue.Enqueue(() =>
            {
                Storage.UnseenCallHistoryCount = unseenMissedCallCount;
                ModeFactory.CurrentMode.UpdateNavigators(this);
            });
        }

        public void ResetUnseenCallHistoryCount()
        {
            CallHistoryService.ResetUnseenCallHistoryCount();
        }

        public void TryCancelAdjustVolumeMode()
        {
            QueueService.Queue.Enqueue(() =>
            {
                // The mode is checked when the action runs, so a volume mode entered by earlier
                // queued work is also cancelled.
                if (ModeFactory.CurrentMode.Mode == CloudHubMode.AdjustVolume)
                {
                    ModeFactory.SwitchMode(CloudHubMode.Normal);
                }
            });
        }

        public void RefreshDialPadProgressCallWell(AudioDeviceTarget openDialPadDevice, string currentEntry)
        {
            QueueService.Queue.Enqueue(() =>
            {
                // ButtonStore is resolved in OnLogOn, so this action expects a logon to have
                // happened first.
                var dialToneItem = ButtonStore.GetTraderDialPadService().GetCallWellDialToneDialPadItem();
                // && binds tighter than ||, so the dial tone test is a single operand. With no
                // dial tone item, only a change of device or entry triggers a repaint. The
                // comparison uses the values already in Storage, which this method does not write.
                if (
                    (Storage.DialPadDevice != openDialPadDevice || Storage.DialPadEntry != currentEntry) ||
                    dialToneItem != null && dialToneItem.DialPadButtonPad.SelectedExtension != dialToneItem.DialPadButtonPad.PreviousSelectedExtension
                )
                { 
                    ModeFactory.CurrentMode.RefreshDialPadProgress(this, currentEntry, openDialPadDevice);
                }
            });
        }

        /// <summary>
        /// Runs on the caller's thread against Storage. The entry is returned only when this device
        /// owns the dial pad and the entry is non-empty; otherwise emptyText is returned.
        /// </summary>
        public string GetDialPadProgress(AudioDeviceTarget device, string emptyText)
        {
            return (Storage.DialPadDevice == device && !string.IsNullOrEmpty(Storage.DialPadEntry))
                ? Storage.DialPadEntry.GetLast(50)
                : emptyText;
        }

        /// <summary>
        /// Runs directly rather than through the queue, and reports the toggle as coming from a
        /// double click.
        /// </summary>
        public void ToggleDynamicGroupIntercomCallWell(AudioDeviceTarget audioDeviceTarget)
        {
            ButtonStore.ToggleDynamicGroupIntercomDialPad(
                ToggleIntercomDialPadFrom.DoubleClick,
                audioDeviceTarget,
                null
            );
        }

        public void UpdateIsCdtExclusiveHold(bool isCdtExclusiveHold)
        {
            QueueService.Queue.Enqueue(() =>
            {
                // The current mode repaints only when the hold flag actually changes.
                if (Storage.IsCdtExclusiveHold != isCdtExclusiveHold)
                {
                    Storage.IsCdtExclusiveHold = isCdtExclusiveHold;
                    ModeFactory.CurrentMode.UpdateCdtExclusiveHold(this);
                }
            });
        }

        /// <summary>
        /// Each page is split into a left half, the first MaxItemsToDisplay/2 items of PageOne's
        /// size, and a right half with the remaining items. Searching forward moves left to right,
        /// then to the next page's left half, wrapping after the last page. Searching backward
        /// moves right to left, then to the previous page's right half. The first half that holds a
        /// callable button is returned, and isRight is updated to its side.
        /// </summary>
        public IPageCloudHubCache GetValidPageCache(ICloudHubService cloudHubService, IPageCloudHubCache currentPageCache, bool skipCurrent, bool searchNext, ref bool isRight)
        {
            var maxItemsToDisplay = cloudHubService.Storage.PageOne.MaxItemsToDisplay / 2;
            var currentPageCacheIndex = cloudHubService.Storage.Pages.IndexOf(currentPageCache);
            var originalIsRight = isRight;
            var pageCacheIndex = currentPageCacheIndex;
            var tempIsRight = originalIsRight;

            // Captures tempIsRight, so the check always looks at the half the search is currently
            // on. For example, with MaxItemsToDisplay 32 the left half is items 0–15 and the right
            // half is item 16 onward.
            bool PageCacheContainsCallButton(IPageCloudHubCache p) =>
                p.Items
                    .Skip(tempIsRight ? maxItemsToDisplay : 0)
                    .Take(tempIsRight ? p.Items.Count : maxItemsToDisplay)
                    .Any(i =>
                        i.CallType == CallType.Pbx && !(i is IPendingButton) ||
                        i is ICdtBoxOnDialPadItem
                    );

            // When skipCurrent is set, the current half is never accepted and the search starts at
            // its neighbour. An early return here leaves isRight untouched.
            var isInitialPageCacheValid = !skipCurrent && PageCacheContainsCallButton(currentPageCache);
            if (isInitialPageCacheValid) return currentPageCache;

            // One step is taken before the loop so that the loop condition, which stops on
            // returning to the starting half, does not end the search immediately. For example,
            // with 3 pages, starting at page 2 right and searching forward, the next half is page
            // 0 left.
            switch (searchNext)
            {
                case true when tempIsRight:
                    pageCacheIndex++;
                    if (pageCacheIndex == cloudHubService.Storage.Pages.Count)
                    {
                        pageCacheIndex = 0;
                    }
                    tempIsRight = false;
                    break;
                case true when !tempIsRight:
                    tempIsRight = true;
                    break;
                case false when !tempIsRight:
                    tempIsRight = true;
                    pageCacheIndex--;
                    if (pageCacheIndex < 0)
                    {
                        pageCacheIndex = cloudHubService.Storage.Pages.Count - 1;
                    }
                    break;
                case false when tempIsRight:
                    tempIsRight = false;
                    break;
            }

            // Ends after visiting every other half once, which is 2 × Count − 1 halves, or earlier
            // on a match.
            while (currentPageCacheIndex != pageCacheIndex || originalIsRight != tempIsRight)
            {
                var pageCache = cloudHubService.Storage.Pages[pageCacheIndex];
                var isTempPageCacheValid = PageCacheContainsCallButton(pageCache);
                if (isTempPageCacheValid)
                {
                    isRight = tempIsRight;
                    return pageCache;
                }

                switch (searchNext)
                {
                    case true when tempIsRight:
                        pageCacheIndex++;
                        if (pageCacheIndex == cloudHubService.Storage.Pages.Count)
                        {
                            pageCacheIndex = 0;
                        }
                        tempIsRight = false;
                        break;
                    case true when !tempIsRight:
                        tempIsRight = true;
                        break;
                    case false when !tempIsRight:
                        tempIsRight = true;
                        pageCacheIndex--;
                        if (pageCacheIndex < 0)
                        {
                            pageCacheIndex = cloudHubService.Storage.Pages.Count - 1;
                        }
                        break;
                    case false when tempIsRight:
                        tempIsRight = false;
                        break;
                }
            }

            // No other half qualified, so the search has returned to its start: the starting page
            // is returned with isRight restored to its original side.
            isRight = tempIsRight;
            return cloudHubService.Storage.Pages[pageCacheIndex];
        }

        public void UpdatePreSelectedDevice(AudioDeviceTarget selectedDevice)
        {
            QueueService.Queue.Enqueue(() =>
            {
                // Compared against the stored pre-selection, which is not written here. A repaint
                // is requested only when the two differ.
                if (Storage.PreSelectedDevice != selectedDevice)
                {
                    ModeFactory.CurrentMode.SetDevicePreSelection(this, selectedDevice);
                }
            });
        }

        /// <summary>
        /// Runs on the caller's thread. The dial pad is cleared only when this device owns a
        /// non-empty entry; DialPadDelete applies the same guard before a backspace.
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

        public void RegisterAudioDeviceManager(IAudioDeviceManager audioDeviceManager)
        {
            // Stored in the private field, which is separate from the AudioDeviceManager property
            // that OnLogOn resolves from the container.
            _audioDeviceManager = audioDeviceManager;
        }

        public void SetMasterVolume(int masterVolume)
        {
            QueueService.Queue.Enqueue(() =>
            {
                ModeFactory.CurrentMode.UpdateMasterVolume(this, masterVolume);
            });
        }

        public void UpdateButton(IDialPadItem dialPadItem, bool isCallWellAffected = false)
        {
            QueueService.Queue.Enqueue(() =>
            {
                // Sync reports whether the cached button changed. The mode repaint and the
                // listener notifications happen only when it did.
                if (Storage.ButtonLookUp.TryGetValue(dialPadItem, out var cachedButton))
                {
                    if (cachedButton.Sync(this))
                    {
                        ModeFactory.CurrentMode.UpdateButton(this, dialPadItem, isCallWellAffected);
                        foreach (var listener in _listeners)
                        {
                            listener?.UpdateButton(cachedButton, this);
                        }
                    }
                }

                // Call well and microphone repaints are checked even when the item has no cached
                // button or Sync found nothing to change.
                if (isCallWellAffected)
                {
                    var callWell = Storage.GetCurrentCallWell();
                    if (callWell?.IsMatched(dialPadItem) == true)
                    {
                        ModeFactory.CurrentMode.UpdateCallWell(this, callWell);
                        foreach (var listener in _listeners)
                        {
                            listener?.UpdateButton(cachedButton, this);
                        }
                    }
                    if (Storage.Microphone.IsMatched(dialPadItem))
                    {
                        ModeFactory.CurrentMode.SetMicMuteState(this,Storage.Microphone);
                        foreach (var listener in _listeners)
                        {
                            listener?.UpdateButton(cachedButton, this);
                        }
                    }
                }

            });
        }

        public void ResyncCurrentPbxCallwell()
        {
            // Runs on the caller's thread and acts only on a PBX call well. The sync result is
            // passed on so the mode can repaint what changed.
            var owner = Storage.GetCurrentCallWell();
            if (owner is PbxCloudHubCallWell)
            {
                var resyncResult = owner.Sync(this);
                ModeFactory.CurrentMode.RepaintCurrentCallWell(this, owner, resyncResult);
            }
        }

        public void TryDisplayCallWellVolumeMode(IDialPadItem item, int volume)
        {
            QueueService.Queue.Enqueue(() =>
            {
                ModeFactory.CurrentMode.UpdateCallWellVolume(this, item, volume);
            });
        }

        public void TryDisplayPbxCallWellVolumneMode(IConnectionUnderlying connectionUnderlying, int volume)
        {
            QueueService.Queue.Enqueue(() =>
            {
                ModeFactory.CurrentMode.UpdatePbxCallWellVolume(this, connectionUnderlying, volume);
            });
        }

        public void SetCallWell(ICallWellItem callWellItem)
        {
            QueueService.Queue.Enqueue(() =>
            {
                ModeFactory.CurrentMode.SetCallWell(this, callWellItem);
            });
        }

        public void UpdateDefaultDevice(CallType callType, AudioDeviceTarget defaultDevice)
        {
            QueueService.Queue.Enqueue(() =>
            {
                // Acts the first time a call type gets a default device or when the device
                // changes.
                if (
                    !Storage.DefaultDeviceLookUp.TryGetValue(callType, out var currentDefaultDevice) ||
                    currentDefaultDevice != defaultDevice
                )
                {
                    Storage.DefaultDeviceLookUp[callType] = defaultDevice;
                    ModeFactory.CurrentMode.UpdateDefaultDevice(this, callType, defaultDevice);
                    // CDT and PBX defaults are also applied to their listener and ringer types.
                    // For example, setting Pbx repaints both Pbx and PbxRinger, but listeners only
                    // receive caches whose key has CallType Pbx.
                    if (callType == CallType.Cdt)
                    {
                        ModeFactory.CurrentMode.UpdateDefaultDevice(this, CallType.CdtListener, defaultDevice);
                    }

                    if (callType == CallType.Pbx)
                    {
                        ModeFactory.CurrentMode.UpdateDefaultDevice(this, CallType.PbxRinger, defaultDevice);
                    }

                    var buttonCacheItems = Storage.ButtonLookUp
                        .Where(kvp => kvp.Key.CallType == callType)
                        .Select(kvp => kvp.Value)
                        .ToList();

                    foreach (var listener in _listeners)
                    {
                        listener?.UpdateButtons(buttonCacheItems, this);
                    }
                }
            });
        }

        public void UpdateShouldRememberDevice(bool shouldRememberDevice)
        {
            QueueService.Queue.Enqueue(() =>
            {
                Storage.ShouldRememberDevice = shouldRememberDevice;
            });
        }

        public void UpdateEnableRemoteActiveButtonFlashing(bool enableRemoteActiveButtonFlashing)
        {
            QueueService.Queue.Enqueue(() =>
            {
                Storage.EnableRemoteActiveButtonFlashing = enableRemoteActiveButtonFlashing;
                // Both pages are repainted so that every visible button picks up the new flashing
                // setting.
                ModeFactory.CurrentMode.RefreshPage(this, Storage.PageOne);
                ModeFactory.CurrentMode.RefreshPage(this, Storage.PageTwo);
            });
        }

        public void UpdatePages(IPage page1, bool disableModeChange = false)
        {
            // A snapshot of the page is taken on the caller's thread. disableModeChange is passed
            // through to the mode.
            var p1 = page1.GenerateStaticCloudHubCache();
            QueueService.Queue.Enqueue(() =>
            {
                ModeFactory.CurrentMode.UpdatePages(this, p1, disableModeChange);
            });
        }

        public void SetupButtons(IEnumerable<IDialPadItem> items)
        {
            // The sequence is materialised here so that a lazy enumerable is not enumerated later
            // on the queue's thread.
            var toSave = items.ToList();
            QueueService.Queue.Enqueue(() =>
            {
                var newButtonCaches = new List<ICloudHubButtonCacheItem>();
                foreach (var s in toSave)
                {
                    // Items already cached are skipped, so a repeated item in the input only gets
                    // a cache the first time.
                    if (!Storage.ButtonLookUp.ContainsKey(s))
                    {
                        var buttonCache = s.GenerateCloudHubCache(this);
                        Storage.ButtonLookUp[s] = buttonCache;
                        newButtonCaches.Add(buttonCache);
                    }
                }

                // Drops any cache object that appears twice in the batch. Listeners then get one
                // batched AddButtons call and no mode repaint.
                newButtonCaches = newButtonCaches.Distinct().ToList();
                if (newButtonCaches.Any())
                {
                    foreach (var listener in _listeners)
                    {
                        listener?.AddButtons(newButtonCaches, this);
                    }
                }
            });
        }

        public void ConnectDevice(ICloudHubDeviceController cloudHubDeviceController, CloudHubDeviceConnectMode connectMode)
        {
            QueueService.Queue.Enqueue(() =>
            {
                // if device physically connected to pc and button board service is connected with that device
                if (connectMode == CloudHubDeviceConnectMode.DeviceConnected && this._isLoggedIn)
                {
                    // The existing comment's condition also requires login, so a device that
                    // connects while logged out gets the logo screen and is never tracked.
                    if (!_connectedDevices.Contains(cloudHubDeviceController))
                    {
                        _connectedDevices.Add(cloudHubDeviceController);
                    }

                    if (cloudHubDeviceController.CanEnableKeepAlive)
                    {
                        // Restarting keep-alive covers every capable device already tracked, not
                        // only the one that just connected.
                        ToggleKeepAlive(true);
                    }
                    ModeFactory.CurrentMode.RefreshAll(this);
                }
                else
                {
                    PrintLogoScreen(cloudHubDeviceController);
                }
                // Recomputed in both branches. The setter's button board updates run only when the
                // value changes.
                AnyDeviceConnected = _connectedDevices.Any();
            });
        }

        public void DisconnectDevice(ICloudHubDeviceController cloudHubDeviceController)
        {
            if(CloudHubDeviceController != null)
            {
                // Reset immediately on the caller's thread, while removal of the device waits for
                // the queue.
                _notified = false;
            }

            QueueService.Queue.Enqueue(() =>
            {
                // Keep-alive is not stopped here. The next queued heartbeat finds no capable
                // device and ends the chain.
                _connectedDevices.Remove(cloudHubDeviceController);
                AnyDeviceConnected = _connectedDevices.Any();
            });
        }

        public void UpdateActivityItem(IActivityDialPadItem item, bool isAdd)
        {
            QueueService.Queue.Enqueue(() =>
            {
                ModeFactory.CurrentMode.UpdateActivityItem(this, item, isAdd);
            });
        }

        public bool IsDeviceReady()
        {
            // Reads the list outside the queue, so the answer reflects only the connect and
            // disconnect actions already processed.
            return _connectedDevices.Any();
        }

        public bool IsVirtualOnlyConnected()
        {
            // True only when exactly one controller is tracked and that controller implements
            // IVirtualCloudHubService.
            return _connectedDevices.Count == 1 && _connectedDevices.First() is IVirtualCloudHubService;
        }

        public async Task TrySetLogoScreenAsync()
        {
            // Only set the logo when we're not in VDI mode, as the agents will be connected to
            // the main CloudHubDeviceController by default.
            if (CloudHubDeviceController.UsbDevicePresent() && _vdiModeService.VdiMode == VdiMode.None)
            {
                try
                {
                    // Each device is opened before the logo is sent and closed afterwards. An
                    // exception from any step is logged and the method returns normally.
                    foreach (var device in CloudHubDeviceController.Devices)
                    {
                        await device.OpenAsync(false, 10);
                    }
                    PrintLogoScreen(CloudHubDeviceController);
                    foreach (var device in CloudHubDeviceController.Devices)
                    {
                        device.Close();
                    }
                }
                catch (Exception ex)
                {
                    _logService.Error(ex, "Exception when resetting CloudHub screens, message=\"" + ex.Message + "\"");
                }
            }
        }

        public IEnumerable<ICloudHubDeviceController> GetDevices()
        {
            // Returns the live list rather than a copy, so callers see later queued connects and
            // disconnects.
            return _connectedDevices;
        }

        public void PressButton(ICloudHubDeviceController device, ButtonType buttonType, bool pressed, uint index)
        {
            // With USB input disabled, the press is dropped before it is enqueued or logged.
            if (_desktopSettingsService.IsUsbInputDisabled())
            {
                return;
            }

            QueueService.Queue.Enqueue(() =>
            {
                // A press from a device that was disconnected while the action waited in the queue
                // is ignored.
                if (!_connectedDevices.Contains(device))
                {
                    return;
                }

                // Any press of a non-device button cancels a pending device toggle; releases leave
                // it alone.
                if (Storage.ToggleDeviceFrom != null && buttonType != ButtonType.Device && pressed)
                {
                    Storage.ToggleDeviceFrom = null;
                }

                switch (buttonType)
                {
                    case ButtonType.Call:
                        // Call buttons 0–15 belong to page one and 16 onward to page two. For
                        // example, index 19 goes to PageTwo at index 3.
                        var page = index < 16u ? Storage.PageOne : Storage.PageTwo;
                        var pageIndex = (int) (index < 16u
                            ? index
                            : index - 16u);
                        ModeFactory.CurrentMode.PressCallButton(this, pageIndex, page, pressed);
                        break;

                    case ButtonType.Context:
                        ModeFactory.CurrentMode.PressContextButton(this, index, pressed);
                        break;

                    case ButtonType.Function:
                        ModeFactory.CurrentMode.PressFunctionButton(this, index, pressed);
                        break;

                    case ButtonType.DialPad:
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

                    case ButtonType.Device:
                        ModeFactory.CurrentMode.PressDeviceButton(this, index, pressed);
                        break;

                    case ButtonType.Hold:
                        ModeFactory.CurrentMode.PressHoldButton(this, pressed);
                        break;

                    case ButtonType.Release:
                        ModeFactory.CurrentMode.PressReleaseButton(this, pressed);
                        break;

                    default:
                        // An unknown button type throws inside the queued action, not in this
                        // method.
                        throw new ArgumentOutOfRangeException(nameof(buttonType), buttonType, null);
                }
            });
            // Written on the caller's thread after enqueuing, so the log line can appear before
            // the press is handled.
            _logService.Info($"Cloudhub Key Pressed, ButtonType={Enum.GetName(typeof(ButtonType), buttonType)}, index={index}, pressed={pressed}");
        }

        public void UpdateDeviceUsability(AudioDeviceTarget audioDeviceTarget, DeviceUsableMode usable)
        {
            QueueService.Queue.Enqueue(() =>
            {
                // Repaints only when a device's usability is new or different.
                if (
                    !Storage.DeviceUsableLookUp.TryGetValue(audioDeviceTarget, out var currentUsableMode) ||
                    currentUsableMode != usable
                )
                {
                    Storage.DeviceUsableLookUp[audioDeviceTarget] = usable;
                    ModeFactory.CurrentMode.UpdateDeviceUsability(this, audioDeviceTarget);
                }
            });
        }

        public void UpdateC2CRegistration(bool isRegistered)
        {
            QueueService.Queue.Enqueue(() =>
            {
                ModeFactory.CurrentMode.UpdatePbxIsRegistered(this, isRegistered);
            });
        }

        public void UpdateCdtRegistration(bool isRegistered)
        {
            QueueService.Queue.Enqueue(() =>
            {
                ModeFactory.CurrentMode.UpdateCdtIsRegistered(this, isRegistered);
            });
        }

        public void UpdateMicInputSetToCloudHub(bool isMicInputSetToCloudHub)
        {
            QueueService.Queue.Enqueue(() =>
            {
                Storage.MicInputSetToCloudHub = isMicInputSetToCloudHub;
                ModeFactory.CurrentMode.ToggleMic(this);
            });
        }

        public async Task InitAsync()
        {
            // The controller is created once. If the factory returns null, the logo step is
            // skipped and the property stays null.
            CloudHubDeviceController ??= _cloudHubDeviceControllerFactory.GenerateDeviceController(this);
            if (CloudHubDeviceController != null)
            {
                await TrySetLogoScreenAsync();
            }
        }

        public void RegisterListener(ICloudhubListener listener)
        {
            if (!_listeners.Contains(listener))
            {
                this._listeners.Add(listener);
            }
        }

        public void UnregisterListener(ICloudhubListener listener)
        {
            // Removing a listener that was never registered has no effect.
            this._listeners.Remove(listener);
        }

        public void UpdateC2CType(bool isCisco, bool canTogglePrivacy)
        {
            QueueService.Queue.Enqueue(() =>
            {
                // Only stored; no repaint is requested.
                Storage.IsCisco = isCisco;
                Storage.CanToggleC2CPrivacy = canTogglePrivacy;
            });
        }

        public async Task<string> GetRequiredFirmware()
        {
            // Returns null when the file is missing, including when no file was found at
            // construction: File.Exists(null) is false.
            if (!File.Exists(FirmwareVersionFile))
            {
                _logService.Info("Could not find FirmwareFile. file=" + FirmwareVersionFile);
                return null;
            }

            // Only the first line is used, trimmed of whitespace. An empty file makes First throw
            // InvalidOperationException.
            var requiredFirmware = File.ReadLines(FirmwareVersionFile).First().Trim();
            _logService.Info($"RequiredFirmware{requiredFirmware}", Loggers.File, Loggers.WindowsEvent);
            return requiredFirmware;
        }

        public void RegisterGatewayButton(IDialPadItem item, bool isRegister)
        {
            QueueService.Queue.Enqueue(() =>
            {
                if (isRegister)
                {
                    // The gateway set changes even when no device is connected. Only the repaint
                    // depends on IsDeviceReady.
                    Storage.GatewayButtons.Add(item.C9RefNum);
                }
                else
                {
                    Storage.GatewayButtons.Remove(item.C9RefNum);
                }

                if (!IsDeviceReady())
                {
                    return;
                }

                var currentCallWell = Storage.GetCurrentCallWell();
                if (currentCallWell?.IsMatched(item) == true)
                {
                    // Only the current call well is repainted, and only when it matches the
                    // registered item.
                    ModeFactory.CurrentMode.RepaintCurrentCallWell(this, currentCallWell, CloudHubCallWellSyncResult.SynchronizedGatewayButton);
                }
            });
        }

        public void SetRecordingStatus(bool hasPendingRecordings)
        {
            QueueService.Queue.Enqueue(() =>
            {
                // Only stored; no repaint is requested.
                Storage.HasPendingRecordings = hasPendingRecordings;
            });
        }

        /// <summary>
        /// Teardown is lighter than OnLogOff: the mic is not toggled, Storage is kept, there is no
        /// pause, _cloudHubDeviceService is not told, and nothing signals completion. Caches
        /// survive for the next connection.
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
            QueueService.Queue.Enqueue(() =>
            {
                ModeFactory.CurrentMode.UpdateSipDynamicSpeedDials(this, registered);
            });
        }

        #endregion Service Registration
        /// <summary>
        /// Each round waits 5 seconds, then removes the banner that was showing and shows the next
        /// one. If none remain, a banner with empty Info is shown. Another round is scheduled while
        /// banners remain. For example, with A, B and C queued: A shows first, B after about 5
        /// seconds, C after 10, and the empty banner after 15.
        /// </summary>
        private async Task RefreshBanner()
        {
            await _taskFactory.Delay(TimeSpan.FromSeconds(5));
            QueueService.Queue.Enqueue(() =>
            {
                // Once logged out, pending banners are discarded and no further round is
                // scheduled.
                if (!this._isLoggedIn)
                {
                    Storage.Banners.Clear();
                    return;
                }

                if (Storage.Banners.Count > 0)
                {
                    Storage.Banners.RemoveAt(0);
                }

                var cBanner = Storage.Banners.FirstOrDefault() ?? new CloudHubBanner { Info = string.Empty };
                ModeFactory.CurrentMode.SetBanner(this, cBanner);
                if (Storage.Banners.Count > 0)
                {
                    // Starts the next countdown without awaiting it. Only one chain runs, because
                    // ShowBanner starts one only for the first banner.
                    _taskFactory.StartNew(RefreshBanner);
                }
            });
        }
        public void ShowBanner(string message, NotificationLevel notificationLevel, bool comparePrevious = true)
        {
            QueueService.Queue.Enqueue(() =>
            {
                var cBanner = new CloudHubBanner {Info = message, Level = notificationLevel};

                // Skips a message identical to the last queued banner, which may be the one
                // currently showing.
                if (comparePrevious)
                {
                    var lastBanner = Storage.Banners.LastOrDefault();
                    var lastInfo = lastBanner?.Info;
                    if (lastInfo == message)
                    {
                        return;
                    }
                }

                // The limit of 5 includes the banner at index 0 that is currently showing. A sixth
                // message is dropped, not deferred.
                if (Storage.Banners.Count >= 5)
                {
                    return;
                }

                Storage.Banners.Add(cBanner);
                // If its the first banner to show, run process to clear.
                if (Storage.Banners.Count == 1)
                {
                    ModeFactory.CurrentMode.SetBanner(this, cBanner);
                    _taskFactory.StartNew(RefreshBanner);
                }
            });
        }

        public void ClearCallHistory()
        {
            QueueService.Queue.Enqueue(() =>
            {
                // Only the page-two view is repainted, and only when History mode is showing;
                // otherwise the cleared list appears the next time the history is drawn.
                Storage.HistoryPageCloudHubCache.CallHistoryEntries.Clear();
                if (ModeFactory.CurrentMode.Mode == CloudHubMode.History)
                {
                    ModeFactory.CurrentMode.RefreshPage(this, Storage.PageTwo);
                }
            });
        }
    }
}
