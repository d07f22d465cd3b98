/*
 * Keeps the user's intercom settings in step between the UI, the saved user preferences and the
 * audio layer, and plays the intercom tones. After the LoginCompleted event, do-not-disturb, the
 * receive-call mode and SIP auto-answer are loaded from cached preferences, and the tone players'
 * volume is set. Changes to the receive-call mode and to auto-answer are saved through a partial
 * preference save and rolled back in memory if the save fails. A successful mode change is sent to
 * every registered listener, and turning do-not-disturb on also forces SIP auto-answer off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MineTra.Contracts;
using DrameNix.Common.Components.ApplicationConfiguration;
using C9CallTypes.Intercom.Contracts.Services;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState.Models;
using DrameNix.Common.Events;
using DrameNix.Common.FunctionKeys;
using DrameNix.Common.Notification;
using DrameNix.Common.PartialSave;
using DrameNix.Contracts;
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Services;
using Prism.Events;
using Prism.Mvvm;
using C9Logging.Contracts;

namespace QuabeVia.Components.DialBoard
{
    public class IntercomService : BindableBase, IIntercomService, INotifiable<IIntercomListener>
    {
        private Dictionary<string, bool> Intercoms { get; }

        private IList<IIntercomListener> _listeners;
        private readonly ILogService _logService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        private readonly IGatewayService _gatewayService;
        private readonly IButtonBoardService _buttonBoardService;
        private readonly ISoundPlayer _soundPlayer;
        private readonly IFunctionKeyService _functionKeyService;

        /// <summary>
        /// Fraction of full volume used when the preference is zero; IntercomToneVolume scales it
        /// to 12.5.
        /// </summary>
        private const float DefaultVolume = 0.125f;

        private bool _isDnd;
        private ReceiveCallMode _dynamicReceiveCallState;
        /// <summary>
        /// Holds the value from before the last assignment to DynamicReceiveCallState; it is used
        /// to roll back a failed save and to log a successful one.
        /// </summary>
        private ReceiveCallMode _previousDynamicReceiveCallState;
        public IEnumerable<ReceiveCallMode> ReceiveCallModeTypes { get; }

        private readonly AudioPlayer _ringbackTonePlayer = new AudioPlayer();
        private readonly AudioPlayer _confirmationErrorPlayer = new AudioPlayer();
        private bool _isSipAutoAnswer;

        public IntercomService(ILogService logService, IEventAggregator eventAggregator,
            IUserPreferenceCacheService userPreferenceCacheService,
            IApplicationSettingsCacheService applicationSettingsCacheService, IGatewayService gatewayService,
            IButtonBoardService buttonBoardService,
            ISoundPlayer soundPlayer, IFunctionKeyService functionKeyService)
        {
            _logService = logService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _applicationSettingsCacheService = applicationSettingsCacheService;
            _gatewayService = gatewayService;
            Intercoms = new Dictionary<string, bool>();
            // Preferences are only read once login completes, so until then the properties keep
            // their defaults.
            eventAggregator.GetEvent<LoginCompleted>().Subscribe(OnLoginCompleted);
            _buttonBoardService = buttonBoardService;
            _soundPlayer = soundPlayer;
            _functionKeyService = functionKeyService;
            ReceiveCallModeTypes = new List<ReceiveCallMode>(Enum.GetValues(typeof(ReceiveCallMode)).Cast<ReceiveCallMode>());
            _listeners = new List<IIntercomListener>();

        }

        private void OnLoginCompleted(UserInfo userInfo)
        {
            // IsDnd is set before IsSipDynamicAutoAnswer, so a saved auto-answer of true is forced
            // to false when do-not-disturb is on.
            IsDnd = _userPreferenceCacheService.General.IcmDoNotDisturb;
            DynamicReceiveCallState = _userPreferenceCacheService.General.DynamicIntercomReceiveCallMode;
            IsSipDynamicAutoAnswer = _userPreferenceCacheService.General.SipDynamicIcmAutoAnswer;
            _confirmationErrorPlayer.SetVolume(IntercomToneVolume());
            _ringbackTonePlayer.SetVolume(IntercomToneVolume());
        }

        private float IntercomToneVolume()
        {
            // The preference is read as decibels, and the result is 10^(dB/20) times 100, so -20
            // gives 10 and -6 gives about 50.1. Zero is treated as unset and gives 12.5 rather
            // than 100.
            if (_userPreferenceCacheService.General.IcmTonesVolume == 0)
            {
                return DefaultVolume * 100f;
            }
            return (float)Math.Pow(10, _userPreferenceCacheService.General.IcmTonesVolume / 20f) *
                   100f;
        }

        public void OnSetDynamicIntercomAutoAnswer(ReceiveCallMode autoAnswer)
        {
            // The new mode is applied to the property first, so the save below can persist it and
            // roll back to the mode it replaced.
            DynamicReceiveCallState = autoAnswer;
            OnSetDynamicIntercomReceiveCallState();
        }

        public void OnLogOff()
        {
            IsDnd = false;
        }
        
        public bool IsDnd
        {
            get => _isDnd;
            set
            {
                // Setting the same value again does nothing, so there is no button board, function
                // key or sound player update.
                if (!SetProperty(ref _isDnd, value))
                {
                    return;
                }
                
                _buttonBoardService.OnIntercomDnDChanged(_isDnd);
                _functionKeyService.UpdateFunctionKeyState(MappedFunctionKey.IcmDnD, value ? FunctionState.Toggled : FunctionState.Default);

                if (_isDnd)
                {
                    // Turning do-not-disturb on clears SIP auto-answer and saves that to
                    // preferences; turning it off leaves auto-answer off.
                    DndSetSipDynamicIntercomAutoAnswer();
                }
                
                // The sound player change runs on the gateway queue and reads _isDnd when it runs,
                // not when it was queued.
                _gatewayService.RunOnGatewayQueue(x =>
                {
                    _soundPlayer.SetIntercomDoNotDisturb(_isDnd);
                });
            }
        }

        public bool IsSipDynamicAutoAnswer
        {
            get => _isSipAutoAnswer;
            set
            {
                // While do-not-disturb is on, any assignment stores false, so auto-answer cannot
                // be enabled until do-not-disturb is turned off.
                if (IsDnd)
                {
                    SetProperty(ref _isSipAutoAnswer, false);
                    return;
                }
                
                SetProperty(ref _isSipAutoAnswer, value);
            }
        }

        public ReceiveCallMode DynamicReceiveCallState
        {
            get => _dynamicReceiveCallState;
            set
            {
                // The previous value is recorded even when the new value equals the current one,
                // so after two assignments of the same mode, both fields hold that mode.
                _previousDynamicReceiveCallState = _dynamicReceiveCallState;
                SetProperty(ref _dynamicReceiveCallState, value);
            }
        }

        public void IntercomCallURing(string intercomId, bool priority)
        {
            // The tone is keyed by the intercom id, which IntercomStopURing passes to stop the
            // same notification.
            _soundPlayer.PlayNotification(new IntercomURingTone("CallPendingTone", RingCadence.DynamicIntercomUrgent, IntercomToneVolume(), intercomId));
        }

        public void IntercomStopURing(string intercomId)
        {
            _soundPlayer.StopNotification(intercomId);
        }
        
        public void IntercomCallIRing(string intercomId, AudioDeviceTarget device)
        {
            // Ringback is played on the given device and keyed by the intercom id for
            // IntercomStopIRing.
            _soundPlayer.PlayRingBack(device,
                new RingBackTone("CallWaitingTone", RingCadence.DynamicIntercomRingback,
                    IntercomToneVolume(), intercomId, device));
        }
        
        public void IntercomStopIRing(string intercomId)
        {
            _soundPlayer.StopRingBack(intercomId);
        }

        public void PlayConfirmationTone(string intercomId, AudioDeviceTarget device)
        {
            _soundPlayer.QuickPlay(
                "ConfirmationTone",
                RingCadence.DynamicIntercomUrgent,
                IntercomToneVolume(), device);
        }

        public void PlayErrorTone(AudioDeviceTarget audioDevice, string intercomId)
        {
            _soundPlayer.QuickPlay(
                "ErrorTone",
                RingCadence.DynamicIntercomUrgent,
                IntercomToneVolume(), audioDevice);
        }

        public async Task<bool> OnSetDynamicIntercomReceiveCallState()
        {
            // The mode is written as its enum name into the cached General preferences, which are
            // then serialised whole and saved at their reflection path.
            _userPreferenceCacheService.General.DynamicIntercomReceiveCall =
                DynamicReceiveCallState.ToString();

            var request = _userPreferenceCacheService.General.ToJson();

            var success = await _userPreferenceCacheService.PartialSaveAsync(request,
                _userPreferenceCacheService.General.GetReflectionPath(
                    _userPreferenceCacheService.General));

            if (!success)
            {
                // On failure, both the cached preference and the property are reset, and assigning
                // the property makes _previousDynamicReceiveCallState the rejected mode. For
                // example, switching from A to B and failing leaves the state at A with the
                // previous value B.
                _userPreferenceCacheService.General.DynamicIntercomReceiveCall =
                    _previousDynamicReceiveCallState.ToString();
                DynamicReceiveCallState = _previousDynamicReceiveCallState;
            }
            else
            {
                _logService.Kpi(
                    $"Dynamic Intercom Receive Call updated to {DynamicReceiveCallState} from {_previousDynamicReceiveCallState}.");

                // Listeners are told only after a successful save, and null entries are skipped.
                foreach (var listener in _listeners)
                {
                    listener?.AutoUpdateToggled(DynamicReceiveCallState);
                }
            }

            return success;
        }

        public async Task<bool> OnToggleSipDynamicIntercomAutoAnswer()
        {
            // Persists the current property value, so the property must already hold the new
            // setting; on a failed save, both the preference and the property are inverted back.
            _userPreferenceCacheService.General.SipDynamicIcmAutoAnswer = IsSipDynamicAutoAnswer;

            var request = _userPreferenceCacheService.General.ToJson();

            var success = await _userPreferenceCacheService.PartialSaveAsync(request,
                _userPreferenceCacheService.General.GetReflectionPath(_userPreferenceCacheService.General));

            if (!success)
            {
                _userPreferenceCacheService.General.SipDynamicIcmAutoAnswer = !IsSipDynamicAutoAnswer;
                IsSipDynamicAutoAnswer = !IsSipDynamicAutoAnswer;
            }

            return success;
        }

        private async Task<bool> DndSetSipDynamicIntercomAutoAnswer()
        {
            // Both the property and the cached preference become false before the preferences are
            // saved.
            _userPreferenceCacheService.General.SipDynamicIcmAutoAnswer = IsSipDynamicAutoAnswer = false;

            var request = _userPreferenceCacheService.General.ToJson();

            return await _userPreferenceCacheService.PartialSaveAsync(request,
                _userPreferenceCacheService.General.GetReflectionPath(_userPreferenceCacheService.General));
        }

        public void RegisterListener(IIntercomListener listener)
        {
            // Registering the same listener twice has no effect, so each listener is notified once
            // per change.
            if (!_listeners.Contains(listener))
            {
                _listeners.Add(listener);
            }
        }

        public void UnregisterListener(IIntercomListener listener)
        {
            _listeners.Remove(listener);
        }
    }
}
