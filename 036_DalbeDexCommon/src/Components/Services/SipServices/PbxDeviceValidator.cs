/*
 * Checks whether the audio device a call would use, or is already using, can be used, and reports
 * a problem by showing an error through the PBX error service and writing an error log. There are
 * three entry points: CanMakeCall before a call starts, SetDefaultAudioDeviceWarning for the
 * default device, and a device-changed handler that Setup attaches and TearDown removes. Every
 * check except the click-to-call target check returns early unless the lines are registered.
 * On-screen messages are skipped while a top flyout is open, but the log entry is still written.
 */
using MineTra.Contracts;
using DalbeDex.Common.Components.CallManager;
using DalbeDex.Common.Components.Services.HistoryServices;
using DalbeDex.Common.Components.Services.PbxServices;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Pbx;
using DrameNix.Common.Pbx.Models;
using DrameNix.Contracts;
using System.Linq;
using C9Logging.Contracts;

namespace DalbeDex.Common.Components.Services.SipServices
{
    public class PbxDeviceValidator : IPbxDeviceValidator
    {
        private readonly ILogService _logService;
        private readonly IAudioDeviceManager _audioDeviceManager;
        private readonly IPbxErrorService _pbxErrorService;
        private readonly IPbxStartManager _pbxStartManager;
        private readonly IFlyoutManager _flyoutManager;
        private readonly ICallStore _callStore;

        public PbxDeviceValidator(ILogService logService, IPbxStartManager pbxStartManager, IFlyoutManager flyoutManager, IAudioDeviceManager audioDeviceManager, IPbxErrorService pbxErrorService, ICallStore callStore)
        {
            _logService = logService;
            _pbxStartManager = pbxStartManager;
            _flyoutManager = flyoutManager;
            _audioDeviceManager = audioDeviceManager;
            _pbxErrorService = pbxErrorService;
            _callStore = callStore;
        }

        /// <summary>
        /// Selects which of three message texts AlertUnusableDevice shows.
        /// </summary>
        private enum AlertReason
        {
            CanMakeCall, 
            DeviceChangedOnLiveCall,
            DefaultAudioDeviceWarning
        }

        /// <summary>
        /// Accepts only the three targets that the usability checks below know. Any other value
        /// fails, including the (AudioDeviceTarget)(-1) used for calls with no device.
        /// </summary>
        private bool ValidC2CTarget(AudioDeviceTarget audioDeviceTarget)
        {
            return audioDeviceTarget == AudioDeviceTarget.Microphone ||
                audioDeviceTarget == AudioDeviceTarget.LeftHandset ||
                audioDeviceTarget == AudioDeviceTarget.RightHandset;                
        }

        /// <summary>
        /// Shows the message for the given reason only when no top flyout is open. The log line is
        /// written in both cases.
        /// </summary>
        private void AlertUnusableDevice(AudioDeviceTarget audioDeviceTarget, AlertReason alertReason)
        {      
            if (!_flyoutManager.IsTopFlyoutOpen)
            {
                switch (alertReason)
                {
                    case AlertReason.CanMakeCall:
                        _pbxErrorService.ShowError(
                            $"{audioDeviceTarget.ToLongString()} input and/or output device(s) missing, both devices must be set in order to make or receive calls on this device.");
                        break;
                    case AlertReason.DeviceChangedOnLiveCall:
                        _pbxErrorService.ShowError(
                            $"{audioDeviceTarget.ToLongString()} input and/or output device(s) not available, calls on this device will not function properly.");
                        break;
                    case AlertReason.DefaultAudioDeviceWarning:
                        _pbxErrorService.ShowError(
                            $"{audioDeviceTarget.ToLongString()} input and/or output device(s) missing, both devices must be set in order to make or receive calls without selecting a different device.");
                        break;
                }                
            }           

            _logService.Error($"C2C: Reason: {audioDeviceTarget} device not found");
        }

        /// <summary>
        /// Returns at once unless the lines are registered. Otherwise, if the manager reports the
        /// PBX default device unusable, it alerts and names the audio default device.
        /// </summary>
        public void SetDefaultAudioDeviceWarning()
        {
            if (_pbxStartManager.RegisterState != PbxRegisterState.Registered) return;
            if (!_audioDeviceManager.IsPbxDefaultDeviceUsable())
            {
                AlertUnusableDevice(_audioDeviceManager.GetDefaultDevice(CallType.Audio), AlertReason.DefaultAudioDeviceWarning);
            }            
        }

