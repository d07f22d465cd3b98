/*
 * Runs the C9NodeAdapter helper process during a VDI session and turns its connection callbacks
 * into bindable state and error text. Logon calls Connect, which in Session mode restarts the
 * process through Open, sets Initiating and arms a 60-second timeout that publishes LogOff unless
 * OnEstablishConnection has set Connected first. OnEstablishConnection and OnConnectionLost queue
 * their work on the dispatcher and share a lost-connection counter. The first established
 * connection also refreshes audio devices. Open subscribes to Ctx state changes so that, while
 * logged in, the process is stopped or restarted as media availability flips. Logoff and Dispose
 * cancel the timeout, kill the process and unsubscribe.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows.Input;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Events;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using DrameNix.Contracts;
using DrameNix.Common.Components.ApplicationConfiguration;
using C9Logging.Contracts;
using Ctx = MineTra.Components.Gateway.CtxC9Media;

namespace MineTra.Components.Gateway
{
    public class VdiWfhService : BindableBase, IVdiWfhService
    {
        private readonly ILogService _logService;
        private readonly ITaskFactory _taskFactory;
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly IEventAggregator _eventAggregator;
        private readonly ISystemIOService _systemIoService;
        private readonly IContainerProvider _containerProvider;
        private readonly ICloudHubDeviceService _cloudHubDeviceService;
        private readonly IDeviceExclusivityService _deviceExclusivityService;
        private readonly IApplicationSettingsCacheService _applicationCacheService;
        private IAudioDeviceManager _audioDeviceManager;
        private IAudioProfileService _audioProfileService;
        /// <summary>
        /// User-facing texts, assigned to VdiServiceError or published with LogOff or as a
        /// notification.
        /// </summary>
        private const string LOST_CONNECTION = "DORBEDEX Trader has detected one or more of your devices is unresponsive and is attempting to reestablish connection.";
        private const string RECONNECT_FAILURE = "DORBEDEX Trader is unable to recover connection to your audio devices. Please log out and log back into DORBEDEX Trader.";
        private const string CONNECTION_UNAVAILABLE = "DORBEDEX Trader can not establish connection to audio service.";
        private const string CLOUDHUB_VDI_CONNECTION_ERROR = "CloudHub not detected. If you have a CloudHub connected to this PC, please restart DORBEDEX Trader on your first VDI session.";
        /// <summary>
        /// Used both to build the executable path and to find running instances by name.
        /// </summary>
        private readonly string _processName = "C9NodeAdapter";
        /// <summary>
        /// Source for the pending 60-second timeout; replaced on each Connect and cleared once a
        /// connection is established or on Disconnect.
        /// </summary>
        private CancellationTokenSource _wfhVdiTokenSource;
        /// <summary>
        /// Number of OnConnectionLost calls since the last established connection; drives the
        /// escalation steps.
        /// </summary>
        private int _connectionLostCount;
        private string _vdiServiceError;
        private bool _errorMessageIgnored;
        /// <summary>
        /// Set after the first audio refresh and never cleared here, so devices are refreshed at
        /// most once per instance.
        /// </summary>
        private bool _audioDevicesRefreshed;
        /// <summary>
        /// Last observed Ctx availability, compared in InstanceOnStateChange to detect transitions.
        /// </summary>
        private bool _ctxC9MediaConnected;
        /// <summary>
        /// True only after a successful Logon; gates InstanceOnStateChange.
        /// </summary>
        private bool _loggedIn;
        private VdiWfhState _serviceState;
        private readonly IVdiModeService _vdiModeService;

        public VdiWfhService(ILogService logService, ITaskFactory taskFactory, IDispatcherProvider dispatcherProvider, IEventAggregator eventAggregator, ISystemIOService systemIoService, IContainerProvider containerProvider, ICloudHubDeviceService cloudHubDeviceService, IDeviceExclusivityService deviceExclusivityService, IApplicationSettingsCacheService applicationCacheService, IVdiModeService vdiModeService)
        {
            _logService = logService;
            _taskFactory = taskFactory;
            _dispatcherProvider = dispatcherProvider;
            _eventAggregator = eventAggregator;
            _systemIoService = systemIoService;
            _containerProvider = containerProvider;
            _cloudHubDeviceService = cloudHubDeviceService;
            _deviceExclusivityService = deviceExclusivityService;
            _applicationCacheService = applicationCacheService;
            _vdiModeService = vdiModeService;
            ServiceState = VdiWfhState.None;

            // The command only sets ErrorMessageIgnored through DismissErrorMessage.
            DismissMessageCommand = new DelegateCommand(DismissErrorMessage);
        }

        public ICommand DismissMessageCommand { get; }

        public bool ErrorMessageIgnored
        {
            get => _errorMessageIgnored;

            set => SetProperty(ref _errorMessageIgnored, value);
        }

        public VdiWfhState ServiceState
        {
            get => _serviceState;
            // Any assignment, even of the same value, clears ErrorMessageIgnored, so a dismissed
            // message shows again after a state change.
            private set
            {
                ErrorMessageIgnored = false;
                SetProperty(ref _serviceState, value);
            }
        }

        public string VdiServiceError
        {
            get => _vdiServiceError;

            private set
            {
                SetProperty(ref _vdiServiceError, value);
            }
        }

        private bool Connect()
        {
            // Open runs only in Session mode because of short-circuit evaluation; if it fails, the
            // state is left unchanged and false is returned.
            if (_vdiModeService.VdiMode == VdiMode.Session && Open())
            {
                _logService.Log(LogLevel.Info, "Initiating C9NodeAdapter");
                ServiceState = VdiWfhState.Initiating;
                
                // Cancelling the previous source keeps an older timeout from logging off after a
                // reconnect.
                _wfhVdiTokenSource?.Cancel();
                _wfhVdiTokenSource?.Dispose();
                _wfhVdiTokenSource = new CancellationTokenSource();
                // The callback checks this captured source rather than the field, so a later
                // Connect's source cannot be confused with this one.
                var localToken = _wfhVdiTokenSource;

                // After 60000 ms the check runs on the dispatcher; for example, if
                // OnEstablishConnection ran at 10 s it cancelled this source and nothing happens,
                // otherwise LogOff is published.
                _taskFactory.DelayAndContinue(TimeSpan.FromMilliseconds(60000), _wfhVdiTokenSource.Token, _ =>
                {
                    _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (!localToken.IsCancellationRequested && ServiceState != VdiWfhState.Connected)
                        {
                            _logService.Log(LogLevel.Warn, CONNECTION_UNAVAILABLE);
                            _eventAggregator.GetEvent<LogOff>().Publish(new LogOffMessage(CONNECTION_UNAVAILABLE, true));
                        }
                    }));

                });

                return true;
            }

            return false;
        }

        public bool Logon()
        {
            var connected = Connect();
            // Availability is recorded whether or not Connect succeeded, as the baseline for later
            // transitions.
            _ctxC9MediaConnected = Ctx.Instance.IsAvailable();

            if (connected)
            {
                _loggedIn = true;
            }
            return connected;
        }

        public void Logoff()
        {
            // Cleared before Disconnect so any state change raised meanwhile is ignored by
            // InstanceOnStateChange.
            _loggedIn = false;

            Disconnect();

            // Open adds this handler; removing it here stops Ctx events from reaching this
            // instance.
            Ctx.Instance.StateChange -= InstanceOnStateChange;
        }

        /// <summary>
        /// Cancels the pending timeout and kills the process; Close also resets ServiceState to
        /// None.
        /// </summary>
        private void Disconnect()
        {
            _wfhVdiTokenSource?.Cancel();
            _wfhVdiTokenSource?.Dispose();
            _wfhVdiTokenSource = null;
            Close();
        }

        public void Dispose()
        {
            Logoff();
        }

        /// <summary>
        /// Returns true at once; the state updates run later on the dispatcher.
        /// </summary>
        public bool OnEstablishConnection()
        {
            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                ServiceState = VdiWfhState.Connected;
                VdiServiceError = string.Empty;
                // Resetting the counter makes the next loss start again at the first warning step.
                _connectionLostCount = 0;
                // Cancelling here disarms the 60-second LogOff check started by Connect.
                _wfhVdiTokenSource?.Cancel();
                _wfhVdiTokenSource?.Dispose();
                _wfhVdiTokenSource = null;

                if (!_audioDevicesRefreshed)
                {
                    // Both services are resolved lazily from the container on first use and then
                    // reused.
                    _audioDeviceManager ??= _containerProvider.Resolve<IAudioDeviceManager>();
                    _audioProfileService ??=  _containerProvider.Resolve<IAudioProfileService>();

                    _audioDeviceManager.RefreshAudioDevices();

                    var syncResult = _audioProfileService.InitializeDevices(_audioDeviceManager, _audioDeviceManager.InputDevices,
                        _audioDeviceManager.OutputDevices);

                    _audioDevicesRefreshed = true;

                    // The sync result is stored on the manager before the notification is shown
                    // from it.
                    _audioDeviceManager.MicrophoneSyncResult = syncResult;

                    _audioDeviceManager.DisplaySyncResultNotification(_audioDeviceManager.MicrophoneSyncResult);
                }

                _logService.Log(LogLevel.Info, "C9NodeAdapter connection has been established.");
            }));

            return true;
        }

        public bool OnConnectionLost()
        {
            
            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Escalation by count: the first call sets the warning text, the third restarts
                // the process through Open, the fourth to sixth only set Reconnecting, and the
                // seventh and later set ReconnectingStage2 with the failure text.
                _connectionLostCount++;
                ServiceState = VdiWfhState.Reconnecting;

                if (_connectionLostCount == 1)
                {
                    _logService.Log(LogLevel.Info, "C9NodeAdapter connection has been lost.");
                    VdiServiceError = LOST_CONNECTION;
                }
                else if (_connectionLostCount == 3)
                {
                    // Open first calls Close, which sets ServiceState to None.
                    Open();
                }
                else if (_connectionLostCount > 6)
                {
                    ServiceState = VdiWfhState.ReconnectingStage2;
                    VdiServiceError = RECONNECT_FAILURE;
                }
            }));

            return true;
        }
        public void CloudhubWrongSessionWarning(IUserPreferenceCacheService userPreferenceCacheService, INotificationService notificationService)
        {

            // Nothing is checked in Standalone mode.
            if (_vdiModeService.VdiMode != VdiMode.Standalone)
            {
                _audioDeviceManager ??= _containerProvider.Resolve<IAudioDeviceManager>();

                // Expected but absent publishes an error; present but not yet expected records the
                // expectation, so a later call without a detected hub publishes the error.
                if (!_cloudHubDeviceService.CloudHubDetected() && userPreferenceCacheService.General.ExpectedCloudHub)
                {
                    notificationService.Publish(CLOUDHUB_VDI_CONNECTION_ERROR, NotificationLevel.Error);

                    _logService.Log(LogLevel.Warn, "CloudHub not detected in VDI mode while being expected.");
                }

                else if (_cloudHubDeviceService.CloudHubDetected() && !userPreferenceCacheService.General.ExpectedCloudHub)
                {
                    userPreferenceCacheService.General.ExpectedCloudHub = true;

                    _logService.Log(LogLevel.Warn, "Set General.ExpectedCloudHub to True");
                }
            }

        }
        private bool Open()
        {
            // Killing any running instance first means a new process always starts fresh.
            Close();

            try
            {
                // Passes "-d" when VDI logging is enabled, otherwise no arguments.
                var logging = _applicationCacheService.EnableVdiLogging ? "-d" : "";

                Process.Start(new ProcessStartInfo
                {
                    FileName = _systemIoService.PathGetDirectoryName(Assembly.GetEntryAssembly().Location) +"\\VdiWfhService\\"+ _processName +".exe",
                    Arguments = logging, 
                    WindowStyle = ProcessWindowStyle.Hidden
                });

                // Checked by name right after starting, so any process with that name counts as
                // started.
                if (GetProcesses().Length == 0)
                {
                    _logService.Log(LogLevel.Warn, "Unable to start the C9NodeAdapter");
                    return false;
                }
            }
            catch (Exception ex)
            {
                _logService.Error(ex, $"Exception calling C9NodeAdapter: {ex.Message}");
                return false;
            }

            //Add event handler when C9Media state changes
            Ctx.Instance.StateChange -= InstanceOnStateChange;
            Ctx.Instance.StateChange += InstanceOnStateChange;
            return true;
        }

        private void Close()
        {
            try
            {
                var processes = GetProcesses();
                // State is set to None even when no matching process is found.
                ServiceState = VdiWfhState.None;

                foreach (var process in processes)
                {
                    // Each kill has its own try so one failure does not stop the remaining
                    // processes from being killed.
                    try
                    {
                        if (!process.HasExited)
                        {
                            process.Kill();
                        }
                    }
                    catch (Exception ex)
                    {
                        _logService.Error(ex, $"Error when attempting to close C9NodeAdapter: {ex.Message}");
                    }
                }

                _logService.Log(LogLevel.Info, "C9NodeAdapter Closed Successfully");
            }
            catch (Exception ex)
            {
                _logService.Error(ex, $"Error when attempting to close C9NodeAdapter: {ex.Message}");
            }
        }

        private void DismissErrorMessage()
        {
            // Stays true until the next ServiceState assignment clears it.
            ErrorMessageIgnored = true;
        }

        private void InstanceOnStateChange()
        {
            // Does nothing unless a Logon succeeded and Logoff has not run since.
            if (_loggedIn)
            {
                // Available to unavailable stops the process; unavailable to available runs
                // Connect, which only restarts it in Session mode.
                if (!Ctx.Instance.IsAvailable() && _ctxC9MediaConnected)
                {
                    Disconnect();
                }

                if (Ctx.Instance.IsAvailable() && !_ctxC9MediaConnected)
                {
                    Connect();
                }
                // Stores the current availability as the baseline for the next event.
                _ctxC9MediaConnected = Ctx.Instance.IsAvailable();
            }
        }

        private Process[] GetProcesses()
        {
            // Returns every local process with this name, including ones not started by this
            // service.
            return Process.GetProcessesByName(_processName);
        }
    }
}
