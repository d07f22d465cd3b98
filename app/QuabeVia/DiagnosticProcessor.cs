/*
 * Runs remote diagnostic commands: the gateway service raises DiagnosticMessage,
 * OnDiagnosticMessage switches on the command's Type string, and a private handler acts on it. A
 * handler either changes local state (volumes, devices, mute, signal, log levels, window position,
 * PBX, logoff, exit, restart), publishes a Prism event for other components, or reads state and
 * replies to the requesting socket through SendMessageToPeer. Handlers share three pieces of
 * mutable state: the handset flag from MoveToHandset, a per-channel dictionary of load timers, and
 * a call manager resolved on first use. UI work is marshalled onto a dispatcher, while some
 * commands hand work to the thread pool or timers.
 */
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
using C9CallTypes.CloudDialTone.Contracts.Services;
using C9CallTypes.Pbx.Events;
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using C9CallTypes.Pbx.Contracts.Services.PbxServices;
using C9Logging.Contracts;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.AutoUpdate;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.LogUpload;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Components.RecordingIndicator;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Events;
using DrameNix.Common.Models;
using DrameNix.Common.UserInterfaceControl;
using QuabeVia.Components.ApiAnalytics;
using QuabeVia.Components.ExtensionAppearances;
using QuabeVia.Components.RequestInvitation;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Events;
using Prism.Ioc;
using QuabeVia.Events;

namespace QuabeVia
{
	/// <summary>
	/// Does nothing on its own: all behaviour starts from the two subscriptions made in the
	/// constructor, and every command handler is private and reached only through the Type switch
	/// in OnDiagnosticMessage.
	/// </summary>
	public class DiagnosticProcessor : IDiagnosticProcessor
	{
		private readonly ILogService _logService;
		private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
		private readonly IUserInfoCacheService _userInfoCacheService;
		private readonly ICallRecordUploadRetryService _callRecordUploadRetryService;
		private readonly IUpdateService _updateService;
		private readonly IContainerProvider _containerProvider;
		private readonly IPbxStartManager _pbxStartManager;
		private readonly IAudioControl _audioControl;
		private readonly IAudioService _audioService;
		private readonly IEventAggregator _eventAggregator;
		private readonly IGatewayService _gatewayService;
		private readonly IShellVisibilityService _shellVisibilityService;
		private readonly IInvitationService _invitationService;
		private readonly IAudioDeviceManager _audioDeviceManager;
		private readonly IRecordingIndicatorService _recordingIndicatorService;
		/// <summary>
		/// Not injected but resolved from the container on the first pbxReadStats command and then
		/// cached, so that resolution waits until the command actually arrives.
		/// </summary>
		private ICallManager _callManager;
		private readonly ILogUploadService _logUploadService;
		private readonly IUserPreferenceCacheService _userPreferenceCacheService;
		/// <summary>
		/// One System.Timers.Timer per channel name for the startLoad/stopLoad press-and-release
		/// cycling; a restart replaces and disposes the entry, a stop only disables it and leaves
		/// it in the dictionary.
		/// </summary>
		private readonly IDictionary<string, Timer> _loadTimers = new Dictionary<string, Timer>();
		/// <summary>
		/// Captured from whichever thread runs the constructor; OnClose and OnRestart marshal onto
		/// it, whereas OnResetWindowPosition uses Application.Current.Dispatcher instead.
		/// </summary>
		private readonly Dispatcher _dispatcher;
		private readonly ISystemService _systemService;
		private readonly IButtonStore _buttonStore;
		private readonly C9ButtonBoard.Contracts.Services.States.IButtonStateService _buttonStateService;
		private readonly C9CallTypes.CloudDialTone.Contracts.Services.ICdtManager _cdtManager;
		private readonly IDispatcherProvider _dispatcherProvider;
		private readonly INotificationService _notificationService;
		private readonly IUserInterfaceControlService _userInterfaceControlService;
		/// <summary>
		/// Last value published on MoveToHandset, false until the first event; OnApplyAudioSettings
		/// reads it to choose between refreshing the left device and the primary path.
		/// </summary>
		private bool _handsetEnabled;

		public DiagnosticProcessor(
			ILogService logService,
			ILogUploadService logUploadService,
			IEventAggregator eventAggregator,
			IAudioControl audioControl,
			IGatewayService gatewayService,
			IAudioService audioService,
			IUserPreferenceCacheService userPreferenceCacheService,
			IApplicationSettingsCacheService applicationSettingsCacheService,
			IUserInfoCacheService userInfoCacheService,
			IUpdateService updateService,
			ISystemService systemService,
			IButtonStore buttonStore,
			C9ButtonBoard.Contracts.Services.States.IButtonStateService buttonStateService,
			C9CallTypes.CloudDialTone.Contracts.Services.ICdtManager cdtManager,
			IDispatcherProvider dispatcherProvider,
			ICallRecordUploadRetryService callRecordUploadRetryService,
			IContainerProvider componentContext,
			IPbxStartManager pbxStartManager,
			IShellVisibilityService shellVisibilityService,
			IInvitationService invitationService,
			IAudioDeviceManager audioDeviceManager,
			IRecordingIndicatorService recordingIndicatorService,
			INotificationService notificationService,
			IUserInterfaceControlService userInterfaceControlService)
		{
			_logService = logService;
			_logUploadService = logUploadService;
			_eventAggregator = eventAggregator;
			// OnMoveToHandset touches only _handsetEnabled, so subscribing before the remaining
			// fields are assigned does not depend on those later assignments.
			_eventAggregator.GetEvent<MoveToHandset>()
				.Subscribe(OnMoveToHandset);
			_audioControl = audioControl;
			_gatewayService = gatewayService;
			_audioService = audioService;
			_userPreferenceCacheService = userPreferenceCacheService;
			_applicationSettingsCacheService = applicationSettingsCacheService;
			_userInfoCacheService = userInfoCacheService;
			_updateService = updateService;
			// Every diagnostic command reaches this class through this event; the class never
			// detaches the handler.
			_gatewayService.DiagnosticMessage += OnDiagnosticMessage;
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
			_recordingIndicatorService = recordingIndicatorService;
			_notificationService = notificationService;
			_userInterfaceControlService = userInterfaceControlService;
		}

		/// <summary>
		/// Stores the flag only; nothing is refreshed here, the value takes effect at the next
		/// applyAudioSettings command.
		/// </summary>
		private void OnMoveToHandset(bool handsetEnabled)
		{
			_handsetEnabled = handsetEnabled;
		}

