/*
 * Receives diagnostic commands from the gateway's DiagnosticMessage event and carries each one out
 * against the audio, button, call, logging, update and window services injected at construction.
 * OnDiagnosticMessage switches on the command type string and hands the relevant DiagnosticObject
 * fields to a private handler. Read-style commands gather state and reply through the gateway's
 * SendMessageToPeer to the requesting socket id, while write-style commands change settings,
 * publish Prism events or drive the audio engine. State shared between commands is small: the
 * per-channel load timers, the handset flag fed by the MoveToHandset event, and a call manager
 * resolved on first use.
 */
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.LogUpload;
using DrameNix.Common.Components.Squirrel;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Events;
using DrameNix.Common.ExtensionMethods;
using DrameNix.Common.Models.Headsets;
using DrameNix.Common.Pbx;
using C9ButtonBoard.Contracts;
using DalbeDex.Common.Components.CallManager;
using DrameNix.Contracts;
using QuabeVia.Components.ApiAnalytics;
using QuabeVia.Components.Arm;
using QuabeVia.Components.Cdt;
using QuabeVia.Components.RequestInvitation;
using QuabeVia.Events;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Events;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using DrameNix.Common.Events.Audio;
using C9Logging.Contracts;

namespace QuabeVia
{
    /// <summary>
    /// Class constructed once with all its collaborators; after the constructor runs, the only way
    /// in is the gateway DiagnosticMessage event and the MoveToHandset event, both wired in the
    /// constructor.
    /// </summary>
    public class DiagnosticProcessor : IDiagnosticProcessor
    {
        private readonly ILogService _logService;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly ICallRecordUploadRetryService _callRecordUploadRetryService;
        private readonly IVersionManager _versionManager;
        private readonly IContainerProvider _containerProvider;
        private readonly IPbxStartManager _pbxStartManager;
        private readonly IAudioControl _audioControl;
        private readonly IAudioService _audioService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IGatewayService _gatewayService;
        private readonly IShellVisibilityService _shellVisibilityService;
        private readonly IInvitationService _invitationService;
        private readonly IAudioDeviceManager _audioDeviceManager;
        private ICallManager _callManager;
        private readonly ILogUploadService _logUploadService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        /// <summary>
        /// Dispatcher of the thread that built this object, taken from
        /// Dispatcher.CurrentDispatcher; used by the "close" and "restart" commands to run shutdown
        /// work on that thread.
        /// </summary>
        private readonly Dispatcher _dispatcher;
        private readonly ISystemService _systemService;
        private readonly IButtonStore _buttonStore;
        private readonly IButtonStateService _buttonStateService;
        private readonly ICdtManager _cdtManager;
        private readonly IDispatcherProvider _dispatcherProvider;

        /// <summary>
        /// One repeating timer per channel name for the "startLoad" command; an entry is replaced
        /// (old timer disposed) on each new start and only disabled, never removed, on stop.
        /// </summary>
        private readonly IDictionary<string, Timer> _loadTimers = new Dictionary<string, Timer>();
        /// <summary>
        /// Last value published by the MoveToHandset event; chooses the device OnApplyAudioSettings
        /// refreshes when the engine flag is not "1". Starts false, so before any event the
        /// shoutdown device is refreshed.
        /// </summary>
        private bool _handsetEnabled;

        public event Action<bool> AudioDeviceRefreshed;

        public DiagnosticProcessor(
            ILogService logService
            , ILogUploadService logUploadService
            , IEventAggregator eventAggregator
            , IAudioControl audioControl
            , IGatewayService gatewayService
            , IAudioService audioService
            , IUserPreferenceCacheService userPreferenceCacheService
            , IApplicationSettingsCacheService applicationSettingsCacheService
            , IUserInfoCacheService userInfoCacheService
            , IVersionManager versionManager
            , ISystemService systemService
            , IButtonStore buttonStore
            , IButtonStateService buttonStateService
            , ICdtManager cdtManager
            , IDispatcherProvider dispatcherProvider
            , ICallRecordUploadRetryService callRecordUploadRetryService
            , IContainerProvider componentContext
            , IPbxStartManager pbxStartManager
            , IShellVisibilityService shellVisibilityService
            , IInvitationService invitationService
            , IAudioDeviceManager audioDeviceManager
        )
        {
            _logService = logService;
            _logUploadService = logUploadService;
            _eventAggregator = eventAggregator;
            // Subscribing here lets OnApplyAudioSettings see the handset state from the first
            // published MoveToHandset value onward.
            _eventAggregator.GetEvent<MoveToHandset>().Subscribe(OnMoveToHandset);
            _audioControl = audioControl;
            _gatewayService = gatewayService;
            _audioService = audioService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _applicationSettingsCacheService = applicationSettingsCacheService;
            _userInfoCacheService = userInfoCacheService;
            _versionManager = versionManager;
            // Every gateway diagnostic message from now on reaches OnDiagnosticMessage; the
            // handlers read fields assigned in this constructor.
            _gatewayService.DiagnosticMessage += OnDiagnosticMessage;
            // Captured here rather than looked up later, so shutdown work is always marshalled to
            // the thread that constructed the processor.
            _dispatcher = Dispatcher.CurrentDispatcher;
            _systemService = systemService;
            _buttonStore = buttonStore;
            _buttonStateService = buttonStateService;
            _cdtManager = cdtManager;
            _dispatcherProvider = dispatcherProvider;
            _callRecordUploadRetryService = callRecordUploadRetryService;
            _containerProvider = componentContext;
            _pbxStartManager = pbxStartManager;
            _shellVisibilityService = shellVisibilityService;
            _invitationService = invitationService;
            _audioDeviceManager = audioDeviceManager;
        }

        /// <summary>
        /// Records the handset state for later "applyAudioSettings" commands; nothing is refreshed
        /// at the moment the event arrives.
        /// </summary>
        private void OnMoveToHandset(bool handsetEnabled)
        {
            _handsetEnabled = handsetEnabled;
        }

