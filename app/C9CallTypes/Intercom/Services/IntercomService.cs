/*
 * Loads intercom settings (do-not-disturb, dynamic receive-call mode and SIP dynamic auto-answer)
 * from the user preference cache at login, and plays, stops, silences and unsilences intercom
 * tones through the sound player at a volume taken from the tone preference. A setting change is
 * written into the cached general preferences, serialized to JSON and partially saved, and a
 * failed save rolls the cached value and the property back. Turning DND on updates the button
 * board and function keys, forces auto-answer off and saves that, then queues the sound player
 * update on the gateway queue. Listeners hear of receive-call mode changes only after a successful
 * save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using C9CallTypes.Intercom.Contracts.Connection;
using C9CallTypes.Intercom.Contracts.Services;
using C9CallTypes.Intercom.Contracts.Services.UserService;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.Models;
using DrameNix.Common.Events;
using DrameNix.Common.FunctionKeys;
using DrameNix.Common.Notification;
using DrameNix.Common.PartialSave;
using C9ButtonBoard.Contracts.Services;
using Prism.Events;
using Prism.Mvvm;
using C9CallTypes.Intercom.Contracts;

namespace C9CallTypes.Intercom.Services
{
    public class IntercomService : BindableBase, IIntercomService
    {
        /// <summary>
        /// These listeners are notified after a successful receive-call mode save, and
        /// RegisterListener keeps at most one entry for each listener.
        /// </summary>
        private IList<IIntercomListener> _listeners;

        private readonly ILogService _logService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        private readonly IGatewayService _gatewayService;
        private Dictionary<string, bool> Intercoms { get; }

        private readonly IButtonBoardService _buttonBoardService;
        private readonly ISoundPlayer _soundPlayer;
        private readonly IFunctionKeyService _functionKeyService;

        private const float DefaultVolume = 0.125f;
        
        private bool _isDnd;
        private bool _isSipAutoAnswer;
        private ReceiveCallMode _dynamicReceiveCallState;
        /// <summary>
        /// Holds the value that the last DynamicReceiveCallState assignment replaced, which is what
        /// a failed save restores.
        /// </summary>
        private ReceiveCallMode _previousDynamicReceiveCallState;

        public IntercomService(ILogService logService, IEventAggregator eventAggregator,
            IUserPreferenceCacheService userPreferenceCacheService, IApplicationSettingsCacheService applicationSettingsCacheService,
            IGatewayService gatewayService, IButtonBoardService buttonBoardService, ISoundPlayer soundPlayer, IFunctionKeyService functionKeyService)
        {
            _logService = logService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _applicationSettingsCacheService = applicationSettingsCacheService;
            _gatewayService = gatewayService;

            Intercoms = new Dictionary<string, bool>();

            // Settings are read from preferences only when LoginCompleted is published, so until
            // then they keep their default values.
            eventAggregator.GetEvent<LoginCompleted>().Subscribe(OnLoginCompleted);
            
            _buttonBoardService = buttonBoardService;
            _soundPlayer = soundPlayer;
            _functionKeyService = functionKeyService;

            // Lists every ReceiveCallMode value in the order Enum.GetValues returns them, for
            // choosing a mode.
            ReceiveCallModeTypes = new List<ReceiveCallMode>(((IEnumerable<ReceiveCallMode>)Enum.GetValues(typeof(ReceiveCallMode))).Cast<ReceiveCallMode>());
            _listeners = new List<IIntercomListener>();
        }

        private void OnLoginCompleted(UserInfo obj)
        {
            // IsDnd is assigned first so that, when DND is on, the auto-answer setter below stores
            // false even if the saved preference is true, and a change of IsDnd to true also saves
            // auto-answer as false.
            IsDnd = _userPreferenceCacheService.General.IcmDoNotDisturb;
            DynamicReceiveCallState = _userPreferenceCacheService.General.DynamicIntercomReceiveCallMode;
            IsSipDynamicAutoAnswer = _userPreferenceCacheService.General.SipDynamicIcmAutoAnswer;
        }

        /// <summary>
        /// The preference is in decibels and becomes a linear gain times 100, for example -20 dB
        /// gives 10^(-1) * 100 = 10. A preference of zero means unset and falls back to
        /// DefaultVolume times 100, so 0 dB never gives 100.
        /// </summary>
        private float IntercomToneVolume()
        {
            return _userPreferenceCacheService.General.IcmTonesVolume != 0
                ? (float)Math.Pow(10.0, _userPreferenceCacheService.General.IcmTonesVolume / 20f) * 100
                : DefaultVolume * 100;
        }

        public IEnumerable<ReceiveCallMode> ReceiveCallModeTypes { get; }

        /// <summary>
        /// The save is started but its task is not awaited here, so a failed save reverts the mode
        /// only once the save completes.
        /// </summary>
        public void OnSetDynamicIntercomAutoAnswer(ReceiveCallMode autoAnswer)
        {
            DynamicReceiveCallState = autoAnswer;
            OnSetDynamicIntercomReceiveCallState();
        }

        public void OnLogOff()
        {
            // The setter's side effects run only if DND was on, because SetProperty reports no
            // change otherwise.
            IsDnd = false;
        }

        public bool IsDnd
        {
            get => _isDnd;
            set
            {
                // SetProperty returns false for an unchanged value, so assigning the same value
                // again does not re-notify the button board, function keys or sound player.
                if (!SetProperty(ref _isDnd, value)) return;

                //Notify and update buttonboard when DND is enabled/disabled
                _buttonBoardService.OnIntercomDnDChanged(_isDnd);
                _functionKeyService.UpdateFunctionKeyState(MappedFunctionKey.DndIntercom, value ? FunctionState.On : FunctionState.Off);

                if (_isDnd)
                {
                    // Not awaited, so the setter carries on while the false auto-answer value is
                    // still being saved.
                    DndSetSipDynamicIntercomAutoAnswer();
                }

                // The lambda reads _isDnd when the gateway queue runs it, so it applies the value
                // current at that moment rather than the value at queuing time.
                _gatewayService.RunOnGatewayQueue(_ =>
                {
                    _soundPlayer.SetIntercomDoNotDisturb(_isDnd);
                });
            }
        }

        public bool IsEditingMode { get; set; } = false;

        public bool IsSipDynamicAutoAnswer
        {
            get => _isSipAutoAnswer;
            set
            {
                if (IsDnd) // Do not allow DND and Auto Answer to be checked at the same time
                {
                    // Any value, true included, is stored as false while DND is on.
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
                // The old value is recorded even when the new one is equal, so after an unchanged
                // assignment the previous and current states are the same.
                _previousDynamicReceiveCallState = _dynamicReceiveCallState;
                SetProperty(ref _dynamicReceiveCallState, value);
            }
        }

        public void IntercomCallURing(string intercomId, bool priority, bool isSilenced)
        {
            // A silenced ring still starts, at volume 0 and flagged as silenced, and
            // IntercomUnSilenceURing later passes the preference-derived volume for that intercom
            // id.
            _soundPlayer.PlayNotification(new IntercomURingTone("CallPendingTone",
                RingCadence.Continuous,
                isSilenced ? 0f : IntercomToneVolume(), intercomId, isSilenced));
        }

        public void IntercomStopURing(string intercomId)
        {
            _soundPlayer.StopNotification(intercomId);
        }

        public void IntercomCallIRing(string intercomId, AudioDeviceTarget device)
        {
            _soundPlayer.PlayRingBack(device, new RingBackTone("CallWaitingTone", RingCadence.Continuous, IntercomToneVolume(), intercomId, device));
        }

        public void IntercomStopIRing(string intercomId)
        {
            _soundPlayer.StopRingBack(intercomId);
        }

        public void IntercomSilenceURing(string intercomId)
        {
            _soundPlayer.Silence(intercomId);
        }

        public void IntercomUnSilenceURing(string intercomId)
        {
            _soundPlayer.UnSilence(intercomId, IntercomToneVolume());
        }

        public void PlayConfirmationTone(string intercomId, AudioDeviceTarget device)
        {
            _soundPlayer.QuickPlay("ConfirmationTone", RingCadence.Continuous, IntercomToneVolume(), device);
        }

        public void PlayErrorTone(AudioDeviceTarget audioDevice, string intercomId)
        {
            _soundPlayer.QuickPlay("ErrorTone", RingCadence.Continuous, IntercomToneVolume(), audioDevice);
        }

        public async Task<bool> OnSetDynamicIntercomReceiveCallState()
        {
            // The mode is stored as its enum name string.
            _userPreferenceCacheService.General.DynamicIntercomReceiveCall = DynamicReceiveCallState.ToString();

            var jsonString = _userPreferenceCacheService.General.ToJson();
            var success = await _userPreferenceCacheService.PartialSaveAsync(jsonString,
                _userPreferenceCacheService.General.GetReflectionPath());

            // Example: previous mode A, new mode B, save fails. The cached string goes back to A,
            // and reassigning the property makes the state A while
            // _previousDynamicReceiveCallState becomes B.
            if (!success)
            {
                _userPreferenceCacheService.General.DynamicIntercomReceiveCall = _previousDynamicReceiveCallState.ToString();
                DynamicReceiveCallState = _previousDynamicReceiveCallState;
            }
            else
            {
                // Listeners are told only on success, and null entries are skipped.
                _logService.Kpi($"Dynamic Intercom Receive Call updated to {DynamicReceiveCallState} from {_previousDynamicReceiveCallState}.");

                foreach (var listener in _listeners)
                {
                    listener?.AutoUpdateToggled(DynamicReceiveCallState);
                }
            }

            return success;
        }

        /// <summary>
        /// If user toggle Sip dynamic intercom auto answer, value will be update to UserPreferenceCacheService
        /// </summary>
        public async Task<bool> OnToggleSipDynamicIntercomAutoAnswer()
        {
            // The whole general preferences section is serialized and partially saved under its
            // reflection path.
            _userPreferenceCacheService.General.SipDynamicIcmAutoAnswer = IsSipDynamicAutoAnswer;

            var jsonString = _userPreferenceCacheService.General.ToJson();
            var success = await _userPreferenceCacheService.PartialSaveAsync(jsonString,
                _userPreferenceCacheService.General.GetReflectionPath());

            if (!success)
            {
                // The rollback inverts the current value, so if true failed to save, both the
                // cache and the property become false. While DND is on, the property setter stores
                // false whatever value it is given.
                _userPreferenceCacheService.General.SipDynamicIcmAutoAnswer = !IsSipDynamicAutoAnswer;
                IsSipDynamicAutoAnswer = !IsSipDynamicAutoAnswer;
            }

            return success;
        }

        /// <summary>
        /// If user DND is enabled, Sip dynamic intercom auto answer will turn off(to be false)
        /// </summary>
        private async Task<bool> DndSetSipDynamicIntercomAutoAnswer()
        {
            // The chained assignment stores false in both the property and the cached preference,
            // because an assignment expression yields the assigned value.
            _userPreferenceCacheService.General.SipDynamicIcmAutoAnswer = IsSipDynamicAutoAnswer = false;

            var jsonString = _userPreferenceCacheService.General.ToJson();
            return await _userPreferenceCacheService.PartialSaveAsync(jsonString,
                _userPreferenceCacheService.General.GetReflectionPath());
        }

        public void RegisterListener(IIntercomListener listener)
        {
            // The Contains check keeps a listener from being added, and so notified, twice.
            if (!_listeners.Contains(listener))
            {
                _listeners.Add(listener);
            }
        }

        public void UnregisterListener(IIntercomListener listener)
        {
            // Removes one occurrence, and a listener that is not registered is ignored.
            _listeners.Remove(listener);
        }
    }
}