		/// <summary>
		/// Routes one command by its Type string. Matching is exact and case-sensitive; a type with
		/// no case falls through the switch and leaves only the warning log line above. Handlers
		/// run synchronously on the thread that raised DiagnosticMessage unless they queue work
		/// themselves through Task.Run, timers, continuations or a dispatcher.
		/// </summary>
		private void OnDiagnosticMessage(DiagnosticObject diagnosticObject)
		{
			_logService.Warn("DiagnosticMessage recieved=" + diagnosticObject.Type);
			switch (diagnosticObject.Type)
			{
				case "readStats":
					// The channel name doubles as the statistics key and the reply's channel tag;
					// MySocketId is the requester that receives the reply.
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
					// The three input-volume properties arrive on a 0–255 scale and are rescaled
					// to 0–100 before OnChangeUserProperty applies them: 128 gives 128/255*100 =
					// 50.2, rounded to 50, and 255 gives 100. A value that does not parse as an
					// int is passed on unchanged.
					if (diagnosticObject.Property == "micInputVolume" ||
						diagnosticObject.Property == "LeftHsInputVolume" ||
						diagnosticObject.Property == "RightHsInputVolume")
					{
						if (int.TryParse(diagnosticObject.Value, out var volume))
						{
							diagnosticObject.Value = Convert.ToInt32(volume / 255.0 * 100).ToString();
						}
					}

					OnChangeUserProperty(diagnosticObject);
					break;
				case "pressButton":
					OnPressButton(diagnosticObject.Channel, diagnosticObject.Property, diagnosticObject.Value,
						diagnosticObject.WebRtcEngine);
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
					OnClose(diagnosticObject.Reason);
					break;
				case "logoff":
					// A non-empty Value replaces the default logoff reason text. This path passes
					// true as the second LogOffMessage argument, while the duplicate-login path in
					// OnClose passes false.
					_eventAggregator.GetEvent<LogOff>().Publish(new LogOffMessage(
						string.IsNullOrEmpty(diagnosticObject.Value)
							? "Logoff signal from diagnostic server."
							: diagnosticObject.Value, true));
					break;
				case "relogin":
					_eventAggregator.GetEvent<ReLogin>().Publish("Relogin from diagnostic server.");
					break;
				case "restart":
					OnRestart();
					break;
				// startWave and startWaveLocal differ only in the last argument: direction 0 plays
				// the file into the channel as microphone audio, 1 plays it on the local device
				// (see OnPlayWaveFile).
				case "startWave":
					OnPlayWaveFile(diagnosticObject.Channel, diagnosticObject.Filename, diagnosticObject.Loop,
						diagnosticObject.Mix, diagnosticObject.Volume, 0);
					break;
				case "startWaveLocal":
					OnPlayWaveFile(diagnosticObject.Channel, diagnosticObject.Filename, diagnosticObject.Loop,
						diagnosticObject.Mix, diagnosticObject.Volume, 1);
					break;
				case "stopWave":
					OnStopWaveFile(diagnosticObject.Channel);
					break;
				// Rate is the toggle interval in milliseconds; see OnStartLoad for the
				// press/release cycle it drives.
				case "startLoad":
					OnStartLoad(diagnosticObject.Channel, diagnosticObject.Rate);
					break;
				case "stopLoad":
					OnStopLoad(diagnosticObject.Channel);
					break;
				case "playTone":
					// WebRtcEngine is converted to a 16-bit integer and passed through as the
					// device index for the tone.
					OnPlayTone(diagnosticObject.Channel, diagnosticObject.Volume, diagnosticObject.Freq,
						diagnosticObject.Dur, diagnosticObject.Dir, Convert.ToInt16(diagnosticObject.WebRtcEngine));
					break;
				case "setCheckDistortion":
					OnSetCheckDistortion(diagnosticObject.FilterType, diagnosticObject.Freq,
						Convert.ToInt16(diagnosticObject.Volume), diagnosticObject.Q,
						Convert.ToInt16(diagnosticObject.WebRtcEngine));
					break;
				case "runLoopbackTest":
					// Loopback duration defaults to 1000 and is kept whenever converting Rate
					// throws; the exception is logged and the test still starts with the default.
					var duration = 1000;
					try
					{
						duration = Convert.ToInt32(diagnosticObject.Rate);
					}
					catch (Exception e)
					{
						_logService.Error(e, "Diagnostic rate parameter invalid, using default time.");
					}

					_gatewayService.StartLoopbackTest(diagnosticObject.Url, duration, false);
					break;
				case "testBackupServers":
					OnTestBackupServers(diagnosticObject);
					break;
				case "updateVersion":
					_updateService.StartVersionManagement();
					break;
				case "pbxOpen":
					// The returned task is not awaited; the handler returns as soon as the PBX
					// start is under way.
					_pbxStartManager.StartPbxAsync();
					break;
				case "pbxClose":
					_pbxStartManager.StopPbx(true);
					break;
				case "pbxDial":
					// Dialling itself happens in the TextDialEvent subscribers; this only forwards
					// Value as the number with the dial-pad dial type.
					_eventAggregator.GetEvent<TextDialEvent>().Publish(new TextDialParam
					{
						PhoneNumber = diagnosticObject.Value,
						DialType = TextDialType.DialPad
					});
					break;
				case "pbxAutoAnswer":
					// Value is converted to an int and published as is; its meaning is left to
					// AutoAnswerEvent subscribers.
					_eventAggregator.GetEvent<AutoAnswerEvent>().Publish(Convert.ToInt32(diagnosticObject.Value));
					break;
				case "pbxReadStats":
					ReadPbxStatesAndSendToPeer(diagnosticObject.Channel, diagnosticObject.MySocketId);
					break;
				case "logLevelWarn":
				case "logLevelInfo":
				case "logLevelDebug":
				case "logLevelTrace":
					// All four log-level commands share one handler, which maps the Type string
					// itself to a LogLevel.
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
			}
		}

		private void OnClose(string reason)
		{
			// A duplicate-login reason logs the session off but keeps the process running; every
			// other reason, including null, exits the application.
			if (reason == "duplogin")
			{
				// The KPI event is written before LogOff is published, so it is recorded even if
				// logoff handling stops the session.
				new LogEventBuilder(_logService)
					.Message("Forced_Logout_By_New_Session")
					.Property("Terminated_Client_Type", "DORBEDEX Trader Desktop")
					.Kpi();
				_eventAggregator.GetEvent<LogOff>().Publish(new LogOffMessage("Your session has ended because you logged in from another Dalmemex client.", false));
				return;
			}
			_logService.Info("Application shoutdown requested from server.");

			// Invoke blocks the calling thread until the dispatcher runs the lambda; the task
			// returned by ExitApplicationAsync is only started there, not awaited.
			_dispatcher.Invoke(() => _shellVisibilityService.ExitApplicationAsync(Components.Authentication.LoginServices.ExitFrom.Diagnostic));
		}

		private void OnLogLevelChanged(string newLogLevel)
		{
			// Maps the command to a minimum level and applies it to the C9Syslog and C9Zeus
			// loggers in turn, keeping each logger's current maximum. Success is checked by
			// reading the minimum back; a mismatch is logged as a warning and does not stop the
			// second logger from being set. Example: logLevelDebug makes Debug the minimum for
			// both.
			LogLevel newLevel;
			switch (newLogLevel)
			{
				case "logLevelWarn":
					newLevel = LogLevel.Warn;
					break;
				case "logLevelInfo":
					newLevel = LogLevel.Info;
					break;
				case "logLevelDebug":
					newLevel = LogLevel.Debug;
					break;
				case "logLevelTrace":
					newLevel = LogLevel.Trace;
					break;
				// OnDiagnosticMessage forwards only the four mapped names, so this branch guards
				// other callers; it leaves both loggers untouched.
				default:
					_logService.Error("Invalid log level: " + newLogLevel);
					return;
			}

			_logService.SetLoggingLevels(newLevel, _logService.MaxLogLevel(Loggers.C9Syslog), Loggers.C9Syslog);
			if (_logService.MinLogLevel(Loggers.C9Syslog) == newLevel)
			{
				_logService.Info($"Log level changed to {newLevel} for C9SysLog.");
			}
			else
			{
				_logService.Warn($"Log level change to {newLevel} for C9SysLog failed.");
			}

			_logService.SetLoggingLevels(newLevel, _logService.MaxLogLevel(Loggers.C9Zeus), Loggers.C9Zeus);
			if (_logService.MinLogLevel(Loggers.C9Zeus) == newLevel)
			{
				_logService.Info($"Log level changed to {newLevel} for C9Zeus.");
			}
			else
			{
				_logService.Warn($"Log level change to {newLevel} for C9Zeus failed.");
			}
		}