        /// <summary>
        /// Central dispatcher: matches the command type case-sensitively and passes only the
        /// DiagnosticObject fields that command uses. Unknown types fall to the empty default and
        /// are ignored after the warning log, so a misspelt command produces no error.
        /// </summary>
        private void OnDiagnosticMessage(DiagnosticObject diagnosticObject)
        {
            // Logged at Warn level so that every received command shows up even when the log level
            // has been raised to Warn.
            _logService.Warn("DiagnosticMessage recieved=" + diagnosticObject.Type);

            switch (diagnosticObject.Type)
            {
                case "readStats":
                    ReadStatesAndSendToPeer(diagnosticObject.Channel, diagnosticObject.MySocketId);
                    break;
                case "getCounters":
                    OnGetAudioThreadCounters();
                    break;
                case "getLog":
                    GetLogsHelper(diagnosticObject);
                    break;
                case "getVolumes":
                    GetVolumesAndWriteToLog();
                    break;
                case "setChVolume":
                    SetChVolume(diagnosticObject.Channel, diagnosticObject.Volume);
                    break;
                case "setMicVolume":
                    OnSetMicVolume(diagnosticObject.Volume, diagnosticObject.WebRtcEngine);
                    break;
                case "setSpeakerVolume":
                    OnSetSpeakerVolume(diagnosticObject.Volume, diagnosticObject.WebRtcEngine);
                    break;
                case "readAudioSettings":
                    OnReadAudioSettings(diagnosticObject.MySocketId);
                    break;
                case "applyAudioSettings":
                    OnApplyAudioSettings(diagnosticObject.WebRtcEngine);
                    break;
                case "changeUserProp":
                    OnChangeUserProperty(diagnosticObject.Property, diagnosticObject.Value);
                    break;
                case "pressButton":
                    OnPressButton(diagnosticObject.Channel, diagnosticObject.Property,
                        diagnosticObject.Value, diagnosticObject.WebRtcEngine);
                    break;
                case "releaseButton":
                    OnReleaseButton(diagnosticObject.Channel, diagnosticObject.WebRtcEngine);
                    break;
                case "globalReleaseButton":
                    OnGlobalReleaseButton();
                    break;
                case "connectVC":
                    OnConnectToChannel(diagnosticObject.Channel);
                    break;
                case "disconnectVC":
                    OnDisconnectFromChannel(diagnosticObject.Channel);
                    break;
                case "selectDevice":
                    OnSelectDevice(diagnosticObject.Value);
                    break;
                case "resetWindowPosition":
                    OnResetWindowPosition();
                    break;
                case "close":
                    _logService.Info("Application shoutdown requested from server.");
                    // Exit is requested on the captured dispatcher's thread and Invoke blocks this
                    // handler until the delegate has run; the returned task itself is not awaited.
                    _dispatcher.Invoke(() => _shellVisibilityService.ExitApplicationAsync());
                    break;
                case "logoff":
                    // An empty or null Value gets the fixed default reason text; otherwise the
                    // server-supplied text becomes the logoff reason. The second argument is
                    // always true for logoffs coming from here.
                    _eventAggregator.GetEvent<LogOff>().Publish(
                        new LogOffMessage(string.IsNullOrEmpty(diagnosticObject.Value)
                            ? "Logoff signal from diagnostic server."
                            : diagnosticObject.Value, true));
                    break;
                case "relogin":
                    _eventAggregator.GetEvent<ReLogin>().Publish("Relogin from diagnostic server.");
                    break;
                case "restart":
                    OnRestart();
                    break;
                case "startWave":
                    OnPlayWaveFile(
                        diagnosticObject.Channel,
                        diagnosticObject.Filename,
                        diagnosticObject.Loop,
                        diagnosticObject.Mix,
                        diagnosticObject.Volume);
                    break;
                case "stopWave":
                    OnStopWaveFile(diagnosticObject.Channel);
                    break;
                case "startLoad":
                    OnStartLoad(diagnosticObject.Channel, diagnosticObject.Rate);
                    break;
                case "stopLoad":
                    OnStopLoad(diagnosticObject.Channel);
                    break;
                case "playTone":
                    OnPlayTone(diagnosticObject.Channel, diagnosticObject.Volume, diagnosticObject.Freq,
                        diagnosticObject.Dur, diagnosticObject.Dir, Convert.ToInt16(diagnosticObject.WebRtcEngine));
                    break;
                case "setCheckDistortion":
                    OnSetCheckDistortion(diagnosticObject.FilterType, diagnosticObject.Freq,
                        Convert.ToInt16(diagnosticObject.Volume),
                        diagnosticObject.Q, Convert.ToInt16(diagnosticObject.WebRtcEngine));
                    break;
                case "runLoopbackTest":
                    // Default of 1000 ms is kept only when converting Rate throws; for example
                    // Rate "250" gives 250 ms, while "abc" logs the error and keeps 1000.
                    var intervalMilliseconds = 1000;
                    try
                    {
                        intervalMilliseconds = Convert.ToInt32(diagnosticObject.Rate);
                    }
                    catch (Exception e)
                    {
                        _logService.Error(e, "Diagnostic rate parameter invalid, using default time.");
                    }

                    // The loopback test targets the URL from the command; the final false argument
                    // is passed unchanged for every diagnostic request.
                    _gatewayService.StartLoopbackTest(diagnosticObject.Url, intervalMilliseconds, false);
                    break;
                case "testBackupServers":
                    OnTestBackupServers(diagnosticObject);
                    break;
                case "updateVersion":
                    _versionManager.StartVersionManagementAsync();
                    break;
                case "pbxOpen":
                    _pbxStartManager.StartPbxAsync();
                    break;
                case "pbxClose":
                    _pbxStartManager.StopPbx(true);
                    break;
                case "pbxDial":
                    _eventAggregator.GetEvent<TextDialEvent>().Publish(
                        new TextDialParam
                        {
                            PhoneNumber = diagnosticObject.Value,
                            DialType = DrameNix.Common.Events.TextDialType.PlainText
                        });
                    break;
                case "pbxAutoAnswer":
                    // Value is converted to an integer before publishing; a non-numeric value
                    // throws here and the event is not published.
                    _eventAggregator.GetEvent<AutoAnswerEvent>().Publish(Convert.ToInt32(diagnosticObject.Value));
                    break;
                case "pbxReadStats":
                    ReadPbxStatesAndSendToPeer(diagnosticObject.Channel, diagnosticObject.MySocketId);
                    break;
                case "logLevelWarn":
                // All four log-level commands share one handler, which maps the type string itself
                // onto a level.
                case "logLevelInfo":
                case "logLevelDebug":
                case "logLevelTrace":
                    OnLogLevelChanged(diagnosticObject.Type);
                    break;
                case "cleanupSqlite":
                    CleanupSqlite(diagnosticObject.Property, diagnosticObject.Value);
                    break;
                case "turnDownChannelVolume":
                    TurnDownChannelVolume(diagnosticObject.Channel);
                    break;
                case "readSfuSocketId":
                    ReadSfuSocketId(diagnosticObject.Channel, diagnosticObject.MySocketId);
                    break;
                case "readButtonInfo":
                    ReadButtonInfoAndSendToPeer(diagnosticObject.Channel, diagnosticObject.Value, diagnosticObject.MySocketId);
                    break;
                case "muteMicrophone":
                    MuteMicrophone(diagnosticObject.Channel, diagnosticObject.Value);
                    break;
                case "setSignal":
                    SetSignal(diagnosticObject.Channel, diagnosticObject.Value);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Lowers or raises the minimum level of the two named loggers to the requested level while
        /// keeping each logger's current maximum, then reads the minimum back to confirm the change
        /// took effect.
        /// </summary>
        private void OnLogLevelChanged(string newLogLevel)
        {
            LogLevel logLevel;   // numeric value of desired log level
            switch (newLogLevel)
            {
                case "logLevelWarn":
                    logLevel = LogLevel.Warn;
                    break;
                case "logLevelInfo":
                    logLevel = LogLevel.Info;
                    break;
                case "logLevelDebug":
                    logLevel = LogLevel.Debug;
                    break;
                case "logLevelTrace":
                    logLevel = LogLevel.Trace;
                    break;
                // Unreachable from OnDiagnosticMessage, which only forwards the four known names,
                // but keeps the method from using an unassigned level if called with anything
                // else.
                default:
                    _logService.Error("Invalid log level: " + newLogLevel);
                    return;
            }

            //Set C9SysLog
            _logService.SetLoggingLevels(logLevel, _logService.MaxLogLevel(Loggers.C9SysLog), Loggers.C9SysLog);
            // Success is judged by reading the level back rather than trusting SetLoggingLevels,
            // so a logger that refuses the change is reported with a warning.
            if (_logService.MinLogLevel(Loggers.C9SysLog) == logLevel)
            {
                _logService.Info(string.Format("Log level changed to {0} for C9SysLog.", logLevel));
            }
            else
            {
                _logService.Warn(string.Format("Log level change to {0} for C9SysLog failed.", logLevel));
            }

            // Same set-then-verify sequence as above, applied to the second logger; a failure on
            // the first logger does not stop this one.
            _logService.SetLoggingLevels(logLevel, _logService.MaxLogLevel(Loggers.C9ZeusLog), Loggers.C9ZeusLog);
            if (_logService.MinLogLevel(Loggers.C9ZeusLog) == logLevel)
            {
                _logService.Info(string.Format("Log level changed to {0} for C9Zeus.", logLevel));
            }
            else
            {
                _logService.Warn(string.Format("Log level change to {0} for C9Zeus failed.", logLevel));
            }
        }

        /// <summary>
        /// Only the pair objectType "sqliteTable" and tableName "uploadEntry" does anything; every
        /// other combination is silently ignored. A null objectType throws, since Equals is called
        /// on it.
        /// </summary>
        private void CleanupSqlite(string objectType, string tableName)
        {
            if (objectType.Equals("sqliteTable") && tableName == "uploadEntry")
            {
                // Cleanup runs on a thread-pool task and is not awaited, so the diagnostic handler
                // returns at once and any exception stays inside the task.
                Task.Run(() =>
                {
                    _callRecordUploadRetryService.CleanupUploadRetries();
                });
            }
        }

        /// <summary>
        /// Runs one of two connectivity checks chosen by TestNumber and logs pass or fail with the
        /// URL from the command; the URL is only written to the log here and is not handed to
        /// either service call. Any other TestNumber only logs the opening line.
        /// </summary>
        private void OnTestBackupServers(DiagnosticObject e)
        {
            _logService.Info(
                string.Format("Testing backup servers. testNumber={0} url={1}.", e.TestNumber, e.Url));

            if (e.TestNumber == 0)
            {
                // Reading Result blocks the calling thread until the invitation service answers.
                // Only status 200 counts as passed; any other status is logged as failed along
                // with the service's status message.
                var getVcIdResponse = _invitationService.GetVcIdAsync("sPK-20151020-000000").Result;
                if (getVcIdResponse.Status != 200)
                {
                    _logService.Info("url='" + e.Url + "', result=failed response='"
                        + getVcIdResponse.StatusMsg + "'");
                }
                else
                {
                    _logService.Info("url='" + e.Url + "', result=passed response='"
                        + getVcIdResponse.StatusMsg + "'");
                }
            }

            if (e.TestNumber == 1)
            {
                // e.Type is the command type that brought us here, so the upload task is created
                // with that text. The task must be started explicitly before its continuation can
                // run.
                var uploadTask = _logUploadService.GetUploadTask(e.Type);
                uploadTask.Start();
                uploadTask.ContinueWith(x =>
                {
                    // The continuation reads the task's boolean result: true is logged as passed,
                    // false as failed; a faulted task makes reading Result throw inside the
                    // continuation.
                    if (x.Result)
                    {
                        _logService.Info("c9recURL='" + e.Url + "' result=passed");
                    }
                    else
                    {
                        _logService.Info("c9recURL='" + e.Url + "' result=failed");
                    }
                });
            }
        }

        /// <summary>
        /// Launches a delayed helper process first and only then shuts the application down with
        /// exit code 0, so the helper outlives this process and starts the next instance after it
        /// has gone.
        /// </summary>
        private void OnRestart()
        {
            var startInfo = CreateRestartProcessStartInfo();

            try
            {
                // If the helper cannot be started, the exception skips the shutdown below and the
                // application keeps running, with only the error logged.
                Process.Start(startInfo);

                _dispatcher.Invoke(() =>
                {
                    Application.Current.Shutdown(0);
                });
            }
            catch (Exception e)
            {
                _logService.Error(e, "Unable to restart application.");
            }
        }

        /// <summary>
        /// Builds a hidden cmd.exe command that first runs ping against the loopback address 20
        /// times, which waits roughly 19 seconds, and then starts the application again. That wait
        /// gives the current process time to exit before the new instance begins.
        /// </summary>
        private ProcessStartInfo CreateRestartProcessStartInfo()
        {
            try
            {
                // Update.exe is looked for one directory above the working directory reported by
                // the system service.
                var pathToUpdateExe = Path.Combine(_systemService.GetWorkingDirectory(), @"..\Update.exe");
                
                // When Update.exe exists, the restart goes through it with --processStart and the
                // executable name; when it does not, or when checking throws, the code falls
                // through to starting the entry assembly directly.
                if (File.Exists(pathToUpdateExe))
                {
                    return new ProcessStartInfo
                    {
                        FileName = "cmd.exe",
                        Arguments = "/c ping 127.0.0.1 -n 20 && \"" + pathToUpdateExe + "\" --processStart DrameNix.exe",
                        WindowStyle = ProcessWindowStyle.Hidden
                    };
                }
            }
            catch (Exception e)
            {
                _logService.Error(
                    e,
                    "Restart error: failed to check if update.exe exist or not, application will be restarted without using update.exe");
            }

            return new ProcessStartInfo
            {
                FileName = "cmd.exe",
                Arguments = "/c ping 127.0.0.1 -n 20 && start \"\" \"" + Assembly.GetEntryAssembly().Location + "\"",
                WindowStyle = ProcessWindowStyle.Hidden
            };
        }

        /// <summary>
        /// Stops a running load for the channel by disabling its timer and then sending one
        /// release, so the channel is never left pressed. A channel with no timer is ignored and no
        /// release is sent.
        /// </summary>
        private void OnStopLoad(string vcname)
        {
            if (_loadTimers.ContainsKey(vcname))
            {
                // The timer stays in the dictionary disabled; a later "startLoad" for the same
                // channel disposes it and creates a fresh one.
                _loadTimers[vcname].Enabled = false;
                OnReleaseButton(vcname);
            }
        }

        /// <summary>
        /// Starts a synthetic push-to-talk load on one channel: a timer alternately presses and
        /// releases the button every rate milliseconds. For example rate "500" presses at 500 ms,
        /// releases at 1000 ms, presses again at 1500 ms, until "stopLoad" arrives.
        /// </summary>
        private void OnStartLoad(string vcname, string rate)
        {
            // An earlier timer for the same channel is stopped and disposed first, so repeated
            // starts never leave two timers pressing the same channel.
            if (_loadTimers.ContainsKey(vcname))
            {
                _loadTimers[vcname].Enabled = false;
                _loadTimers[vcname].Dispose();
            }

            _loadTimers[vcname] = new Timer();

            // Press/release toggle captured by this timer's handler only, so each channel
            // alternates independently; the first tick is always a press.
            var pushToTalk = true;
            // Rate is parsed as a double in the current culture; non-numeric text throws here,
            // after the new timer has already been stored but before it is started.
            _loadTimers[vcname].Interval = Convert.ToDouble(rate);
            // Elapsed runs on thread-pool threads, and the handler publishes PushToTalk events
            // from there with the default device "0".
            _loadTimers[vcname].Elapsed += (sender, args) =>
            {
                if (pushToTalk)
                {
                    OnPressButton(vcname);
                }
                else
                {
                    OnReleaseButton(vcname);
                }

                pushToTalk = !pushToTalk;
            };
            _loadTimers[vcname].Start();
        }

        /// <summary>
        /// Stops file playback on the channel's audio device by calling PlayFileAsMicrophone with
        /// false, an empty file name, no loop, no mix and volume 0.
        /// </summary>
        private void OnStopWaveFile(string vcname)
        {
            // The channel must exist among the user's configured buttons (matched ignoring case)
            // before its device is looked up; otherwise a warning is logged and nothing is
            // stopped.
            if (_userInfoCacheService.Value.ButtonArr.FirstOrDefault(x => string.Equals(x.C9RefNum, vcname, StringComparison.InvariantCultureIgnoreCase)) == null)
            {
                _logService.Warn("Unable to find button with vcname:" + vcname);
                return;
            }

            // The device comes from the button state service keyed by the channel name exactly as
            // received, whereas the check above ignored case.
            _audioControl.PlayFileAsMicrophone(false, _buttonStateService.ButtonStates[vcname].Device, string.Empty, false, false, 0);
        }

        /// <summary>
        /// Plays a sound file into a channel as if it were microphone input. Delegate, intercom,
        /// shout-in and shout-out channels must exist among the user's buttons and Arm channels
        /// among the CDT appearances; channels of other call types skip both checks.
        /// </summary>
        private void OnPlayWaveFile(string vcname, string filename, string loop, string mix, string volume)
        {
            if ((CallButtonTypes.GetCallType(vcname) == CallType.Delegate)
                || (CallButtonTypes.GetCallType(vcname) == CallType.Intercom)
                || (CallButtonTypes.GetCallType(vcname) == CallType.ShoutInToCustomer)
                || (CallButtonTypes.GetCallType(vcname) == CallType.ShoutOut))
            {
                if (_userInfoCacheService.Value.ButtonArr.FirstOrDefault(x => string.Equals(x.C9RefNum, vcname, StringComparison.InvariantCultureIgnoreCase)) == null)
                {
                    _logService.Warn("Unable to find button with vcname:" + vcname);
                    return;
                }
            }

            if (CallButtonTypes.GetCallType(vcname) == CallType.Arm)
            {
                // Collects every appearance across all CDT extensions whose reference number
                // matches, ignoring case; only whether at least one exists is used here.
                var cdtButtons = _cdtManager.Extensions
                    .SelectMany(x => x.Appearances.Where(y => y.C9RefNum.Equals(vcname, StringComparison.InvariantCultureIgnoreCase)));

                if (cdtButtons == null)
                {
                    _logService.Error("Error processsing diag command invalid appearence: c9RefNum=" + vcname);
                    return;
                }

                if (cdtButtons.FirstOrDefault() == null)
                {
                    _logService.Warn("Unable to find button with vcname:" + vcname);
                    return;
                }
            }

            // "1" is the only value that turns looping or mixing on; any other text turns it off.
            // The volume is parsed as a float in the current culture, so for example "0.5" plays
            // at 0.5.
            _audioControl.PlayFileAsMicrophone(true, _buttonStateService.ButtonStates[vcname].Device, filename,
                loop.Equals("1"), mix.Equals("1"), float.Parse(volume));
        }

        /// <summary>
        /// Forwards a tone request to the audio control; only the volume needs parsing here, and
        /// vcname is not used.
        /// </summary>
        private void OnPlayTone(string vcname, string volume, int frequency, int duration, int direction, int device)
        {
            _audioControl.PlayTone(frequency, int.Parse(volume), duration, direction, device);
        }

        /// <summary>
        /// Passes the distortion-check filter parameters straight through to the audio control,
        /// unchanged.
        /// </summary>
        private void OnSetCheckDistortion(int filterType, int frequency, int gain, int q, int device)
        {
            _audioControl.SetCheckDistortion(filterType, frequency, gain, q, device);
        }

        /// <summary>
        /// Centres the main window in the primary work area and then restores the saved size and
        /// normal state, all on the UI thread.
        /// </summary>
        private void OnResetWindowPosition()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                var primaryMonitorArea = SystemParameters.WorkArea;
                // Centring uses the window's size before it is reset below; for example a
                // 1920-wide work area at left 0 and an 800-wide window give Left = (1920 - 800) /
                // 2 + 0 = 560.
                Application.Current.MainWindow.Left = ((primaryMonitorArea.Width - Application.Current.MainWindow.Width) / 2) + primaryMonitorArea.Left;
                Application.Current.MainWindow.Top = ((primaryMonitorArea.Height - Application.Current.MainWindow.Height) / 2) + primaryMonitorArea.Top;
                // Size is applied after positioning, so if the saved size differs from the current
                // size the window is centred for its old dimensions.
                Application.Current.MainWindow.Height = _applicationSettingsCacheService.WindowSettings.Height;
                Application.Current.MainWindow.Width = _applicationSettingsCacheService.WindowSettings.Width;
                Application.Current.MainWindow.WindowState = WindowState.Normal;
            });
        }

