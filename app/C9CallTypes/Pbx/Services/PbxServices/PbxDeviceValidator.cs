/*
 * Checks whether the audio device chosen for a PBX call can be used, and reports problems through
 * the error service and the log. CanMakeCall gates an outgoing call on a valid target, registered
 * lines and a usable device. SetDefaultAudioDeviceWarning checks the default device. Between Setup
 * and TearDown, device-change events re-check the devices of live calls. Each device check returns
 * early or fails while lines are not registered, and alerts pop up only when no top flyout is
 * open, though the log entry is always written.
 */
namespace C9CallTypes.Pbx.Services.PbxServices
{
	#region

	using C9CallTypes.Pbx.Contracts.Services.CallManager;
	using C9CallTypes.Pbx.Contracts.Services.PbxServices;
	using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
	using C9CallTypes.Pbx.Services.DialPadService;
	using C9Logging.Contracts;
	using MineTra.Contracts;
	using DrameNix.Common.Components.Audio;
	using System.Linq;

	#endregion

	public class PbxDeviceValidator : IPbxDeviceValidator
	{
		private readonly ILogService _logService;
		private readonly IAudioDeviceManager _audioDeviceManager;
		private readonly IPbxErrorService _pbxErrorService;
		private readonly IPbxStartManager _pbxStartManager;
		private readonly IFlyoutManager _flyoutManager;
		private readonly ICallStore _callStore;

		private enum AlertReason
		{
			CanMakeCall,
			DeviceChangedOnLiveCall,
			DefaultAudioDeviceWarning
		}

		public PbxDeviceValidator(
			ILogService logService,
			IPbxStartManager pbxStartManager,
			IFlyoutManager flyoutManager,
			IAudioDeviceManager audioDeviceManager,
			IPbxErrorService pbxErrorService,
			ICallStore callStore)
		{
			_logService = logService;
			_pbxStartManager = pbxStartManager;
			_flyoutManager = flyoutManager;
			_audioDeviceManager = audioDeviceManager;
			_pbxErrorService = pbxErrorService;
			_callStore = callStore;
		}

		/// <summary>
		/// Only Computer, LeftHandset and RightHandset count; any other value, such as None, means
		/// no click-to-call device has been chosen.
		/// </summary>
		private bool ValidC2CTarget(AudioDeviceTarget audioDeviceTarget)
		{
			return audioDeviceTarget == AudioDeviceTarget.Computer ||
			       audioDeviceTarget == AudioDeviceTarget.LeftHandset ||
			       audioDeviceTarget == AudioDeviceTarget.RightHandset;
		}

		private void AlertUnusableDevice(AudioDeviceTarget audioDeviceTarget,
			AlertReason alertReason)
		{
			// The popup is suppressed when another flyout is on top, so in that case the error is
			// only logged.
			if (!_flyoutManager.IsTopFlyoutOpen)
			{
				switch (alertReason)
				{
					case AlertReason.CanMakeCall:
						//Can you make the call?
						_pbxErrorService.ShowError(
							$"{(audioDeviceTarget).ToLongString()} input and/or output device(s) missing, both devices must be set in order to make or receive calls on this device.");
						break;
					case AlertReason.DeviceChangedOnLiveCall:
						_pbxErrorService.ShowError(
							$"{(audioDeviceTarget).ToLongString()} input and/or output device(s) not available, calls on this device will not function properly.");
						break;
					case AlertReason.DefaultAudioDeviceWarning:
						_pbxErrorService.ShowError(
							$"{(audioDeviceTarget).ToLongString()} input and/or output device(s) missing, both devices must be set in order to make or receive calls without selecting a different device.");
						break;
				}
			}

			_logService.Error($"C2C: Reason: {audioDeviceTarget} device not found");
		}

		public void SetDefaultAudioDeviceWarning()
		{
			// Returns silently when lines are not registered; CanMakeCall reports that case
			// itself.
			if (_pbxStartManager.RegisterState != PbxRegisterState.Registered)
			{
				return;
			}

			if (!_audioDeviceManager.IsPbxDefaultDeviceUsable())
			{
				AlertUnusableDevice(_audioDeviceManager.GetDefaultDevice(CallType.Pbx),
					AlertReason.DefaultAudioDeviceWarning);
			}
		}