		private void CleanupSqlite(string objectType, string tableName)
		{
			// Acts only for the exact pair sqliteTable/uploadEntry, both compared
			// case-sensitively; any other pair is ignored without logging. The cleanup runs on the
			// thread pool and is not awaited, so the handler returns at once.
			if (objectType.Equals("sqliteTable") && tableName == "uploadEntry")
			{
				Task.Run(() =>
				{
					_callRecordUploadRetryService.CleanupUploadRetries();
				});
			}
		}

		private void OnTestBackupServers(DiagnosticObject e)
		{
			// TestNumber selects the check: 0 probes the invitation service, 1 runs a log upload,
			// and any other number produces only this log line. The Url appears only in log text
			// and is not passed to either call.
			_logService.Info($"Testing backup servers. testNumber={e.TestNumber} url={e.Url}.");
			if (e.TestNumber == 0)
			{
				var task = _invitationService.GetVcIdAsync("sPK-20151020-000000");

				// Wait blocks the handler thread until the lookup finishes, so Result below is
				// already available.
				task.Wait();

				var result = task.Result;

				// Only a Status of exactly 200 counts as passed; StatusMsg is logged in both
				// outcomes.
				if (result.Status != 200)
				{
					_logService.Info("url='" + e.Url + "', result=failed response='" +
						result.StatusMsg + "'");
				}
				else
				{
					_logService.Info("url='" + e.Url + "', result=passed response='" +
						result.StatusMsg + "'");
				}
			}
			if (e.TestNumber == 1)
			{
				// The task is started here explicitly, so GetUploadTask must hand back a task that
				// has not been started yet; the continuation logs passed or failed from its bool
				// result.
				var uploadTask = _logUploadService.GetUploadTask(e.Type);
				uploadTask.Start();
				uploadTask.ContinueWith(
					x =>
					{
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

		private void OnRestart()
		{
			// The helper process is launched before the shutdown, so if Process.Start throws, the
			// error is logged and the application keeps running instead of exiting with no
			// replacement.
			var processStartInfo = CreateRestartProcessStartInfo();

			try
			{
				Process.Start(processStartInfo);
				// Shutdown with exit code 0 runs on the captured dispatcher and blocks this thread
				// until it has been invoked.
				_dispatcher.Invoke(() => { Application.Current.Shutdown(0); });
			}
			catch (Exception e)
			{
				_logService.Error(e, "Unable to restart application.");
			}
		}

		private ProcessStartInfo CreateRestartProcessStartInfo()
		{
			// Both variants run a hidden cmd.exe that first pings the loopback address 20 times,
			// roughly 19 seconds since ping waits about a second between echoes, and only then
			// starts the application again, giving this process time to finish the Shutdown called
			// in OnRestart. The updater variant is preferred when its file exists.
			try
			{
				// The updater is looked for one directory above the working directory; its path is
				// quoted in the command line below so spaces in it survive.
				var updater = Path.Combine(_systemService.GetWorkingDirectory(), @"..\Update.exe");

				if (File.Exists(updater))
				{
					return new ProcessStartInfo()
					{
						FileName = "cmd.exe",
						Arguments = "/c ping 127.0.0.1 -n 20 && \"" + updater + "\" --processStart DrameNix.exe",
						WindowStyle = ProcessWindowStyle.Hidden
					};
				}
			}
			catch (Exception ex)
			{
				// Any failure while probing for the updater falls through to the direct restart
				// below rather than aborting the restart.
				_logService.Error(ex,
					"Restart error: failed to check if update.exe exist or not, application will be restarted without using update.exe");
			}

			// Restarts the entry assembly's own file; the empty quoted string is the window-title
			// argument that cmd's start command expects before a quoted program path.
			return new ProcessStartInfo()
			{
				FileName = "cmd.exe",
				Arguments = "/c ping 127.0.0.1 -n 20 && start \"\" \"" + Assembly.GetEntryAssembly().Location + "\"",
				WindowStyle = ProcessWindowStyle.Hidden
			};
		}

		private void OnStopLoad(string vcname)
		{
			// Disables but keeps the timer, then sends one release so the channel is not left held
			// down; an unknown channel name does nothing.
			if (_loadTimers.ContainsKey(vcname))
			{
				_loadTimers[vcname].Enabled = false;
				OnReleaseButton(vcname, "0");
			}
		}

		private void OnStartLoad(string vcname, string rate)
		{
			// dispose the old timer
			if (_loadTimers.ContainsKey(vcname))
			{
				// Any earlier timer for the same channel is stopped and disposed before
				// replacement, so at most one cycle runs per channel.
				_loadTimers[vcname].Enabled = false;
				_loadTimers[vcname].Dispose();
			}

			_loadTimers[vcname] = new Timer();

			// set a new timer
			var pushToTalk = true;
			_loadTimers[vcname].Interval = Convert.ToDouble(rate);
			// Elapsed fires on thread-pool threads because no SynchronizingObject is set, so these
			// PushToTalk events are published off the UI thread, always with device "0".
			_loadTimers[vcname].Elapsed += (sender, args) =>
			{
				if (pushToTalk)
				{
					OnPressButton(vcname, "", "", "0");
				}
				else
				{
					OnReleaseButton(vcname, "0");
				}

				pushToTalk = !pushToTalk;
			};
			_loadTimers[vcname].Start();
		}

		private void OnStopWaveFile(string vcname)
		{
			// Only buttons present in the user-info ButtonArr can be stopped, matched ignoring
			// case. Stopping reuses PlayFileAsMicrophone with false, an empty file name and zero
			// volume.
			if (_userInfoCacheService.Value.ButtonArr.FirstOrDefault(x =>
					string.Equals(x.C9RefNum, vcname, StringComparison.InvariantCultureIgnoreCase)) == null)
			{
				_logService.Warn("Unable to find button with vcname:" + vcname);
				return;
			}

			_audioControl.PlayFileAsMicrophone(false, _buttonStateService.ButtonStates[vcname].Device,
				string.Empty,
				false, false, 0);
		}

		private void OnPlayWaveFile(string vcname, string filename, string loop, string mix, string volume,
			int direction)
		{
			// The existence check depends on the call type derived from the name: Intercom, Hoot,
			// AudioBroadcast and GroupBroadcast are looked up in ButtonArr, CloudDialTone in the
			// CDT extensions' appearances, and any other type goes straight to playback.
			if (CallButtonTypes.GetCallType(vcname) == CallType.Intercom ||
				CallButtonTypes.GetCallType(vcname) == CallType.Hoot ||
				CallButtonTypes.GetCallType(vcname) == CallType.AudioBroadcast ||
				CallButtonTypes.GetCallType(vcname) == CallType.GroupBroadcast)
			{
				if (_userInfoCacheService.Value.ButtonArr.FirstOrDefault(x =>
						string.Equals(x.C9RefNum, vcname, StringComparison.InvariantCultureIgnoreCase)) == null)
				{
					_logService.Warn("Unable to find button with vcname:" + vcname);
					return;
				}
			}

			if (CallButtonTypes.GetCallType(vcname) == CallType.CloudDialTone)
			{
				var speedDialDest = _cdtManager.Extensions.SelectMany(x => x.Appearances.Where(y =>
					y.C9RefNum.Equals(vcname, StringComparison.InvariantCultureIgnoreCase)));
				if (speedDialDest == null)
				{
					_logService.Error("Error processsing diag command invalid appearence: c9RefNum=" + vcname);
					return;
				}

				// An empty sequence means no appearance in any extension carries this reference
				// number.
				if (speedDialDest.FirstOrDefault() == null)
				{
					_logService.Warn("Unable to find button with vcname:" + vcname);
					return;
				}
			}

			// Direction 0 sends the file into the channel as microphone audio, any other value
			// plays it locally. loop and mix are true only for the exact string "1"; volume is
			// parsed with float.Parse, which uses the current culture's decimal separator.
			if (direction == 0)
			{
				_audioControl.PlayFileAsMicrophone(true, _buttonStateService.ButtonStates[vcname].Device, filename,
					loop.Equals("1"), mix.Equals("1"), float.Parse(volume));
			}
			else
			{
				_audioControl.PlayFileLocally(_buttonStateService.ButtonStates[vcname].Device, filename,
					loop.Equals("1"), float.Parse(volume));
			}
		}

		private void OnPlayTone(string vcname, string volume, int frequency, int duration, int direction, int device)
		{
			// Only the volume needs converting from text; frequency, duration, direction and
			// device pass straight through to the audio control.
			_audioControl.PlayTone(frequency, int.Parse(volume), duration, direction, device);
		}

		private void OnSetCheckDistortion(int filterType, int frequency, int gain, int q, int device)
		{
			// Pure pass-through; the distortion-check parameters are applied by the audio control
			// for the given device.
			_audioControl.SetCheckDistortion(filterType, frequency, gain, q, device);
		}

		private void OnResetWindowPosition()
		{
			// Runs synchronously on the application dispatcher. Left and Top centre the window
			// using its current size: a 1920-wide work area at Left 0 and an 800-wide window give
			// (1920-800)/2 + 0 = 560. Height and Width are then replaced from the saved window
			// settings, and the state is set to Normal.
			Application.Current.Dispatcher.Invoke(() =>
			{
				// reset position of main window
				var workArea = SystemParameters.WorkArea;
				Application.Current.MainWindow.Left = ((workArea.Width - Application.Current.MainWindow.Width) / 2) +
													  workArea.Left;
				Application.Current.MainWindow.Top = ((workArea.Height - Application.Current.MainWindow.Height) / 2) +
													 workArea.Top;
				Application.Current.MainWindow.Height = _applicationSettingsCacheService.WindowSettings.Height;
				Application.Current.MainWindow.Width = _applicationSettingsCacheService.WindowSettings.Width;
				Application.Current.MainWindow.WindowState = WindowState.Normal;
			});
		}

		private void OnGetAudioThreadCounters()
		{
		}

		private void OnGlobalReleaseButton()
		{
			// The payload is an empty string; releasing every channel is left to GlobalRelease
			// subscribers.
			_eventAggregator.GetEvent<GlobalRelease>().Publish(string.Empty);
		}

		/// <summary>
		/// Release and press publish the same PushToTalk event, told apart by the bool; a release
		/// always sends empty property and dial digits.
		/// </summary>
		private void OnReleaseButton(string vcname, string device = "0")
		{
			_eventAggregator.GetEvent<PushToTalk>()
				.Publish(new PushToTalkPayload(vcname, false, "", "", device));
		}

		private void OnPressButton(string vcname, string property = "", string dialDigits = "",
			string device = "0")
		{
			// Used both for direct pressButton commands, which pass Property and Value as property
			// and dial digits, and by the load timers, which pass empty strings.
			_eventAggregator.GetEvent<PushToTalk>()
				.Publish(new PushToTalkPayload(vcname, true, property, dialDigits, device));
		}

		private void OnSelectDevice(string deviceType)
		{
			// The device type arrives as text and is converted to an int before publishing.
			_eventAggregator.GetEvent<SelectDevice>()
				.Publish(Convert.ToInt32(deviceType));
		}

		private void OnDisconnectFromChannel(string vcname)
		{
			// An unknown name is ignored silently, unlike OnConnectToChannel, which logs it.
			var button = _userInfoCacheService.Value.ButtonArr
				.FirstOrDefault(x => x.C9RefNum.Equals(vcname, StringComparison.InvariantCultureIgnoreCase));
			if (button != null)
			{
				_gatewayService.DisconnectFromChannel(button, true);
			}
		}

		private void OnConnectToChannel(string vcname)
		{
			var button = _userInfoCacheService.Value.ButtonArr
				.FirstOrDefault(x => x.C9RefNum.Equals(vcname, StringComparison.InvariantCultureIgnoreCase));
			if (button == null)
			{
				_logService.Warn("Button for C9RefNum " + vcname + " not found");
				return;
			}

			// Only buttons whose VcType is exactly sPK are connected; the connection uses the
			// microphone as its audio target.
			if (button.VcType != "sPK")
			{
				_logService.Warn("Button for C9RefNum " + vcname + " is not a shoutdown");
				return;
			}

			_gatewayService.ShoutdownConnect(button, false, AudioDeviceTarget.Mic);
		}

		private void OnApplyAudioSettings(string webRtcEngine)
		{
			// Engine "1", or an active handset set through MoveToHandset, refreshes the left
			// device; otherwise the primary path is refreshed. Each call performs exactly one
			// refresh.
			if (webRtcEngine.Equals("1"))
			{
				_audioService.RefreshDeviceLeft();
				return;
			}
			if (_handsetEnabled)
			{
				_audioService.RefreshDeviceLeft();
				return;
			}
			_audioService.RefreshShoutdownPrimary();
		}

		private void MuteMicrophone(string vcname, string value)
		{
			try
			{
				// Value 1 means mute and any other integer means unmute. The toggle runs only when
				// the current state differs, so repeating a command leaves the state as it is.
				// Non-numeric values throw from Convert.ToInt32 and are caught and logged below.
				var mute = Convert.ToInt32(value);
				if (CallButtonTypes.GetCallType(vcname) == CallType.Intercom ||
					CallButtonTypes.GetCallType(vcname) == CallType.Hoot ||
					CallButtonTypes.GetCallType(vcname) == CallType.AudioBroadcast ||
					CallButtonTypes.GetCallType(vcname) == CallType.GroupBroadcast)
				{
					IButtonDialPadItem currentButton = null;
					if (vcname != "")
					{
						// Buttons here come from the button store, not from ButtonArr, and are
						// matched by reference number ignoring case; an empty name skips the
						// lookup.
						currentButton =
							_buttonStore.Buttons.FirstOrDefault(x => x.C9RefNum.Equals(vcname, StringComparison.InvariantCultureIgnoreCase));
						if (currentButton != null)
						{
							if (mute == 1 && !currentButton.IsMuted)
							{
								currentButton.ToggleMuteCommand.Execute(null);
							}
							else if (mute != 1 && currentButton.IsMuted)
							{
								currentButton.ToggleMuteCommand.Execute(null);
							}
						}
					}
				}

				// CloudDialTone mute goes through the CDT manager's ToggleMute, using the first
				// appearance whose reference number matches, with the same only-on-change rule.
				if (CallButtonTypes.GetCallType(vcname) == CallType.CloudDialTone)
				{
					var speedDialDest = _cdtManager.Extensions.SelectMany(x => x.Appearances.Where(y =>
						y.C9RefNum.Equals(vcname, StringComparison.InvariantCultureIgnoreCase)));

					if (speedDialDest == null)
					{
						_logService.Error("Error processsing diag command invalid appearence: c9RefNum=" + vcname);
						return;
					}

					var button = speedDialDest.FirstOrDefault();
					if (button != null)
					{
						if (mute == 1 && !button.IsMuted)
						{
							_cdtManager.ToggleMute(speedDialDest.FirstOrDefault());
						}
						else if (mute != 1 && button.IsMuted)
						{
							_cdtManager.ToggleMute(speedDialDest.FirstOrDefault());
						}
					}
				}
			}
			catch (Exception e)
			{
				_logService.Error($"Diagnostic Exception vcname=${vcname} Exception=${e}");
			}
		}

		private void SetSignal(string vcname, string value)
		{
			try
			{
				// Same only-on-change pattern as MuteMicrophone: 1 turns the signal on, any other
				// integer turns it off, and SetSignal is called only when the state differs. Call
				// types outside the four listed do nothing.
				var signal = Convert.ToInt32(value);
				if (CallButtonTypes.GetCallType(vcname) == CallType.Intercom ||
					CallButtonTypes.GetCallType(vcname) == CallType.Hoot ||
					CallButtonTypes.GetCallType(vcname) == CallType.AudioBroadcast ||
					CallButtonTypes.GetCallType(vcname) == CallType.GroupBroadcast)
				{
					IButtonDialPadItem currentButton = null;
					if (vcname != "")
					{
						currentButton =
							_buttonStore.Buttons.FirstOrDefault(x => x.C9RefNum.Equals(vcname, StringComparison.InvariantCultureIgnoreCase));
						if (currentButton != null)
						{
							if (signal == 1 && !currentButton.Signal)
							{
								currentButton.SetSignal(true);
							}
							else if (signal != 1 && currentButton.Signal)
							{
								currentButton.SetSignal(false);
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				_logService.Error($"Diagnostic Exception vcname=${vcname} Exception=${e}");
			}
		}

		private void ReadButtonInfoAndSendToPeer(string vcname, string label, string remoteSocketId)
		{
			try
			{
				// A non-empty label takes priority over vcname for finding the button, but the
				// call type that picks the branch is still derived from vcname. Nothing is sent
				// when no button matches.
				if (CallButtonTypes.GetCallType(vcname) == CallType.Intercom ||
					CallButtonTypes.GetCallType(vcname) == CallType.Hoot ||
					CallButtonTypes.GetCallType(vcname) == CallType.AudioBroadcast ||
					CallButtonTypes.GetCallType(vcname) == CallType.GroupBroadcast)
				{
					IButtonDialPadItem currentButton = null;
					if (label != "")
					{
						currentButton = _buttonStore.Buttons.FirstOrDefault(x =>
							x.ButtonLabel.Equals(label, StringComparison.InvariantCultureIgnoreCase));
					}
					else if (vcname != "")
					{
						currentButton =
							_buttonStore.Buttons.FirstOrDefault(x => x.C9RefNum.Equals(vcname, StringComparison.InvariantCultureIgnoreCase));
					}
					

					if (currentButton == null) return;

					// The ExpandoObject serializes as a flat JSON object with one property per
					// assignment below; it is sent to remoteSocketId with empty channel arguments.
					dynamic buttonInfo = new ExpandoObject();

					buttonInfo.C9RefNum = currentButton.C9RefNum;
					buttonInfo.ButtonLabel = currentButton.ButtonLabel;
					buttonInfo.ButtonContentString = currentButton.ButtonContentString;
					buttonInfo.GetVolume = currentButton.GetVolume();

					_gatewayService.SendMessageToPeer(string.Empty, string.Empty, remoteSocketId, JsonConvert.SerializeObject(buttonInfo));
				}

				if (CallButtonTypes.GetCallType(vcname) == CallType.CloudDialTone)
				{
					var speedDialDest = _cdtManager.Extensions.SelectMany(x => x.Appearances.Where(y =>
						y.C9RefNum.Equals(vcname, StringComparison.InvariantCultureIgnoreCase)));

					if (speedDialDest == null)
					{
						_logService.Error("Error processsing diag command invalid appearence: c9RefNum=" + vcname);
						return;
					}

					var currentButton = speedDialDest.FirstOrDefault();

					if (currentButton != null)
					{
						// The CDT reply carries the same fields as the button reply plus the
						// far-end name and number.
						dynamic buttonInfo = new ExpandoObject();

						buttonInfo.C9RefNum = currentButton.C9RefNum;
						buttonInfo.ButtonLabel = currentButton.ButtonLabel;
						buttonInfo.ButtonContentString = currentButton.ButtonContentString;
						buttonInfo.FarendName = currentButton.FarendName;
						buttonInfo.FarendNumber = currentButton.FarendNumber;
						buttonInfo.GetVolume = currentButton.GetVolume();
						
						_gatewayService.SendMessageToPeer(string.Empty, string.Empty, remoteSocketId, JsonConvert.SerializeObject(buttonInfo));
					}
				}
			}
			catch (Exception e)
			{
				_logService.Error($"Diagnostic Exception vcname=${vcname} label=${label} remoteSocketId=${remoteSocketId} Exception=${e}");
			}
		}

		private void ReadStatesAndSendToPeer(string vcname, string remoteSocketId)
		{
			// Reads the Normal statistics report for the channel and relays it unchanged to the
			// requesting socket, tagged with the channel name.
			var statsString = _gatewayService.SafeReadCallStatistics(vcname, ReportType.Normal, true);
			_gatewayService.SendMessageToPeer(vcname, string.Empty, remoteSocketId, statsString);
		}

		private void ReadPbxStatesAndSendToPeer(string vcname, string remoteSocketId)
		{
			if (_callManager == null)
			{
				// Resolved only while still null; once resolved, later requests reuse the cached
				// instance.
				_callManager = _containerProvider.Resolve<ICallManager>();
			}

			if (_callManager != null)
			{
				var statsString = _callManager.CurrentActiveCallQosStats();
				// An empty report is not sent. Otherwise the first and last characters are dropped
				// before sending, so a 10-character report goes out as its middle 8 characters.
				if (statsString != string.Empty)
				{
					_gatewayService.SendMessageToPeer(vcname, string.Empty, remoteSocketId,
						statsString.Substring(1, statsString.Length - 2));
				}
			}
		}

		private void GetLogsHelper(DiagnosticObject diagnosticObject)
		{
			_logService.Info($"********************** PullLogFromTC field {diagnosticObject.PullLogFromThinClient}");
			// With PullLogFromThinClient set, the thin-client log is fetched first and the upload
			// starts in the continuation, which ContinueWith runs whether the fetch succeeded or
			// failed. Otherwise an upload task is obtained and started directly, so GetUploadTask
			// must return a task not yet started.
			if (diagnosticObject.PullLogFromThinClient)
			{
				_gatewayService.FetchThinClientLog().ContinueWith(ant =>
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

		private void GetVolumesAndWriteToLog()
		{
			// Left-engine volumes are logged under the bttn keys and Primary-engine volumes under
			// the spkr keys. Channel volumes are joined as reference=volume pairs, so two buttons
			// give e.g. "A=40,B=75". The result is only logged, not sent to a peer.
			int nativeMicVol = _audioControl.GetMicVolume(WebRtcEngineDevice.Left);
			int nativeSpkVol = _audioControl.GetSpeakerVolume(WebRtcEngineDevice.Left, false);

			int webRtcMicVol = _audioControl.GetMicVolume(WebRtcEngineDevice.Primary);
			int webRtcSpkVol = _audioControl.GetSpeakerVolume(WebRtcEngineDevice.Primary, false);
			var speakerChVols = string.Join(",",
				_buttonStore.Buttons.Select(x => $"{x.C9RefNum}={x.GetVolume()}"));

			new LogEventBuilder(_logService).Message("kDiagCmdGetVolumes")
				.Property("bttnMicVol", nativeMicVol.ToString())
				.Property("bttnSpkrVol", nativeSpkVol.ToString())
				.Property("spkrMicVol", webRtcMicVol.ToString())
				.Property("spkrSpkrVol", webRtcSpkVol.ToString())
				.Property("spkrChVols", speakerChVols.ToString())
				.Info();
		}

		private void SetChVolume(string vcname, string volume)
		{
			try
			{
				// Volume text is converted to an int and applied to the first button or CDT
				// appearance whose reference number matches ignoring case; exceptions from
				// conversion or the volume call are caught and logged below.
				if (CallButtonTypes.GetCallType(vcname) == CallType.Intercom ||
					CallButtonTypes.GetCallType(vcname) == CallType.Hoot ||
					CallButtonTypes.GetCallType(vcname) == CallType.AudioBroadcast ||
					CallButtonTypes.GetCallType(vcname) == CallType.GroupBroadcast)
				{
					_buttonStore.Buttons
						.FirstOrDefault(x => x.C9RefNum.Equals(vcname, StringComparison.InvariantCultureIgnoreCase))
						.SetVolume(Convert.ToInt32(volume));
				}

				if (CallButtonTypes.GetCallType(vcname) == CallType.CloudDialTone)
				{
					var speedDialDest = _cdtManager.Extensions.SelectMany(x => x.Appearances.Where(y =>
						y.C9RefNum.Equals(vcname, StringComparison.InvariantCultureIgnoreCase)));

					if (speedDialDest == null)
					{
						_logService.Error("Error processsing diag command invalid appearence: c9RefNum=" + vcname);
						return;
					}

					speedDialDest.FirstOrDefault().SetVolume(Convert.ToInt32(volume));
				}
			}
			catch (Exception ex)
			{
				_logService.Error($"Diagnostic Exception vcname=${vcname} volume=${volume} Exception=${ex}");
			}
		}

		private void OnSetMicVolume(string volume, string webRtcEngine)
		{
			try
			{
				// Engine "1" targets the Left device and every other value the Primary device;
				// OnSetSpeakerVolume uses the same mapping.
				_audioControl.SetMicVolume(
					webRtcEngine.Equals("1") ? WebRtcEngineDevice.Left : WebRtcEngineDevice.Primary,
					Convert.ToInt32(volume));
			}
			catch (Exception ex)
			{
				_logService.Error(
					$"Diagnostic Exception webRtcEngine=${webRtcEngine} volume=${volume} Exception=${ex}");
			}
		}

		private void OnSetSpeakerVolume(string volume, string webRtcEngine)
		{
			try
			{
				_audioControl.SetSpeakerVolume(
					webRtcEngine.Equals("1") ? WebRtcEngineDevice.Left : WebRtcEngineDevice.Primary,
					Convert.ToInt32(volume));
			}
			catch (Exception ex)
			{
				_logService.Error(
					$"Diagnostic Exception webRtcEngine=${webRtcEngine} volume=${volume} Exception=${ex}");
			}
		}

		/// <summary>
		/// Collects the device lists, the selected audio profile and six engine volumes, logs them,
		/// and sends one JSON object to the requesting socket. AudioSettings, MicrophoneDevices and
		/// SpeakerDevices are stored as JSON strings inside that object, so the receiver must parse
		/// those fields a second time; volumes is a real nested object.
		/// </summary>
		private void OnReadAudioSettings(string remoteSocketId)
		{
			var microphoneDevices = _audioControl.GetInputAudioDevices();
			var speakerDevices = _audioControl.GetOutputAudioDevices();

			JsonSerializerSettings settings = new JsonSerializerSettings()
			{
				StringEscapeHandling = StringEscapeHandling.EscapeNonAscii
			};

			JObject audioSettingsObj = new JObject();

			audioSettingsObj["AudioSettings"] =
				JsonConvert.SerializeObject(_audioDeviceManager.AudioProfileService.AudioProfileStore.SelectedAudioProfile, settings);

			//Volume List
			int leftHsMicVol = _audioControl.GetMicVolume(WebRtcEngineDevice.Left);
			int leftHsSpkVol = _audioControl.GetSpeakerVolume(WebRtcEngineDevice.Left, false);
			int rightHsMicVol = _audioControl.GetMicVolume(WebRtcEngineDevice.Right);
			int rightHsSpkVol = _audioControl.GetSpeakerVolume(WebRtcEngineDevice.Right, false);
			int spkrMicVol = _audioControl.GetMicVolume(WebRtcEngineDevice.Primary);
			int spkrSpkrVol = _audioControl.GetSpeakerVolume(WebRtcEngineDevice.Primary, false);
			// Same reference=volume list format as GetVolumesAndWriteToLog, built from the button
			// store.
			var speakerChVolList =
				string.Join(",", _buttonStore.Buttons.Select(x => $"{x.C9RefNum}={x.GetVolume()}"));

			new LogEventBuilder(_logService).Message("kDiagCmdGetVolumes")
				.Property("leftHsMicVol", leftHsMicVol.ToString())
				.Property("rightHsMicVol", rightHsMicVol.ToString())
				.Property("rightHsSpkrVol", rightHsSpkVol.ToString())
				.Property("spkrMicVol", spkrMicVol.ToString())
				.Property("spkrSpkrVol", spkrSpkrVol.ToString())
				.Property("spkrChVols", speakerChVolList.ToString())
				.Info();

			audioSettingsObj["volumes"] = new JObject();
			audioSettingsObj["volumes"]["LeftHsMicVolume"] = leftHsMicVol;
			audioSettingsObj["volumes"]["LeftHsSpkrVolume"] = leftHsSpkVol;
			audioSettingsObj["volumes"]["RightHsMicVolume"] = rightHsMicVol;
			audioSettingsObj["volumes"]["RightHsSpkrVolume"] = rightHsSpkVol;
			audioSettingsObj["volumes"]["SpkrMicVolume"] = spkrMicVol;
			audioSettingsObj["volumes"]["SpkrSpkrVolume"] = spkrSpkrVol;
			audioSettingsObj["volumes"]["speakerChVolumes"] = speakerChVolList;

			//Devices

			audioSettingsObj["MicrophoneDevices"] = JsonConvert.SerializeObject(microphoneDevices, settings);
			audioSettingsObj["SpeakerDevices"] = JsonConvert.SerializeObject(speakerDevices, settings);

			// The full object is logged with the same escaping settings as the message sent below,
			// so the log shows exactly what the peer receives.
			new LogEventBuilder(_logService).Message("kDiagCmdReadAudioSettings")
				.Property("audioSettings", JsonConvert.SerializeObject(audioSettingsObj, settings))
				.Info();

			_gatewayService.SendMessageToPeer(string.Empty, string.Empty, remoteSocketId, JsonConvert.SerializeObject(audioSettingsObj, settings));
		}

		private void TurnDownChannelVolume(string vcname)
		{
			// Sets the channel volume directly to the fixed value 10 through the gateway,
			// bypassing the button store.
			_gatewayService.DirectSetChannelVolume(vcname, 10);
		}

		private void ReadSfuSocketId(string vcname, string remoteSocketId)
		{
			// A reply is sent only when the gateway returns a non-empty socket id; the payload
			// names the channel, the id, and sfudiag "socketId".
			var sfusid = _gatewayService.ReadSfuSocketId(vcname);
			if (sfusid != string.Empty)
			{
				JObject sfudiagData = new JObject();
				sfudiagData["channel"] = vcname;
				sfudiagData["sid"] = sfusid;
				sfudiagData["sfudiag"] = "socketId";
				_gatewayService.SendMessageToPeer(vcname, "", remoteSocketId, sfudiagData.ToString());
			}
		}

		/// <summary>
		/// Applies one property change named by Property with its text Value, then saves and
		/// refreshes. Errors are reported by setting diagnosticObject.Error rather than throwing;
		/// cases that break early leave every change flag false. Four flags decide the refresh:
		/// deviceChanged refreshes left and right, valueChanged the primary path,
		/// handsetDeviceChanged the left device, secondaryDeviceChanged the right device.
		/// </summary>
		private void OnChangeUserProperty(DiagnosticObject diagnosticObject)
		{
			var property = diagnosticObject.Property;
			var s = diagnosticObject.Value;
			var value = 0;
			dynamic device = new JObject();
			var valueChanged = false;
			var deviceChanged = false;
			var handsetDeviceChanged = false;
			var secondaryDeviceChanged = false;
			// Read before the switch; its IsCustom flag decides below whether the user is told
			// about a profile change.
			var audioProfile = _audioDeviceManager.AudioProfileService.AudioProfileStore.SelectedAudioProfile;

			switch (property)
			{
				case "micInputDevice":
					// Declared in the first case but in scope for the whole switch block, which is
					// why later cases assign it rather than declare it again; C# requires each
					// case to assign it before use.
					Action<string> notifyError = message => { diagnosticObject.Error = message; };

					// get device object from rest of string
					device = JsonConvert.DeserializeObject(s);

					// make sure we have valid device
					if (device?["name"] == null)
					{
						break;
					}

					if (device?["guid"] == null)
					{
						break;
					}

					// Matched by guid only against the manager's input devices. A microphone
					// already in use is refused with an error rather than switched.
					var inputDevice = _audioDeviceManager.InputDevices.FirstOrDefault(d => d.Guid == device["guid"].ToString());

					if (inputDevice != null)
					{
						if (_audioDeviceManager.Microphone.IsUsed)
						{
							notifyError("Could not set micInputDevice. Device is in use.");
							break;
						}
						_audioDeviceManager.Microphone.Input = inputDevice;
					}
					else
					{
						notifyError("Could not set micInputDevice. Device is invalid.");
						break;
					}

					valueChanged = true;
					break;
				case "micSpeakerDevice":
					notifyError = message => { diagnosticObject.Error = message; };

					// get device object from rest of string
					device = JsonConvert.DeserializeObject(s);

					// make sure we have valid device
					if (device?["name"] == null)
					{
						break;
					}

					if (device?["guid"] == null)
					{
						break;
					}

					var outputDevice = _audioDeviceManager.OutputDevices.FirstOrDefault(d => d.Guid == device["guid"].ToString());

					if (outputDevice != null)
					{
						if (_audioDeviceManager.Microphone.IsUsed)
						{
							notifyError("Could not set micSpeakerDevice. Device is in use.");
							break;
						}

						_audioDeviceManager.Microphone.Output = outputDevice;
					}
					else
					{
						notifyError("Could not set micSpeakerDevice. Device is invalid.");
						break;
					}

					valueChanged = true;
					break;
				case "MicrophoneNoiseReduction":
					// An unrecognised level name falls back to NoiseReductionOff instead of
					// failing.
					var micRed = Enum.TryParse<NoiseReductionLevel>(s, out var level)
						? level
						: NoiseReductionLevel.NoiseReductionOff;
					_audioDeviceManager.Microphone.NoiseReductionLevel = micRed;
					valueChanged = true;
					break;
				case "LeftHsInputDevice":
					notifyError = message => { diagnosticObject.Error = message; };

					// get device object from rest of string
					device = JsonConvert.DeserializeObject(s);

					// make sure we have valid device
					if (device?["name"] == null)
					{
						break;
					}

					if (device?["guid"] == null)
					{
						break;
					}

					var leftInputDevice =
						_audioDeviceManager.InputDevices.FirstOrDefault(d => d.Guid == device["guid"].ToString());
					if (leftInputDevice != null)
					{
						if (_audioDeviceManager.LeftHandset.IsUsed)
						{
							notifyError("Could not set leftHsInputDevice. Device is in use.");
							break;
						}
						_audioDeviceManager.LeftHandset.Input = leftInputDevice;
					}
					else
					{
						notifyError("Could not set leftHsInputDevice. Device is invalid.");
						break;
					}

					handsetDeviceChanged = true;
					break;
				case "LeftHsSpeakerDevice":
					notifyError = message => { diagnosticObject.Error = message; };

					// get device object from rest of string
					device = JsonConvert.DeserializeObject(s);

					// make sure we have valid device
					if (device?["name"] == null)
					{
						break;
					}

					if (device?["guid"] == null)
					{
						break;
					}

					var leftOutputDevice =
						_audioDeviceManager.OutputDevices.FirstOrDefault(d => d.Guid == device["guid"].ToString());
					if (leftOutputDevice != null)
					{
						if (_audioDeviceManager.LeftHandset.IsUsed)
						{
							notifyError("Could not set leftHsSpeakerDevice. Device is in use.");
							break;
						}
						_audioDeviceManager.LeftHandset.Output = leftOutputDevice;
					}
					else
					{
						notifyError("Could not set leftHsSpeakerDevice. Device is invalid.");
						break;
					}

					handsetDeviceChanged = true;
					break;
				case "HandsetLeftNoiseReduction":
					var leftHandsetRed = Enum.TryParse<NoiseReductionLevel>(s, out var red)
						? red
						: NoiseReductionLevel.NoiseReductionOff;
					_audioDeviceManager.LeftHandset.NoiseReductionLevel = leftHandsetRed;
					handsetDeviceChanged = true;
					break;
				case "RightHsInputDevice":
					notifyError = message => { diagnosticObject.Error = message; };

					// get device object from rest of string
					device = JsonConvert.DeserializeObject(s);

					// make sure we have valid device
					if (device?["name"] == null)
					{
						break;
					}

					if (device?["guid"] == null)
					{
						break;
					}

					// Right-handset devices are set only while the extra device is enabled;
					// otherwise an error is recorded and nothing changes.
					if (_audioDeviceManager.EnableExtraDevice)
					{
						var rightInputDevice =
							_audioDeviceManager.InputDevices.FirstOrDefault(d => d.Guid == device["guid"].ToString());
						if (rightInputDevice != null)
						{
							if (_audioDeviceManager.RightHandset.IsUsed)
							{
								notifyError("Could not set rightHsInputDevice. Device is in use.");
								break;
							}

							_audioDeviceManager.RightHandset.Input = rightInputDevice;
						}
						else
						{
							notifyError("Could not set rightHsInputDevice. Device is invalid.");
							break;
						}

						secondaryDeviceChanged = true;
					}
					else
					{
						notifyError("Could not set rightHsSpeakerDevice. Additional device is disabled.");
					}

					break;
				case "RightHsSpeakerDevice":
					notifyError = message => { diagnosticObject.Error = message; };

					// get device object from rest of string
					device = JsonConvert.DeserializeObject(s);

					// make sure we have valid device
					if (device?["name"] == null)
					{
						break;
					}

					if (device?["guid"] == null)
					{
						break;
					}

					if (_audioDeviceManager.EnableExtraDevice)
					{
						var rightOutputDevice =
							_audioDeviceManager.OutputDevices.FirstOrDefault(d => d.Guid == device["guid"].ToString());
						if (rightOutputDevice != null)
						{
							if (_audioDeviceManager.RightHandset.IsUsed)
							{
								notifyError("Could not set rightHsSpeakerDevice. Device is in use.");
								break;
							}

							_audioDeviceManager.RightHandset.Output = rightOutputDevice;
						}
						else
						{
							notifyError("Could not set rightHsSpeakerDevice. Device is invalid.");
							break;
						}

						secondaryDeviceChanged = true;
					}
					else
					{
						notifyError("Could not set rightHsSpeakerDevice. Additional device is disabled.");
					}

					break;
				case "HandsetRightNoiseReduction":
					var rightHandsetRed = Enum.TryParse<NoiseReductionLevel>(s, out var redRight)
						? redRight
						: NoiseReductionLevel.NoiseReductionOff;

					_audioDeviceManager.RightHandset.NoiseReductionLevel = rightHandsetRed;

					secondaryDeviceChanged = true;
					break;
				case "micInputVolume":
					// Volume cases set MicLevel only when the device reports Usable (a null device
					// also fails this test through ?.) and set no change flag, so no refresh or
					// profile notice follows. Integer values were already rescaled to 0–100 in
					// OnDiagnosticMessage.
					if (_audioDeviceManager.Microphone?.IsUsable != DeviceUsableMode.Usable)
					{
						diagnosticObject.Error = "Could not set micInputVolume. Device is not available.";
						break;
					}

					_audioDeviceManager.Microphone.MicLevel = Convert.ToInt32(s);

					break;
				case "LeftHsInputVolume":
					if (_audioDeviceManager.LeftHandset?.IsUsable != DeviceUsableMode.Usable)
					{
						diagnosticObject.Error = "Could not set leftHsInputVolume. Device is not available.";
						break;
					}

					_audioDeviceManager.LeftHandset.MicLevel = Convert.ToInt32(s);

					break;
				case "RightHsInputVolume":
					if (!_audioDeviceManager.EnableExtraDevice)
					{
						diagnosticObject.Error = "Could not set rightHsInputVolume. Additional device is disabled.";
						break;
					}

					if (_audioDeviceManager.RightHandset?.IsUsable != DeviceUsableMode.Usable)
					{
						diagnosticObject.Error = "Could not set rightHsInputVolume. Device is not available.";
						break;
					}

					_audioDeviceManager.RightHandset.MicLevel = Convert.ToInt32(s);

					break;

				// Handset processing values are written to both the application settings and the
				// user preferences and mark deviceChanged, which refreshes both the left and right
				// devices.
				case "hsAEC":
					value = Convert.ToInt32(s);
					_applicationSettingsCacheService.AudioSettings.HandsetAcousticEchoCancellation = value;
					_userPreferenceCacheService.Audio.Aec = value;
					deviceChanged = true;
					break;
				case "hsAGC":
					value = Convert.ToInt32(s);
					_applicationSettingsCacheService.AudioSettings.HandsetAutoGainControl = value;
					_userPreferenceCacheService.Audio.Agc = value;
					deviceChanged = true;
					break;
				case "hsNS":
					value = Convert.ToInt32(s);
					_applicationSettingsCacheService.AudioSettings.HandsetNoiseSuppression = value;
					_userPreferenceCacheService.Audio.NoiseSuppression = value;
					deviceChanged = true;
					break;
				// Speaker processing values follow the same dual write but mark valueChanged,
				// which refreshes the primary path and can raise the profile notice.
				case "spkrAEC":
					value = Convert.ToInt32(s);
					_applicationSettingsCacheService.AudioSettings.SpeakerAcousticEchoCancellation = value;
					_userPreferenceCacheService.AudioSpkr.Aec = value;
					valueChanged = true;
					break;
				case "spkrNS":
					value = Convert.ToInt32(s);
					_applicationSettingsCacheService.AudioSettings.SpeakerNoiseSuppression = value;
					_userPreferenceCacheService.AudioSpkr.NoiseSuppression = value;
					valueChanged = true;
					break;
				case "pbxAEC":
					value = Convert.ToInt32(s);
					// PBX values live only in user preferences and are pushed out at once through
					// PbxAudioSettingsChanged; they set no refresh flag.
					_userPreferenceCacheService.Pbx.Aec = value;
					RaisePbxAudioSettingsChangedEvent();
					break;
				case "pbxAGC":
					value = Convert.ToInt32(s);
					_userPreferenceCacheService.Pbx.Agc = value;
					RaisePbxAudioSettingsChangedEvent();
					break;
				case "pbxNS":
					value = Convert.ToInt32(s);
					_userPreferenceCacheService.Pbx.NoiseSuppression = value;
					RaisePbxAudioSettingsChangedEvent();
					break;
				case "micBoost":
					value = Convert.ToInt32(s);
					_audioDeviceManager.Microphone.BoostLevel = value;
					valueChanged = true;
					break;
				case "spkrInputWasapi":
					value = Convert.ToInt32(s);
					_applicationSettingsCacheService.AudioSettings.SpeakerInputWasapi = value;
					_userPreferenceCacheService.AudioSpkr.InputDeviceWasapi = value;
					valueChanged = true;
					break;
				case "spkrOutputWasapi":
					value = Convert.ToInt32(s);
					_applicationSettingsCacheService.AudioSettings.SpeakerOutputWasapi = value;
					_userPreferenceCacheService.AudioSpkr.OutputDeviceWasapi = value;
					valueChanged = true;
					break;
				case "AutoStart":
					value = Convert.ToInt32(s);
					// AutoStart and AutoLogin become true only for 1; any other integer turns them
					// off.
					_applicationSettingsCacheService.AutoStart = value == 1;
					break;
				case "AutoLogin":
					value = Convert.ToInt32(s);
					_applicationSettingsCacheService.LoginSettings.AutoLogin = value == 1;
					break;
				case "HandsetRightEnabled":
					// Any non-zero integer enables the extra device (2 gives true, 0 gives false);
					// no refresh flag is set.
					_audioDeviceManager.EnableExtraDevice = Convert.ToBoolean(Convert.ToInt32(s));
					break;
			}

			// Saved after every call, including a failed or unknown property.
			_applicationSettingsCacheService.Save();

			// A change under a non-custom profile raises a notice that opens settings, unless the
			// profile view is already open; CheckIfDirty runs either way. deviceChanged on its own
			// does not enter this branch.
			if ((valueChanged || secondaryDeviceChanged || handsetDeviceChanged) && !audioProfile.IsCustom)
			{
				if (!_audioDeviceManager.AudioProfileService.IsViewOpen)
				{
					_notificationService.Publish("A change was made to a selected Audio Profile. Please open settings to review and apply changes", "Manage Audio Devices", ".", () =>
					{
						_userInterfaceControlService.OpenSettings();
					}, NotificationLevel.Info, false);
				}

				_audioDeviceManager.AudioProfileService.AudioProfileStore.CheckIfDirty();
			}

			if (_userInfoCacheService != null)
			{
				// User preferences are saved with SaveTarget.None after every property change,
				// after the application settings above.
				_userPreferenceCacheService.Save(SaveTarget.None);
			}

			if (deviceChanged)
			{
				//don't refresh override since it will refresh the default devices also
				_audioService.RefreshDeviceLeft();
				_audioService.RefreshDeviceRight();
			}

			if (valueChanged)
			{
				// Refreshes run after both saves, in the order left/right, primary, left, right; a
				// handset case can therefore refresh the left device twice only if two flags are
				// set together.
				_audioService.RefreshShoutdownPrimary();
			}

			if (handsetDeviceChanged)
			{
				_audioService.RefreshDeviceLeft();
			}

			if (secondaryDeviceChanged)
			{
				_audioService.RefreshDeviceRight();
			}
		}

		private void RaisePbxAudioSettingsChangedEvent()
		{
			// Publishes all three current PBX values together, so subscribers receive a full
			// snapshot even though only one changed.
			_eventAggregator.GetEvent<PbxAudioSettingsChanged>().Publish(new PbxAudioSettings
			{
				Aec = _userPreferenceCacheService.Pbx.Aec,
				Agc = _userPreferenceCacheService.Pbx.Agc,
				NoiseSuppression = _userPreferenceCacheService.Pbx.NoiseSuppression
			});
		}

		public event Action<bool> AudioDeviceRefreshed;
	}
}