        private void OnGetAudioThreadCounters()
        {
        }

        /// <summary>
        /// Publishes a GlobalRelease with an empty payload; subscribers decide which channels to
        /// release.
        /// </summary>
        private void OnGlobalReleaseButton()
        {
            _eventAggregator.GetEvent<GlobalRelease>().Publish(string.Empty);
        }

        /// <summary>
        /// Publishes a push-to-talk release for the channel with empty property and digits; device
        /// defaults to "0" when the caller gives none, as the load timer does.
        /// </summary>
        private void OnReleaseButton(string vcname, string device = "0")
        {
            _eventAggregator.GetEvent<PushToTalk>().Publish(new PushToTalkPayload(vcname, false, "", "", device));
        }

        /// <summary>
        /// Publishes a push-to-talk press; from the "pressButton" command the property and dial
        /// digits come from the message, while the load timer uses the empty defaults and device
        /// "0".
        /// </summary>
        private void OnPressButton(string vcname, string property = "", string dialDigits = "", string device = "0")
        {
             _eventAggregator.GetEvent<PushToTalk>().Publish(new PushToTalkPayload(vcname, true, property, dialDigits, device));
        }

        /// <summary>
        /// The device type text is converted to an integer before publishing; non-numeric text
        /// throws and nothing is published.
        /// </summary>
        private void OnSelectDevice(string deviceType)
        {
            _eventAggregator.GetEvent<SelectDevice>().Publish(Convert.ToInt32(deviceType));
        }

