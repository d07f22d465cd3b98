/*
 * Tracks the bottom dial pad flyout: its mode (hidden, a number pad for a new call, or a dial-tone
 * pad that sends digits into a live call), the call it targets, the audio device it targets, and
 * flags for which devices carry an active online call. ToggleDialPad and SwitchMode pick the mode
 * from the call store and the device preselection. After that, call-ended events, preselection
 * changes, device toggles and property changes on the target call keep the target consistent or
 * close the pad. Call-ended handling and SwitchMode are queued on the dispatcher before they touch
 * bound properties.
 */
using Prism.Mvvm;
using Prism.Events;
using Prism.Commands;
using System.Linq;
using DrameNix.Common.Events;
using DrameNix.Common.Pbx;
using DrameNix.Common.Pbx.Models;
using DrameNix.Common.Components.Audio;
using MineTra.Contracts;
using DrameNix.Common.DispatcherProvider;
using DalbeDex.Common.Components.CallManager;
using System.ComponentModel;
using System.Windows.Input;

namespace DalbeDex.Common.Components.Services.DialPadService
{ 
    public class DialPadService : BindableBase, IDialPadService
    {
        private readonly ICallStore _callStore;
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly IFlyoutManager _flyoutManager;

        private DialPadMode _state = DialPadMode.Hidden;
        private CallModel _targetCall;
        private AudioDeviceTarget _targetDevice;
        private bool _isInDialToneMode = false;
        private bool _isRightHandSetOnCall;
        private bool _isMicrophoneOnCall;
        private bool _isLeftHandSetOnCall;
        /// <summary>
        /// True only while this class calls ReleaseDevicePreselect, so a preselection-changed
        /// callback raised synchronously inside that call is not fed back into
        /// FollowDeviceTargetChange.
        /// </summary>
        private bool _ignorePreselectionChange = false;

        public DialPadService(
            IAudioDeviceManager audioDeviceManager,
            ICallStore callStore,
            IDeviceExclusivityService deviceExclusivityService,
            IEventAggregator eventAggregator,
            IDispatcherProvider dispatcherProvider,
            IFlyoutManager flyoutManager)
        {
            AudioDeviceManager = audioDeviceManager;
            DeviceExclusivityService = deviceExclusivityService;
            _callStore = callStore;
            _dispatcherProvider = dispatcherProvider;
            _flyoutManager = flyoutManager;

            // The event payload is ignored; OnPbxCallEnded works from the call store's current
            // state.
            eventAggregator.GetEvent<PbxCallEnded>().Subscribe(_ => OnPbxCallEnded());
            // A preselection change retargets the pad unless this class caused it or the device is
            // already the target.
            audioDeviceManager.OnPreselectedDeviceChanged((d) =>
            {
                if (!_ignorePreselectionChange && TargetDevice != d)
                    FollowDeviceTargetChange(d);
            });

            // The parameter must be a boxed AudioDeviceTarget. The pad follows the chosen device
            // first, then the preselection is released with the guard flag raised so its change
            // callback does not run FollowDeviceTargetChange again.
            ToggleDeviceCommand = new DelegateCommand<object>((o) =>
            {
                FollowDeviceTargetChange((AudioDeviceTarget)o);
                _ignorePreselectionChange = true;
                audioDeviceManager.ReleaseDevicePreselect();
                _ignorePreselectionChange = false;
            });
        }

        public event System.Action<DialPadMode> DialPadModeChanged;

        /// <summary>
        /// Called after a call's device was switched: the on-call flags are recomputed, and if that
        /// call is the dial-tone target the pad's device follows it, e.g. a target moved to
        /// RightHandset sets TargetDevice to RightHandset.
        /// </summary>
        public void OnDeviceToggled(CallModel call)
        {
            RefreshOnCallStatuses();

            if (DialPadState == DialPadMode.NumPadDialTone && TargetCall == call)
            {
                TargetDevice = call.DeviceTarget;
            }
        }
        private void RefreshOnCallStatuses()
        {
            // Materialized once so the three Any checks scan one snapshot instead of querying the
            // store three times.
            var calls = _callStore.GetActiveOnlineCalls().ToList();

            IsLeftHandSetOnCall = calls.Any(c => c.DeviceTarget == AudioDeviceTarget.LeftHandset);
            IsRightHandSetOnCall = calls.Any(c => c.DeviceTarget == AudioDeviceTarget.RightHandset);
            IsMicrophoneOnCall = calls.Any(c => c.DeviceTarget == AudioDeviceTarget.Microphone);
        }