        /// <summary>
        /// Runs three checks in order and stops at the first that fails, showing one message and
        /// returning false. The target must be one of the three known devices, the lines must be
        /// registered, and that device must be usable. Example: no argument, current target
        /// LeftHandset, registered, LeftHandset.IsUsable false gives the CanMakeCall alert and
        /// false.
        /// </summary>
        public bool CanMakeCall(AudioDeviceTarget? deviceTarget = null)
        {
            // A target passed in takes precedence over the manager's current audio target.
            var currentDeviceTarget = deviceTarget ?? _audioDeviceManager.GetTargetDevice(CallType.Audio);
            if (!ValidC2CTarget(currentDeviceTarget))
            {
                _pbxErrorService.ShowError("Select a default device for click to call to continue. On the main application go to Settings -> Audio Devices.");                
                _logService.Error("C2C:ErrorMessage=No c2c default device available");
                return false;
            }

            if (_pbxStartManager.RegisterState != PbxRegisterState.Registered)
            {
                _pbxErrorService.ShowError("Cannot make call, lines are not registered.");                
                _logService.Error("C2C:ErrorMessage=No lines registered");
                return false;
            }
            // The three cases cover every target that passed ValidC2CTarget, so the initial false
            // is always replaced here.
            var isDeviceUsable = false;
            switch (currentDeviceTarget)
            {
                case AudioDeviceTarget.Microphone:
                    // A missing device object counts as usable; only an object that reports
                    // IsUsable false blocks the call.
                    isDeviceUsable = _audioDeviceManager.Microphone?.IsUsable ?? true;
                    break;
                case AudioDeviceTarget.LeftHandset:
                    isDeviceUsable = _audioDeviceManager.LeftHandset?.IsUsable ?? true;
                    break;
                case AudioDeviceTarget.RightHandset:
                    isDeviceUsable = _audioDeviceManager.RightHandset?.IsUsable ?? true;
                    break;
            }

            if (isDeviceUsable == false)
            {
                AlertUnusableDevice(currentDeviceTarget, AlertReason.CanMakeCall);
                return false;
            }

            return true;
        }               

        /// <summary>
        /// Ignored unless the lines are registered. It checks the device of each online live call
        /// that has a real target and returns after the first unusable one, so one change produces
        /// at most one alert.
        /// </summary>
        private void AudioDeviceChanged(AudioDeviceChangedInfo audioDeviceChangedInfo)
        {
            if (_pbxStartManager.RegisterState != PbxRegisterState.Registered) return;            

            // Calls in other states are left out, and so are calls whose target is the
            // (AudioDeviceTarget)(-1) marker.
            var liveCalls = _callStore.LiveCalls.Where(c => c.CallState == CallUiStates.Online && !(c.DeviceTarget == (AudioDeviceTarget)(-1)));
            foreach (var liveCall in liveCalls)
            {
                if (!CheckAndAlertUnusableDevice(liveCall.DeviceTarget, AlertReason.DeviceChangedOnLiveCall))
                {
                    return;
                }
            }            
        }

        /// <summary>
        /// Uses the same lookup as CanMakeCall but without the registration check. A target outside
        /// the three cases keeps the initial false and is reported as unusable. Returns false after
        /// alerting.
        /// </summary>
        private bool CheckAndAlertUnusableDevice(AudioDeviceTarget audioDeviceTarget, AlertReason alertReason)
        {                                     
            var isDeviceUsable = false;
            switch (audioDeviceTarget)
            {                
                case AudioDeviceTarget.Microphone:
                    isDeviceUsable = _audioDeviceManager.Microphone?.IsUsable ?? true;
                    break;
                case AudioDeviceTarget.LeftHandset:
                    isDeviceUsable = _audioDeviceManager.LeftHandset?.IsUsable ?? true;
                    break;
                case AudioDeviceTarget.RightHandset:
                    isDeviceUsable = _audioDeviceManager.RightHandset?.IsUsable ?? true;
                    break;                             
            }
            if (isDeviceUsable == false)
            {                
                AlertUnusableDevice(audioDeviceTarget, alertReason);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Each call adds another handler, so Setup must be paired with TearDown; otherwise one
        /// device change alerts more than once.
        /// </summary>
        public void Setup()
        {
            _audioDeviceManager.OnDeviceChanged += AudioDeviceChanged;
        }

        public void TearDown()
        {
            _audioDeviceManager.OnDeviceChanged -= AudioDeviceChanged;
        }
    }
}