        /// <summary>
        /// Disconnects the channel's button when it is found among the user's buttons; an unknown
        /// channel is ignored without any log entry.
        /// </summary>
        private void OnDisconnectFromChannel(string vcname)
        {
            var button = _userInfoCacheService.Value.ButtonArr.FirstOrDefault(x => x.C9RefNum.Equals(vcname, StringComparison.InvariantCultureIgnoreCase));
            if (button != null)
            {
                _gatewayService.DisconnectFromChannel(button, true);
            }
        }

        /// <summary>
        /// Connects only buttons whose VcType is exactly "sPK"; a missing button or any other type
        /// is logged as a warning and nothing is connected.
        /// </summary>
        private void OnConnectToChannel(string vcname)
        {
            var button = _userInfoCacheService.Value.ButtonArr.FirstOrDefault(x => x.C9RefNum.Equals(vcname, StringComparison.InvariantCultureIgnoreCase));
            if (button == null)
            {
                _logService.Warn("Button for C9RefNum " + vcname + " not found");
                return;
            }

            if (button.VcType != "sPK")
            {
                _logService.Warn("Button for C9RefNum " + vcname + " is not a shoutdown");
                return;
            }

            _gatewayService.ShoutdownConnect(button);
        }

        /// <summary>
        /// Engine flag "1" always refreshes the left handset device. Any other value follows the
        /// last MoveToHandset state: left handset when it was true, shoutdown primary otherwise.
        /// </summary>
        private void OnApplyAudioSettings(string webRtcEngine)
        {
            if (webRtcEngine.Equals("1"))
            {
                _audioService.RefreshDeviceLeft();
            }
            else
            {
                if (_handsetEnabled)
                {
                    _audioService.RefreshDeviceLeft();
                }
                else
                {
                    _audioService.RefreshShoutdownPrimary();
                }
            }
        }

