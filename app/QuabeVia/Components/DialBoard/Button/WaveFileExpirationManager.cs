/*
 * Keeps a list of running rotation timers, with at most one timer per Key. It starts and stops
 * timers from three sources: the dial pad button list, explicit Start and Stop calls, and
 * on-demand recording updates from the gateway. It also relays gateway rotation events: it raises
 * WaveFileExpired, tells channelized buttons about new files, and sends reconciliation events.
 * Initialize turns on gateway file rotation only when voice recording is enabled. OnLogOff stops
 * every timer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.VoiceRecording;
using DrameNix.Common.Concurrency;
using MineTra.Contracts.Gateway.Models;
using System.Linq;
using DrameNix.Common.DialPadState;
using MineTra.Components.Gateway;
using Prism.Ioc;
using DrameNix.Common.Extensions;
using DrameNix.Common.Models;
using DrariRia.Dto;

namespace QuabeVia.Components.DialBoard.Button
{
	public class WaveFileExpirationManager : IWaveFileExpirationManager
	{
		private readonly ILogService _logService;
		private readonly IGatewayService _gatewayService;
		private readonly IUserPreferenceCacheService _userPreferenceCacheService;
		private readonly IButtonStore _buttonStore;
		private readonly ITaskFactory _taskFactory;
		private readonly IRecordingLocationService _recordingLocationService;
		private readonly ICallRecordReconciliationService _callRecordReconciliationService;
		private readonly IContainerProvider _containerProvider;

		public event EventHandler<WaveFileExpiredArgs> WaveFileExpired;

		public WaveFileExpirationManager(ILogService logService, IUserPreferenceCacheService userPreferenceCacheService, IGatewayService gatewayService, IContainerProvider containerProvider, IButtonStore buttonStore, ITaskFactory taskFactory, IRecordingLocationService recordingLocationService, ICallRecordReconciliationService callRecordReconciliationService)
		{
			_logService = logService;
			_buttonStore = buttonStore;
			_taskFactory = taskFactory;
			_recordingLocationService = recordingLocationService;
			_callRecordReconciliationService = callRecordReconciliationService;
			_containerProvider = containerProvider;
			_userPreferenceCacheService = userPreferenceCacheService;
			_gatewayService = gatewayService;
			// The three gateway handlers are attached once, here, so they run whether or not
			// Initialize enables rotation.
			_gatewayService.RecordingFileRotated += OnRecordingFileRotated;
			_gatewayService.ChannelizedRecordingRotated += OnChannelizedRecordingRotated;
			_gatewayService.RecordingOnDemandUpdated += OnRecordingOnDemandUpdated;
		}

		public void Initialize()
		{
			if (!_userPreferenceCacheService.General.VoiceRecording)
			{
				return;
			}

			// The expiry seconds passed here are the same value the timers below use as their
			// rotation interval.
			_gatewayService.SetRecordingFileRotation(true, _recordingLocationService.GetRecordingFileExpiryInSecs());
		}

		public void OnLogOff()
		{
			foreach (var recordedCall in _recordedCalls)
			{
				recordedCall.Stop();
			}

			// The list is cleared after each timer is stopped, so the next button list starts
			// every timer fresh.
			_recordedCalls.Clear();
		}

		/// <summary>
		/// This list is the only record of running timers; every add and remove goes through
		/// AddAndStartCall and StopAndRemoveCall.
		/// </summary>
		private readonly List<IWaveCall> _recordedCalls = new List<IWaveCall>();

		private void StopInactiveDialpadWaveCallDevices(List<IWaveCall> activeCalls)
		{
			// Timers whose key contains the intercom connection type are never stopped here.
			// ToList takes a snapshot first, so StopAndRemoveCall can remove items from
			// _recordedCalls during the loop.
			foreach (var recordedCall in _recordedCalls.Where(k => !k.Key.Contains(CallButtonTypes.ConnectionType(CallType.Intercom))).ToList())
			{
				if (activeCalls.All(a => a.Key != recordedCall.Key))
				{
					StopAndRemoveCall(recordedCall);
				}
			}
		}

		public void ControlDialPadDevices(List<IDialPadItem> buttons)
		{
			// One candidate timer is built per button, and one is kept per key; two buttons with
			// the same call type and device give one key. Candidates that are not started below
			// are simply dropped.
			var activeCalls = ListExtensions.DistinctBy(buttons.Select(WaveCall), p => p.Key)
				.ToList();

			StopInactiveDialpadWaveCallDevices(activeCalls);

			foreach (var call in activeCalls)
			{
				// A timer already running under the same key is kept, not replaced by the new
				// candidate.
				if (_recordedCalls.All(b => b.Key != call.Key))
				{
					AddAndStartCall(call);
				}
			}
		}

		private IWaveCall WaveCall(IDialPadItem button)
		{
			var recordingFileExpiryInSecs = _recordingLocationService.GetRecordingFileExpiryInSecs();

			// A channelized timer is chosen when the button's last socket object reports
			// channelized recording; otherwise a WaveCall is built from the button's call type and
			// device.
			return button.LastReceivedSo.IsRecordingChannelized() ?
				new WaveCallChannelized(_logService, button, _taskFactory, recordingFileExpiryInSecs, _gatewayService, _buttonStore, _callRecordReconciliationService) :
				(IWaveCall)new WaveCall(_logService, button, _taskFactory, recordingFileExpiryInSecs, _gatewayService, _userPreferenceCacheService, _containerProvider, WaveFileExpired);
		}

		public void Start(AudioDeviceTarget device, CallType callType)
		{
			_gatewayService.RunOnGatewayQueue(_ =>
			{
				var key = $"{CallButtonTypes.ConnectionType(callType)}|{(int)device}";

				// This check and the add both run on the gateway queue, so a repeated Start for
				// the same key adds nothing.
				if (_recordedCalls.All(b => b.Key != key))
				{
					var call = new WaveCall(_logService, device, callType, _taskFactory, _recordingLocationService.GetRecordingFileExpiryInSecs(), _gatewayService, _userPreferenceCacheService, _containerProvider, WaveFileExpired);
					AddAndStartCall(call);
				}
			});
		}

		public void Stop(AudioDeviceTarget device, CallType callType)
		{
			_gatewayService.RunOnGatewayQueue(_ =>
			{
				var key = $"{CallButtonTypes.ConnectionType(callType)}|{(int)device}";

				// Only a WaveCall is stopped here; a channelized timer's key never matches this
				// format anyway.
				if (_recordedCalls.FirstOrDefault(b => b.Key == key) is WaveCall call)
				{
					StopAndRemoveCall(call);
				}
			});
		}

		private void StopAndRemoveCall(IWaveCall call)
		{
			call.Stop();
			_recordedCalls.Remove(call);
		}

		private void AddAndStartCall(IWaveCall call)
		{
			_recordedCalls.Add(call);
			call.Start();
		}

		private void OnRecordingFileRotated(object sender, Dictionary<string, string> fileDeviceDict)
		{
			// Messages missing either key are ignored. The path is cut down to its file name
			// before it is raised and reconciled.
			if (fileDeviceDict.ContainsKey("filename") && fileDeviceDict.ContainsKey("dev"))
			{
				var file = Path.GetFileName(fileDeviceDict["filename"]);
				var device = fileDeviceDict["dev"].ToAudioDeviceTarget();
				WaveFileExpired?.Invoke(sender, new WaveFileExpiredArgs(file, device));
				SendReconciliationEvent(file);
			}
		}

		private void OnChannelizedRecordingRotated(object sender, Dictionary<string, string> fileDeviceDict)
		{
			if (fileDeviceDict.ContainsKey("dev"))
			{
				var device = fileDeviceDict["dev"].ToAudioDeviceTarget();

				// Every entry whose key passes IsValidCallType is treated as a C9 reference and
				// matched against the buttons. Entries with no matching IRecordingChannelizeable
				// button get neither a notice nor a reconciliation.
				foreach (var file in fileDeviceDict.Where(file => CallButtonTypes.IsValidCallType(file.Key)))
				{
					if (_buttonStore.Buttons.FirstOrDefault(b => b.C9RefNum == file.Key) is IRecordingChannelizeable channelizeable)
					{
						var fileName = Path.GetFileName(file.Value);
						channelizeable.ChannelizedWaveFileExpired(device, fileName);
						SendReconciliationEvent(fileName);
					}
				}
			}
		}

		private void OnRecordingOnDemandUpdated(object sender, SocketObject e)
		{
			// The reference match ignores case, and the first matching button is used.
			var button = _buttonStore.Buttons.FirstOrDefault(b => string.Equals(b.C9RefNum, e.SoName, StringComparison.InvariantCultureIgnoreCase));
			if (button == null)
			{
				return;
			}

			// For example, a running timer with an empty RecFilename is stopped, and a missing
			// timer with a non-empty RecFilename is started. In the other two cases nothing
			// changes.
			var key = $"{CallButtonTypes.ConnectionType(button.CallType)}|{(int)button.AudioDeviceType}";

			var call = _recordedCalls.FirstOrDefault(r => r.Key == key);
			if (call != null)
			{
				if (string.IsNullOrEmpty(e.RecFilename))
				{
					StopAndRemoveCall(call);
				}
			}
			else
			{
				if (!string.IsNullOrEmpty(e.RecFilename))
				{
					// WaveCall(button) may build a channelized timer, whose key differs from the
					// one searched above.
					AddAndStartCall(WaveCall(button));
				}
			}
		}

		/// <summary>
		/// Every reconciliation from this class uses the AboutToRotateFile event and the Unknown
		/// storage value.
		/// </summary>
		private void SendReconciliationEvent(string fileName) => _callRecordReconciliationService.Reconcile(Event.AboutToRotateFile, $"event={Event.AboutToRotateFile}, trigger=WaveFileExpirationManager, args={fileName}", fileName, DrariRia.Dto.RecordingStorage.Unknown);
	}
}