		public bool CanMakeCall(AudioDeviceTarget? deviceTarget = null)
		{
			//If no target is passed in use the last known C2C device
			var audioDeviceTarget = deviceTarget ?? _audioDeviceManager.GetTargetDevice(CallType.Pbx);

			//Check that the target is one of the three audio modes
			if (!ValidC2CTarget(audioDeviceTarget))
			{
				_pbxErrorService.ShowError("Select a default device for click to call to continue. " + "On the main application go to Settings -> Audio Devices.");
				_logService.Error("C2C:ErrorMessage=No c2c default device available");
				return false;
			}

			// Target validity is checked before registration, so with no device chosen the user
			// sees the device message even if the lines are also unregistered.
			if (_pbxStartManager.RegisterState != PbxRegisterState.Registered)
			{
				_pbxErrorService.ShowError("Cannot make call, lines are not registered.");
				_logService.Error("C2C:ErrorMessage=No lines registered");
				return false;
			}

			var deviceUsable = false;
			// ValidC2CTarget has already limited the target to these three cases, so one branch
			// always sets deviceUsable.
			switch (audioDeviceTarget)
			{
				case AudioDeviceTarget.Computer:
					// A missing device object counts as usable; only a device that reports
					// NotUsable blocks the call.
					deviceUsable = _audioDeviceManager.Microphone?.IsUsable != DeviceUsableMode.NotUsable;
					break;
				case AudioDeviceTarget.LeftHandset:
					deviceUsable = _audioDeviceManager.LeftHandset?.IsUsable != DeviceUsableMode.NotUsable;
					break;
				case AudioDeviceTarget.RightHandset:
					deviceUsable = _audioDeviceManager.RightHandset?.IsUsable != DeviceUsableMode.NotUsable;
					break;
			}

			if (!deviceUsable)
			{
				AlertUnusableDevice(audioDeviceTarget, AlertReason.CanMakeCall);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Only connected calls that have a device are checked, and the loop stops at the first
		/// unusable device. One change therefore raises at most one alert, even when several calls
		/// share the failed device.
		/// </summary>
		private void AudioDeviceChanged(AudioDeviceChangedInfo audioDeviceChangedInfo)
		{
			if (_pbxStartManager.RegisterState != PbxRegisterState.Registered)
			{
				return;
			}

			foreach (var liveCall in _callStore.LiveCalls.Where(c =>
				         c.CallState == CallUiStates.OnCall && c.DeviceTarget != AudioDeviceTarget.None))
			{
				if (!CheckAndAlertUnusableDevice(liveCall.DeviceTarget, AlertReason.DeviceChangedOnLiveCall))
				{
					break;
				}
			}
		}

		private bool CheckAndAlertUnusableDevice(AudioDeviceTarget audioDeviceTarget, AlertReason alertReason)
		{
			// Starting at false means a target outside the three handled cases is reported as
			// unusable.
			var deviceUsable = false;
			switch (audioDeviceTarget)
			{
				case AudioDeviceTarget.Computer:
					deviceUsable = _audioDeviceManager.Microphone?.IsUsable != DeviceUsableMode.NotUsable;
					break;
				case AudioDeviceTarget.LeftHandset:
					deviceUsable = _audioDeviceManager.LeftHandset?.IsUsable != DeviceUsableMode.NotUsable;
					break;
				case AudioDeviceTarget.RightHandset:
					deviceUsable = _audioDeviceManager.RightHandset?.IsUsable != DeviceUsableMode.NotUsable;
					break;
			}

			if (!deviceUsable)
			{
				AlertUnusableDevice(audioDeviceTarget, alertReason);
				return false;
			}

			return true;
		}

		public void Setup()
		{
			// Setup and TearDown must be paired; calling Setup twice subscribes the handler twice,
			// so each device change would be checked twice.
			_audioDeviceManager.OnDeviceChanged += AudioDeviceChanged;
		}

		public void TearDown()
		{
			_audioDeviceManager.OnDeviceChanged -= AudioDeviceChanged;
		}
	}
}