        /// <summary>
        /// Sets the mute state of one channel to match the request, where value 1 means muted and
        /// any other number means unmuted. The mute is toggled only when the current state differs,
        /// so sending the same request twice leaves the channel unchanged.
        /// </summary>
        private void MuteMicrophone(string vcname, string value)
        {
            try
            {
                // Converted before any lookup, so a non-numeric value throws here and ends in the
                // catch below without touching any channel.
                var toMute = Convert.ToInt32(value);

                if ((CallButtonTypes.GetCallType(vcname) == CallType.Delegate)
                    || (CallButtonTypes.GetCallType(vcname) == CallType.Intercom)            
                    || (CallButtonTypes.GetCallType(vcname) == CallType.ShoutInToCustomer) 
                    || (CallButtonTypes.GetCallType(vcname) == CallType.ShoutOut))
                {
                    IButtonDialPadItem dialPadItem = null;
                    if (vcname != "")
                    {
                        // Dial-pad buttons are matched by reference number, ignoring case; a
                        // missing button or an empty channel name leaves everything as it is.
                        dialPadItem = _buttonStore.Buttons.FirstOrDefault(x => x.C9RefNum.Equals(vcname, StringComparison.InvariantCultureIgnoreCase));
                        if (dialPadItem != null)
                        {
                            if (toMute == 1)
                            {
                                if (!dialPadItem.IsMuted)
                                {
                                    dialPadItem.ToggleMuteCommand.Execute(null);
                                }
                            }
                            else
                            {
                                if (dialPadItem.IsMuted)
                                {
                                    dialPadItem.ToggleMuteCommand.Execute(null);
                                }
                            }
                        }
                    }
                }

                // Arm channels are looked up among the CDT appearances instead of the dial-pad
                // buttons, and their mute goes through the CDT manager rather than a command on
                // the item.
                if (CallButtonTypes.GetCallType(vcname) == CallType.Arm)
                {
                    ICdtExtensionAppearanceModel cdtExtension = null;
                    var cdtExtensions = _cdtManager.Extensions
                    .SelectMany(x => x.Appearances.Where(y => y.C9RefNum.Equals(vcname, StringComparison.InvariantCultureIgnoreCase)));

                    if (cdtExtensions == null)
                    {
                        _logService.Error("Error processsing diag command invalid appearence: c9RefNum=" + vcname);
                        return;
                    }

                    // Only the first matching appearance is checked and toggled, even when several
                    // extensions expose the same reference number.
                    cdtExtension = cdtExtensions.FirstOrDefault();
                    if (cdtExtension != null)
                    {
                        if (toMute == 1)
                        {
                            if (!cdtExtension.IsMuted)
                            {
                                _cdtManager.ToggleMute(cdtExtensions.FirstOrDefault());
                            }
                        }
                        else
                        {
                            if (cdtExtension.IsMuted)
                            {
                                _cdtManager.ToggleMute(cdtExtensions.FirstOrDefault());
                            }
                        }
                    }
                }

            }
            catch (Exception e)
            {
                // Every failure in the lookups or toggles above is reduced to one error log line
                // carrying the channel name and the exception.
                _logService.Error(string.Format("Diagnostic Exception vcname=${0} Exception=${1}", vcname, e));
            }
        }