        private void OnPbxCallEnded()
        {
            // Queued on the dispatcher, which runs it asynchronously, because it sets bound
            // properties and can close the flyout.
            _dispatcherProvider.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                RefreshOnCallStatuses();

                if (DialPadState == DialPadMode.NumPadDialTone)
                {
                    // the bottom dialpad is in the dialtone mode, and the target call was ended
                    if (TargetCall == null || TargetCall.CallState != CallUiStates.Active)
                    {
                        // The pad retargets to the expanded call only if that call is Active;
                        // otherwise TargetCall becomes null and the device falls back to the PBX
                        // default.
                        TargetCall = _callStore.ExpandedActiveCall?.CallState == CallUiStates.Active ? _callStore.ExpandedActiveCall : null;
                        TargetDevice = TargetCall?.DeviceTarget ?? AudioDeviceManager.PbxDefaultDevice;
                    }

                    // closes the bottom dialpad if it's open and there is no more active calls
                    if (TargetCall == null && _flyoutManager.IsBottomFlyoutOpen)
                        CloseDialPad();
                }
            }));
        }

        /// <summary>
        /// Only non-blank text that grew releases the preselection; deleting characters leaves it.
        /// previous is dereferenced, so it must be non-null whenever current is non-blank.
        /// </summary>
        public void OnTextChanged(string previous, string current)
        {
            if (!string.IsNullOrWhiteSpace(current) && previous.Length < current.Length)
            {
                _ignorePreselectionChange = true;
                AudioDeviceManager.ReleaseDevicePreselect();
                _ignorePreselectionChange = false;
            }
        }

        /// <summary>
        /// None maps to the PBX default device. In dial-tone mode the call and device change
        /// together, and only if the store has an active call on the new device; otherwise nothing
        /// changes. In other modes only the device changes.
        /// </summary>
        public void FollowDeviceTargetChange(AudioDeviceTarget deviceTarget)
        {
            if (deviceTarget == AudioDeviceTarget.None)
                deviceTarget = AudioDeviceManager.PbxDefaultDevice;

            if (DialPadState == DialPadMode.NumPadDialTone)
            {
                var newTargetCall = _callStore.GetActiveCallWithDevice(deviceTarget);
                if (newTargetCall != null)
                {
                    TargetCall = newTargetCall;
                    TargetDevice = deviceTarget;
                }
            }
            else
            {
                TargetDevice = deviceTarget;
            }
        }

        public IAudioDeviceManager AudioDeviceManager { get; }

        private IDeviceExclusivityService DeviceExclusivityService { get; }

        public DialPadMode DialPadState
        {
            get
            {
                return _state;
            }
            private set
            {
                // SetProperty returns true only on a real change, so DialPadModeChanged fires once
                // per transition, after PropertyChanged.
                if (SetProperty(ref _state, value))
                    DialPadModeChanged?.Invoke(_state);
            }
        }
        
        public AudioDeviceTarget TargetDevice
        {
            get
            {
                return _targetDevice;
            }
            private set
            {
                SetProperty(ref _targetDevice, value);
            }
        }

        public CallModel TargetCall
        {
            get
            {
                return _targetCall;
            }
            private set
            {
                // The handler moves from the old call to the new one, so only the current target
                // is observed; assigning the same call again removes and re-adds it, which leaves
                // one subscription.
                if (_targetCall != null)
                    _targetCall.PropertyChanged -= TargetCallModelRaisePropertyChanged;
                SetProperty(ref _targetCall, value);
                if (value != null)
                    value.PropertyChanged += TargetCallModelRaisePropertyChanged;
            }
        }

        public bool IsLeftHandSetOnCall
        {
            get
            {
                return _isLeftHandSetOnCall;
            }
            private set
            {
                SetProperty(ref _isLeftHandSetOnCall, value);
            }
        }

        public bool IsRightHandSetOnCall
        {
            get
            {
                return _isRightHandSetOnCall;
            }
            private set
            {
                SetProperty(ref _isRightHandSetOnCall, value);
            }
        }

        public bool IsMicrophoneOnCall
        {
            get
            {
                return _isMicrophoneOnCall;
            }
            private set
            {
                SetProperty(ref _isMicrophoneOnCall, value);
            }
        }

        public bool IsInDialToneMode
        {
            get
            {
                return _isInDialToneMode;
            }
            private set
            {
                SetProperty(ref _isInDialToneMode, value);
            }
        }

        public ICommand ToggleDeviceCommand { get; }

        public void ToggleDialPad(ToggleDialPadLogic logic, bool allowDialToneMode = true)
        {
            // If toggling closed the flyout, the method returns without touching the mode or the
            // target.
            _flyoutManager.ToggleFlyout(FlyoutLocation.Bottom, NavigationUris.Dialpad);

            if (!_flyoutManager.IsBottomFlyoutOpen)
                return;

            RefreshOnCallStatuses();

            // PbxStartManager honours allowDialToneMode, BottomDialPad looks only at the call on
            // the PBX default device, and TopDialPad targets the expanded call if it is Active and
            // otherwise opens for a new call.
            switch (logic)
            {
                case ToggleDialPadLogic.PbxStartManager:
                    TrySetDialToneMode(allowDialToneMode);
                    break;

                case ToggleDialPadLogic.BottomDialPad:
                    TrySetDialToneModeSearchBar();
                    break;

                case ToggleDialPadLogic.TopDialPad:
                    TargetCall = _callStore.ExpandedActiveCall?.CallState == CallUiStates.Active ? _callStore.ExpandedActiveCall : null;
                    if (TargetCall != null)
                        SetDialToneMode();
                    else
                        SetNewCallMode();
                    break;
            }
        }

        /// <summary>
        /// A false argument always ends in new-call mode.
        /// </summary>
        public void SwitchMode(bool dialTone)
        {
            _dispatcherProvider.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                RefreshOnCallStatuses();
                TrySetDialToneMode(dialTone);
            }));
        }
        /// <summary>
        /// An existing TargetCall is kept. Otherwise the call on a preselected device is taken. If
        /// there is none and IsAudioDevicePreSelected is true, no call is chosen; with no such
        /// preselection, the first active online call is used. Without a target, or when disabled,
        /// new-call mode results.
        /// </summary>
        public void TrySetDialToneMode(bool enable)
        {
            if (enable)
            {
                if (TargetCall == null)
                {
                    TargetCall = GetPreselectedCall() 
                        ?? (IsAudioDevicePreSelected() ? (CallModel)null : _callStore.GetActiveOnlineCalls().FirstOrDefault());
                }

                if (TargetCall != null)
                {
                    SetDialToneMode();
                    return;
                }
            }

            SetNewCallMode();
        }

        private void TrySetDialToneModeSearchBar()
        {
            // Dial-tone mode needs an active call on the PBX default device and no handset or
            // microphone preselection; otherwise new-call mode is used, while TargetCall still
            // holds the found call.
            TargetCall = GetCallWithDevice(AudioDeviceManager.PbxDefaultDevice);
            if (TargetCall != null && !IsAudioDevicePreSelected())
                SetDialToneMode();
            else
                SetNewCallMode();
        }

        private void SetDialToneMode()
        {
            IsInDialToneMode = true;
            DialPadState = DialPadMode.NumPadDialTone;
            TargetDevice = TargetCall.DeviceTarget;
        }

        /// <summary>
        /// Preselections None and All fall back to the PBX default device; e.g. LeftHandset stays
        /// LeftHandset, and All becomes PbxDefaultDevice.
        /// </summary>
        private void SetNewCallMode()
        {
            IsInDialToneMode = false;
            DialPadState = DialPadMode.NumPad;
            TargetDevice = AudioDeviceManager.PreSelectedDevice != AudioDeviceTarget.None && AudioDeviceManager.PreSelectedDevice != AudioDeviceTarget.All ?
                AudioDeviceManager.PreSelectedDevice :
                AudioDeviceManager.PbxDefaultDevice;
        }

        /// <summary>
        /// True only for LeftHandset, RightHandset or Microphone, so None and All give false.
        /// </summary>
        private bool IsAudioDevicePreSelected()
        {
            return AudioDeviceManager.PreSelectedDevice == AudioDeviceTarget.LeftHandset ||
                AudioDeviceManager.PreSelectedDevice == AudioDeviceTarget.RightHandset ||
                AudioDeviceManager.PreSelectedDevice == AudioDeviceTarget.Microphone;
        }

        /// <summary>
        /// The flyout is closed and the target dropped only if the pad is open or in a non-hidden
        /// mode. The mode becomes Hidden in every case, which raises DialPadModeChanged only if it
        /// was not Hidden already.
        /// </summary>
        public void CloseDialPad()
        {
            if (DialPadState != DialPadMode.Hidden || _flyoutManager.IsBottomFlyoutOpen)
            {
                _flyoutManager.CloseFlyout(FlyoutLocation.Bottom);
                if (TargetCall != null)
                {
                    TargetCall.PropertyChanged -= TargetCallModelRaisePropertyChanged;
                    TargetCall = null;
                }
            }
            DialPadState = DialPadMode.Hidden;
        }

        /// <summary>
        /// In dial-tone mode the pad closes when the target call leaves Active or stops being
        /// active on the UI; other properties and other modes are ignored.
        /// </summary>
        private void TargetCallModelRaisePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (TargetCall == null || DialPadState != DialPadMode.NumPadDialTone)
                return;

            if ((e.PropertyName.Equals(nameof(CallModel.CallState)) && TargetCall.CallState != CallUiStates.Active) ||
                (e.PropertyName.Equals(nameof(CallModel.IsActiveOnUi)) && !TargetCall.IsActiveOnUi))
            {
                CloseDialPad();
            }
        }

        /// <summary>
        /// Checks the left handset, then the right handset, then the microphone; the first
        /// preselected one decides, and if it has no call the result is null without trying the
        /// others.
        /// </summary>
        private CallModel GetPreselectedCall()
        {
            if (AudioDeviceManager.IsLeftHandsetPreselected)
                return GetCallWithDevice(AudioDeviceTarget.LeftHandset);
            else if (AudioDeviceManager.IsRightHandsetPreselected)
                return GetCallWithDevice(AudioDeviceTarget.RightHandset);
            else if (AudioDeviceManager.IsMicrophonePreselected)
                return GetCallWithDevice(AudioDeviceTarget.Microphone);
            return null;
        }

        private CallModel GetCallWithDevice(AudioDeviceTarget device)
        {
            return _callStore.GetActiveOnlineCalls().FirstOrDefault(c => c.DeviceTarget == device);
        }

        public enum ToggleDialPadLogic
        {
            TopDialPad,
            BottomDialPad,
            PbxStartManager
        }
    }
}