        /// <summary>
        /// Sets the signal flag of a dial-pad channel to match the request: value 1 sets it, any
        /// other number clears it, and SetSignal is only called when the state differs. Only
        /// delegate, intercom, shout-in and shout-out channels are handled; other call types do
        /// nothing.
        /// </summary>
        private void SetSignal(string vcname, string value)
        {
            try
            {
                var toMute = Convert.ToInt32(value);

                if ((CallButtonTypes.GetCallType(vcname) == CallType.Delegate)
                    || (CallButtonTypes.GetCallType(vcname) == CallType.Intercom)
                    || (CallButtonTypes.GetCallType(vcname) == CallType.ShoutInToCustomer)
                    || (CallButtonTypes.GetCallType(vcname) == CallType.ShoutOut))
                {
                    IButtonDialPadItem dialPadItem = null;
                    if (vcname != "")
                    {
                        dialPadItem = _buttonStore.Buttons.FirstOrDefault(x => x.C9RefNum.Equals(vcname, StringComparison.InvariantCultureIgnoreCase));
                        if (dialPadItem != null)
                        {
                            if (toMute == 1)
                            {
                                if (!dialPadItem.Signal)
                                {
                                    dialPadItem.SetSignal(true);
                                }
                            }
                            else
                            {
                                if (dialPadItem.Signal)
                                {
                                    dialPadItem.SetSignal(false);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _logService.Error(string.Format("Diagnostic Exception vcname=${0} Exception=${1}", vcname, e));
            }
        }

        /// <summary>
        /// Looks up one button and sends its reference number, label, content string and volume to
        /// the requesting socket as a JSON object; Arm appearances also add the far-end name and
        /// number. Nothing is sent when no button matches.
        /// </summary>
        private void ReadButtonInfoAndSendToPeer(string vcname, string label, string remoteSocketId)
        {
            try
            {
                if ((CallButtonTypes.GetCallType(vcname) == CallType.Delegate)
                    || (CallButtonTypes.GetCallType(vcname) == CallType.Intercom)
                    || (CallButtonTypes.GetCallType(vcname) == CallType.ShoutInToCustomer)
                    || (CallButtonTypes.GetCallType(vcname) == CallType.ShoutOut))
                {
                    IButtonDialPadItem dialPadItem = null;
                    // A non-empty label takes precedence over the channel name, so a request
                    // carrying both finds the button by label.
                    if (label != "")
                    {
                        dialPadItem = _buttonStore.Buttons.FirstOrDefault(x => x.ButtonLabel.Equals(label, StringComparison.InvariantCultureIgnoreCase));
                    }
                    else if (vcname != "")
                    {
                        dialPadItem = _buttonStore.Buttons.FirstOrDefault(x => x.C9RefNum.Equals(vcname, StringComparison.InvariantCultureIgnoreCase));
                    }
                    if (dialPadItem != null)
                    {
                        // ExpandoObject lets the reply be built with ad-hoc property names that
                        // Json.NET serialises as plain JSON members, for example
                        // {"C9RefNum":"...","ButtonLabel":"...","ButtonContentString":"...","GetVolume":5}.
                        dynamic buttonInfo = new ExpandoObject();
                        buttonInfo.C9RefNum = dialPadItem.C9RefNum;
                        buttonInfo.ButtonLabel = dialPadItem.ButtonLabel;
                        buttonInfo.ButtonContentString = dialPadItem.ButtonContentString;
                        buttonInfo.GetVolume = dialPadItem.GetVolume();
                        _gatewayService.SendMessageToPeer(string.Empty, string.Empty, remoteSocketId, JsonConvert.SerializeObject(buttonInfo));
                    }
                }
                if (CallButtonTypes.GetCallType(vcname) == CallType.Arm)
                {
                    ICdtExtensionAppearanceModel cdtExtension = null;
                    var cdtExtensions = _cdtManager.Extensions
                        .SelectMany(x => x.Appearances.Where(y => y.C9RefNum.Equals(vcname, StringComparison.InvariantCultureIgnoreCase)));

                    if (cdtExtensions == null)
                    {
                        _logService.Error("Error processsing diag command invalid appearence: c9RefNum=" + vcname);
                        return;
                    }
                    // Arm channels are matched only by reference number; the label argument is not
                    // consulted on this path.
                    cdtExtension = cdtExtensions.FirstOrDefault();
                    if (cdtExtension != null)
                    {
                        dynamic armButtonInfo = new ExpandoObject();
                        armButtonInfo.C9RefNum = cdtExtension.C9RefNum;
                        armButtonInfo.ButtonLabel = cdtExtension.ButtonLabel;
                        armButtonInfo.ButtonContentString = cdtExtension.ButtonContentString;
                        armButtonInfo.FarendName = cdtExtension.FarendName;
                        armButtonInfo.FarendNumber = cdtExtension.FarendNumber;
                        armButtonInfo.GetVolume = cdtExtension.GetVolume();

                        _gatewayService.SendMessageToPeer(string.Empty, string.Empty, remoteSocketId, JsonConvert.SerializeObject(armButtonInfo));
                    }
                }
            }
            catch (Exception e)
            {
                _logService.Error(string.Format("Diagnostic Exception vcname=${0} label=${1} remoteSocketId=${2} Exception=${3}", vcname, label, remoteSocketId, e));
            }
        }

        /// <summary>
        /// Reads a full statistics report for the channel from the gateway and sends it unchanged
        /// to the requesting socket, tagged with the channel name.
        /// </summary>
        private void ReadStatesAndSendToPeer(string vcname, string remoteSocketId)
        {
            string data = _gatewayService.SafeReadCallStatistics(vcname, ReportType.Full, true);
            _gatewayService.SendMessageToPeer(vcname, string.Empty, remoteSocketId, data);
        }

        /// <summary>
        /// Resolves the call manager from the container on first use and keeps it for later
        /// requests, then sends the active call's quality statistics to the requesting socket.
        /// </summary>
        private void ReadPbxStatesAndSendToPeer(string vcname, string remoteSocketId)
        {
            if (_callManager == null)
            {
                _callManager = _containerProvider.Resolve<ICallManager>();
            }

            if (_callManager != null)
            {
                var activeCallQosStats = _callManager.CurrentActiveCallQosStats();

                // An empty statistics string means nothing to report and no reply is sent.
                if (activeCallQosStats != string.Empty)
                {
                    // The first and last characters are dropped before sending; for example
                    // "[{...}]" is sent as "{...}".
                    _gatewayService.SendMessageToPeer(vcname, string.Empty, remoteSocketId, activeCallQosStats.Substring(1, activeCallQosStats.Length - 2));
                }
            }
        }

        /// <summary>
        /// Either pulls the thin-client log first and uploads once that fetch completes, or starts
        /// an upload task straight away; the choice follows the PullLogFromThinClient flag in the
        /// request.
        /// </summary>
        private void GetLogsHelper(DiagnosticObject diagnosticObject)
        {
            _logService.Info(string.Format("********************** PullLogFromTC field {0}", diagnosticObject.PullLogFromThinClient));
            if (diagnosticObject.PullLogFromThinClient)
            {
                // Upload runs in the continuation, so it starts whether the fetch succeeded or
                // faulted.
                _gatewayService.FetchThinClientLog()
                            .ContinueWith(ant =>
                            {
                                _logService.Info("********************** FetchTCLog finished, starting upload");
                                _logUploadService.Upload("Diagnostic GetLog upload");
                            });
            }
            else
            {
                _logUploadService.GetUploadTask("Diagnostic GetLog upload.").Start();
            }
        }

        /// <summary>
        /// Writes the left-handset and shoutdown microphone and speaker volumes plus every button's
        /// channel volume to the log; nothing is sent to a peer.
        /// </summary>
        private void GetVolumesAndWriteToLog()
        {
            var lhsMicVol = _audioControl.GetMicVolume(WebRtcEngineDevice.LeftHandset);
            var lhsSpkrVol = _audioControl.GetSpeakerVolume(WebRtcEngineDevice.LeftHandset, false);
            var spkrMicVol = _audioControl.GetMicVolume(WebRtcEngineDevice.Shoutdown);
            var spkrSpkrVol = _audioControl.GetSpeakerVolume(WebRtcEngineDevice.Shoutdown, false);

            // Per-button volumes are joined as "ref=volume" pairs separated by commas, for example
            // "A1=5,B2=7".
            var spkrChVols = string.Join(",", _buttonStore.Buttons.Select(x => string.Format("{0}={1}", x.C9RefNum, x.GetVolume())));
            _logService.Info(string.Format("kDiagCmdGetVolumes bttnMic={0} bttnSpkr={1} spkrMic={2} spkrSpkr={3} spkrChVols={4}'.",
                lhsMicVol, lhsSpkrVol, spkrMicVol, spkrSpkrVol, spkrChVols));
        }

        /// <summary>
        /// Sets one channel's volume. Dial-pad channel types go to the matching button in the
        /// button store, Arm channels to the first matching CDT appearance. A missing match makes
        /// SetVolume run on null, which lands in the catch and is logged like a bad volume value.
        /// </summary>
        private void SetChVolume(string vcname, string volume)
        {
            try
            {
                if ((CallButtonTypes.GetCallType(vcname) == CallType.Delegate)
                    || (CallButtonTypes.GetCallType(vcname) == CallType.Intercom)
                    || (CallButtonTypes.GetCallType(vcname) == CallType.ShoutInToCustomer)
                    || (CallButtonTypes.GetCallType(vcname) == CallType.ShoutOut))
                {
                    _buttonStore.Buttons
                        .FirstOrDefault(x => x.C9RefNum.Equals(vcname, StringComparison.InvariantCultureIgnoreCase))
                        .SetVolume(Convert.ToInt32(volume));
                }
                
                if (CallButtonTypes.GetCallType(vcname) == CallType.Arm)
                {
                    var cdtExtensions = _cdtManager.Extensions
                    .SelectMany(x => x.Appearances.Where(y => y.C9RefNum.Equals(vcname, StringComparison.InvariantCultureIgnoreCase)));

                    if (cdtExtensions == null)
                    {
                        _logService.Error("Error processsing diag command invalid appearence: c9RefNum=" + vcname);
                        return;
                    }

                    cdtExtensions
                        .FirstOrDefault()
                        .SetVolume(Convert.ToInt32(volume));
                }
            }
            catch (Exception e)
            {
                _logService.Error(string.Format("Diagnostic Exception vcname=${0} volume=${1} Exception=${2}", vcname, volume, e));
            }
        }

        /// <summary>
        /// Engine flag "1" targets the left handset microphone and any other value the shoutdown
        /// microphone; conversion or null-argument exceptions are logged instead of propagating.
        /// </summary>
        private void OnSetMicVolume(string volume, string webRtcEngine)
        {
            try
            {
                _audioControl.SetMicVolume(webRtcEngine.Equals("1")
                        ? WebRtcEngineDevice.LeftHandset
                        : WebRtcEngineDevice.Shoutdown, Convert.ToInt32(volume));
            }
            catch (Exception e)
            {
                _logService.Error(string.Format("Diagnostic Exception webRtcEngine=${0} volume=${1} Exception=${2}", webRtcEngine, volume, e));
            }
        }

        /// <summary>
        /// Same device choice as the microphone setter, applied to the speaker volume with the
        /// final flag always false.
        /// </summary>
        private void OnSetSpeakerVolume(string volume, string webRtcEngine)
        {
            try
            {
                _audioControl.SetSpeakerVolume(webRtcEngine.Equals("1")
                        ? WebRtcEngineDevice.LeftHandset
                        : WebRtcEngineDevice.Shoutdown, Convert.ToInt32(volume), false);
            }
            catch (Exception e)
            {
                _logService.Error(string.Format("Diagnostic Exception webRtcEngine=${0} volume=${1} Exception=${2}", webRtcEngine, volume, e));
            }
        }

        /// <summary>
        /// Gathers audio settings, available devices and all volumes, logs the volumes, and sends
        /// one JSON object to the requesting socket.
        /// </summary>
        private void OnReadAudioSettings(string remoteSocketId)
        {
            var inputDevices = _audioControl.GetInputAudioDevices();
            var outputDevices = _audioControl.GetOutputAudioDevices();

            var message = new JObject();
            var audioSettings = _applicationSettingsCacheService.AudioSettings;
            // Stored as a serialised string inside the message, so the receiver sees AudioSettings
            // as JSON text within JSON; the device lists below are embedded the same way, while
            // "volumes" is a real nested object.
            message["AudioSettings"] = JsonConvert.SerializeObject(audioSettings);

            var lhsMicVol = _audioControl.GetMicVolume(WebRtcEngineDevice.LeftHandset);
            var lhsSpkrVol = _audioControl.GetSpeakerVolume(WebRtcEngineDevice.LeftHandset, false);
            var rhsMicVol = _audioControl.GetMicVolume(WebRtcEngineDevice.RightHandset);
            var rhsSpkrVol = _audioControl.GetSpeakerVolume(WebRtcEngineDevice.RightHandset, false);
            var spkrMicVol = _audioControl.GetMicVolume(WebRtcEngineDevice.Shoutdown);
            var spkrSpkrVol = _audioControl.GetSpeakerVolume(WebRtcEngineDevice.Shoutdown, false);

            var spkrChVols = string.Join(",", _buttonStore.Buttons.Select(x => string.Format("{0}={1}", x.C9RefNum, x.GetVolume())));
            
            _logService.Info(string.Format("kDiagCmdGetVolumes leftHsMicVol={0} leftHsSpkrVol={1} rightHsMicVol={2} rightHsSpkrVol={3} spkrMic={4} spkrSpkr={5} spkrChVols={6}'.",
                lhsMicVol, lhsSpkrVol, rhsMicVol, rhsSpkrVol, spkrMicVol, spkrSpkrVol, spkrChVols));

            message["volumes"] = new JObject();
            message["volumes"]["LeftHsMicVolume"] = lhsMicVol;
            message["volumes"]["LeftHsSpkrVolume"] = lhsSpkrVol;
            message["volumes"]["RightHsMicVolume"] = rhsMicVol;
            message["volumes"]["RightHsSpkrVolume"] = rhsSpkrVol;
            message["volumes"]["SpkrMicVolume"] = spkrMicVol;
            message["volumes"]["SpkrSpkrVolume"] = spkrSpkrVol;
            message["volumes"]["speakerChVolumes"] = spkrChVols;
            message["MicrophoneDevices"] = JsonConvert.SerializeObject(inputDevices);
            message["SpeakerDevices"] = JsonConvert.SerializeObject(outputDevices);
            _gatewayService.SendMessageToPeer(string.Empty, string.Empty, remoteSocketId, message.ToString());
        }

        /// <summary>
        /// Sets the channel's volume directly to the fixed level 10 through the gateway.
        /// </summary>
        private void TurnDownChannelVolume(string vcname)
        {
            _gatewayService.DirectSetChannelVolume(vcname, 10);
        }

        /// <summary>
        /// Replies with the channel's SFU socket id as {"channel","sid","sfudiag":"socketId"}; when
        /// the gateway returns an empty id nothing is sent.
        /// </summary>
        private void ReadSfuSocketId(string vcname, string remoteSocketId)
        {
            var socketId = _gatewayService.ReadSfuSocketId(vcname);
            if (socketId != string.Empty)
            {
                var response = new JObject();
                response["channel"] = vcname;
                response["sid"] = socketId;
                response["sfudiag"] = "socketId";
                _gatewayService.SendMessageToPeer(vcname, string.Empty, remoteSocketId, response.ToString());
            }
        }
        /// <summary>
        /// Applies one named user setting sent by the server, then saves and refreshes. The switch
        /// only records which of four kinds of change happened; saving and device refresh are done
        /// once afterwards according to those flags, in a fixed order.
        /// </summary>
        private void OnChangeUserProperty(string property, string stringValue)
        {
            var intValue = 0;
            var audioJson = new JObject();
            var changedApp = false;
            var changedDev = false;
            var changedDevHs = false;
            var changedDevHsRight = false;
            // Changes to device names, guids and microphone boost are made on the currently
            // selected audio profile object and persisted later by saving the profile store.
            var currentAudioDevice = _audioDeviceManager.AudioProfileService.AudioProfileStore.SelectedAudioProfile;

            switch (property)
            {
                case "micInputDevice":
                    // Value must be JSON text for an object with "name" and "guid"; when either
                    // member is missing the profile is left unchanged and no device flag is set,
                    // although the settings saves below still run.
                    audioJson = (JObject)JsonConvert.DeserializeObject(stringValue);
                    if (audioJson?["name"] == null) break;
                    if (audioJson?["guid"] == null) break;

                    currentAudioDevice.SpeakerInputDevice = audioJson["name"].ToString();
                    currentAudioDevice.SpeakerInputDeviceGuid = audioJson["guid"].ToString();
                    changedDev = true;
                    break;

                case "micSpeakerDevice":
                    audioJson = (JObject)JsonConvert.DeserializeObject(stringValue);
                    if (audioJson?["name"] == null) break;
                    if (audioJson?["guid"] == null) break;

                    currentAudioDevice.SpeakerOutputDevice = audioJson["name"].ToString();
                    currentAudioDevice.SpeakerOutputDeviceGuid = audioJson["guid"].ToString();
                    changedDev = true;
                    break;

                case "LeftHsInputDevice":
                    audioJson = (JObject)JsonConvert.DeserializeObject(stringValue);
                    if (audioJson?["name"] == null) break;
                    if (audioJson?["guid"] == null) break;

                    currentAudioDevice.HandsetInputDevice = audioJson["name"].ToString();
                    currentAudioDevice.HandsetInputDeviceGuid = audioJson["guid"].ToString();
                    changedDevHs = true;
                    break;

                case "LeftHsSpeakerDevice":
                    audioJson = (JObject)JsonConvert.DeserializeObject(stringValue);
                    if (audioJson?["name"] == null) break;
                    if (audioJson?["guid"] == null) break;

                    currentAudioDevice.HandsetOutputDevice = audioJson["name"].ToString();
                    currentAudioDevice.HandsetOutputDeviceGuid = audioJson["guid"].ToString();
                    changedDevHs = true;
                    break;

                case "RightHsInputDevice":
                    // The extra device is enabled before the value is checked, so a right-handset
                    // request switches it on even when the JSON lacks a name or guid.
                    _audioDeviceManager.EnableExtraDevice = true;
                    audioJson = (JObject)JsonConvert.DeserializeObject(stringValue);
                    if (audioJson?["name"] == null) break;
                    if (audioJson?["guid"] == null) break;

                    currentAudioDevice.HandsetRightInputDevice = audioJson["name"].ToString();
                    currentAudioDevice.HandsetRightInputDeviceGuid = audioJson["guid"].ToString();
                    changedDevHsRight = true;
                    break;

                case "RightHsSpeakerDevice":
                    _audioDeviceManager.EnableExtraDevice = true;
                    audioJson = (JObject)JsonConvert.DeserializeObject(stringValue);
                    if (audioJson?["name"] == null) break;
                    if (audioJson?["guid"] == null) break;

                    currentAudioDevice.HandsetRightOutputDevice = audioJson["name"].ToString();
                    currentAudioDevice.HandsetRightOutputDeviceGuid = audioJson["guid"].ToString();
                    changedDevHsRight = true;
                    break;

                // Volume properties apply immediately through the audio control and set no flag,
                // so they cause no device refresh of their own.
                case "micInputVolume":
                    _audioControl.SetMicVolume(WebRtcEngineDevice.Shoutdown, Convert.ToInt32(stringValue));
                    break;

                case "LeftHsInputVolume":
                    _audioControl.SetMicVolume(WebRtcEngineDevice.LeftHandset, Convert.ToInt32(stringValue));
                    break;

                case "RightHsInputVolume":
                    _audioControl.SetMicVolume(WebRtcEngineDevice.RightHandset, Convert.ToInt32(stringValue));
                    break;

                // Handset processing switches are written both to the application settings and to
                // the user preferences; changedApp later refreshes both handset devices.
                case "hsAEC":
                    intValue = Convert.ToInt32(stringValue);
                    _applicationSettingsCacheService.AudioSettings.HandsetAcousticEchoCancellation = intValue;
                    _userPreferenceCacheService.Audio.Aec = intValue;
                    changedApp = true;
                    break;

                case "hsAGC":
                    intValue = Convert.ToInt32(stringValue);
                    _applicationSettingsCacheService.AudioSettings.HandsetAutoGainControl = intValue;
                    _userPreferenceCacheService.Audio.Agc = intValue;
                    changedApp = true;
                    break;

                case "hsNS":
                    intValue = Convert.ToInt32(stringValue);
                    _applicationSettingsCacheService.AudioSettings.HandsetNoiseSuppression = intValue;
                    _userPreferenceCacheService.Audio.NoiseSuppression = intValue;
                    changedApp = true;
                    break;

                // Speaker processing settings mark a device change, so only the shoutdown primary
                // device is refreshed afterwards.
                case "spkrAEC":
                    intValue = Convert.ToInt32(stringValue);
                    _applicationSettingsCacheService.AudioSettings.SpeakerAcousticEchoCancellation = intValue;
                    _userPreferenceCacheService.AudioSpkr.Aec = intValue;
                    changedDev = true;
                    break;

                case "spkrNS":
                    intValue = Convert.ToInt32(stringValue);
                    _applicationSettingsCacheService.AudioSettings.SpeakerNoiseSuppression = intValue;
                    _userPreferenceCacheService.AudioSpkr.NoiseSuppression = intValue;
                    changedDev = true;
                    break;

                // PBX settings live only in user preferences and are announced immediately through
                // the PBX audio settings event instead of a device refresh.
                case "pbxAEC":
                    intValue = Convert.ToInt32(stringValue);
                    _userPreferenceCacheService.Pbx.Aec = intValue;
                    RaisePbxAudioSettingsChangedEvent();
                    break;

                case "pbxAGC":
                    intValue = Convert.ToInt32(stringValue);
                    _userPreferenceCacheService.Pbx.Agc = intValue;
                    RaisePbxAudioSettingsChangedEvent();
                    break;

                case "pbxNS":
                    intValue = Convert.ToInt32(stringValue);
                    _userPreferenceCacheService.Pbx.NoiseSuppression = intValue;
                    RaisePbxAudioSettingsChangedEvent();
                    break;

                case "micBoost":
                    intValue = Convert.ToInt32(stringValue);
                    currentAudioDevice.MicrophoneBoost = intValue;
                    changedDev = true;
                    break;

                case "spkrInputWasapi":
                    intValue = Convert.ToInt32(stringValue);
                    _applicationSettingsCacheService.AudioSettings.SpeakerInputWasapi = intValue;
                    _userPreferenceCacheService.AudioSpkr.InputDeviceWasapi = intValue;
                    changedDev = true;
                    break;

                case "spkrOutputWasapi":
                    intValue = Convert.ToInt32(stringValue);
                    _applicationSettingsCacheService.AudioSettings.SpeakerOutputWasapi = intValue;
                    _userPreferenceCacheService.AudioSpkr.OutputDeviceWasapi = intValue;
                    changedDev = true;
                    break;

                // Only the value 1 turns the option on; any other number turns it off.
                case "AutoStart":
                    intValue = Convert.ToInt32(stringValue);
                    _applicationSettingsCacheService.AutoStart = intValue == 1;
                    break;

                case "AutoLogin":
                    intValue = Convert.ToInt32(stringValue);
                    _applicationSettingsCacheService.LoginSettings.AutoLogin = intValue == 1;
                    break;
            }

            // Application settings are saved for every property, including unknown names and
            // devices left unchanged by incomplete JSON.
            _applicationSettingsCacheService.Save();

            // The profile store is saved only when a profile field was actually changed.
            if (changedDev || changedDevHs || changedDevHsRight)
            {
                _audioDeviceManager.AudioProfileService.AudioProfileStore.Save();
            }

            if (_userInfoCacheService != null)
            {
                _userPreferenceCacheService.Save(SaveTarget.User);
            }
            
            // Each flag refreshes the devices it affects; one request sets exactly one flag, so at
            // most one of these refresh blocks runs per call.
            if (changedApp)
            {
                _audioService.RefreshDeviceLeft();
                _audioService.RefreshDeviceRight();
            }

            if (changedDev)
            {
                _audioService.RefreshShoutdownPrimary();
            }

            if (changedDevHs)
            {
                _audioService.RefreshDeviceLeft();
            }

            if (changedDevHsRight)
            {
                _audioService.RefreshDeviceRight();
            }

            // The final device refresh is queued with BeginInvoke and runs later on the provider's
            // dispatcher, after this handler has returned.
            _dispatcherProvider.Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    _audioDeviceManager.DiagnosticAudioDeviceRefresh();
                }));
        }
        /// <summary>
        /// Publishes all three current PBX processing values together, so subscribers always
        /// receive a complete snapshot even though only one value changed.
        /// </summary>
        private void RaisePbxAudioSettingsChangedEvent()
        {
            _eventAggregator.GetEvent<PbxAudioSettingsChanged>().Publish(new PbxAudioSettings
            {
                Aec = _userPreferenceCacheService.Pbx.Aec,
                Agc = _userPreferenceCacheService.Pbx.Agc,
                NoiseSuppression = _userPreferenceCacheService.Pbx.NoiseSuppression,
            });
        }
    }
}
