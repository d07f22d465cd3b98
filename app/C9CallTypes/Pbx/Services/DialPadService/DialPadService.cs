/*
 * Drives the dial pad's mode and audio target. ToggleDialPad or SwitchMode picks DialTone mode,
 * which is bound to an online call from ICallStore, or NewCall mode, and then sets TargetDevice
 * from that call, the preselected device or the PBX default. Device changes from the preselection
 * callback and ToggleDeviceCommand go through FollowDeviceTargetChange, while OnDeviceToggled
 * updates TargetDevice only for the current TargetCall. Ending calls and property changes on the
 * watched TargetCall can retarget the pad or close it through CloseDialPad, which also closes the
 * bottom flyout. The handset and microphone on-call flags are recomputed from the active online
 * calls before each mode decision.
 */
using MineTra.Contracts;
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using C9CallTypes.Pbx.Contracts.Services.DialPadService;
using DrameNix.Common.Components.Audio;
using DrameNix.Contracts;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using C9CallTypes.Pbx.Events;
using DrameNix.Common.DispatcherProvider;

namespace C9CallTypes.Pbx.Services.DialPadService
{
    public class DialPadService : BindableBase, IDialPadService
    {
        private readonly ICallStore _callStore;
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly IFlyoutManager _flyoutManager;
        private DialPadMode _state;
        private ICallModel _targetCall;
        private AudioDeviceTarget _targetDevice;
        private bool _isInDialToneMode;
        private bool _isRightHandSetOnCall;
        private bool _isMicrophoneOnCall;
        private bool _isLeftHandSetOnCall;
        /// <summary>
        /// Set only around the service's own ReleaseDevicePreselect calls, so the preselection
        /// callback does not treat that release as a user's device choice.
        /// </summary>
        private bool _ignorePreselectionChange;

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

            // Call-ended events go to OnPbxCallEnded, which moves its work onto the dispatcher.
            eventAggregator.GetEvent<PbxCallEnded>().Subscribe(_ => OnPbxCallEnded());

            // A target equal to the current one is skipped, so repeating the current device does
            // not retarget the call.
            AudioDeviceManager.OnPreselectedDeviceChanged(d =>
            {
                if(_ignorePreselectionChange) return;
                if (TargetDevice != d)
                {
                    FollowDeviceTargetChange(d);
                }
            });

            // The command parameter is cast straight to AudioDeviceTarget. The release that
            // follows is wrapped in the ignore flag so the callback above does not run
            // FollowDeviceTargetChange a second time.
            ToggleDeviceCommand = new DelegateCommand<object>(o =>
            {
                FollowDeviceTargetChange((AudioDeviceTarget)o);

                _ignorePreselectionChange = true;
                audioDeviceManager.ReleaseDevicePreselect();
                _ignorePreselectionChange = false;
            });
        }

        public event Action<DialPadMode> DialPadModeChanged;

        public void OnDeviceToggled(ICallModel call)
        {
            // Only the current TargetCall changes the device; toggles on other calls just refresh
            // the on-call flags.
            RefreshOnCallStatuses();

            if (DialPadState == DialPadMode.DialTone && TargetCall == call)
            {
                TargetDevice = call.DeviceTarget;
            }
        }

        private void RefreshOnCallStatuses()
        {
            // ToList snapshots the store once, so the three checks below all see the same set of
            // calls.
            var calls = _callStore.GetActiveOnlineCalls().ToList();

            IsLeftHandSetOnCall = calls.Any(c => c.DeviceTarget == AudioDeviceTarget.Left);
            IsRightHandSetOnCall = calls.Any(c => c.DeviceTarget == AudioDeviceTarget.Right);

            IsMicrophoneOnCall = calls.Any(c => c.DeviceTarget == AudioDeviceTarget.Microphone);
        }

        private void OnPbxCallEnded()
        {
            // The work is queued on the dispatcher, so the refresh and any property changes happen
            // on its thread after this handler returns.
            _dispatcherProvider.Dispatcher.BeginInvoke((Action)(() => {

                RefreshOnCallStatuses();

                if (DialPadState == DialPadMode.DialTone)
                {
                    // The current target is kept while it is still online. Otherwise it falls back
                    // to the expanded call if that call is online, else to no call, and the device
                    // falls back to the PBX default.
                    if (TargetCall?.CallState != CallUiStates.Online)
                    {
                        TargetCall = _callStore.ExpandedActiveCall?.CallState == CallUiStates.Online ? _callStore.ExpandedActiveCall : null;
                        TargetDevice = TargetCall?.DeviceTarget ?? AudioDeviceManager.PbxDefaultDevice;
                    }

                    // With no call left to dial into, an open dial pad is closed.
                    if (TargetCall == null && _flyoutManager.IsBottomFlyoutOpen)
                    {
                        CloseDialPad();
                    }
                }

            }));
        }

        /// <summary>
        /// Previous is dereferenced, so it must not be null. For example, "12" to "123" releases
        /// the preselection, while "123" to "12", or any change to a whitespace-only string, does
        /// not.
        /// </summary>
        public void OnTextChanged(string previous, string current)
        {
            //release preselected device whenever a digit is added
            if (!string.IsNullOrWhiteSpace(current)
                && previous.Length < current.Length)
            {
                // The flag brackets the release so that the manager's callback is ignored while it
                // runs.
                _ignorePreselectionChange = true;
                AudioDeviceManager.ReleaseDevicePreselect();
                _ignorePreselectionChange = false;
            }
        }

        public void FollowDeviceTargetChange(AudioDeviceTarget deviceTarget)
        {
            // -1 lies outside the named targets and is mapped to the PBX default device.
            if ((int)deviceTarget == -1)
            {
                deviceTarget = AudioDeviceManager.PbxDefaultDevice;
            }

            //if dtmf mode, dial in on the selected call and change the target device.
            if (DialPadState == DialPadMode.DialTone)
            {
                // In DialTone mode, a device with no active call leaves both TargetCall and
                // TargetDevice unchanged; choosing Right while only Left is on a call changes
                // nothing.
                var selectedCall = _callStore.GetActiveCallWithDevice(deviceTarget);
                if (selectedCall != null)
                {

                    TargetCall = selectedCall;
                    TargetDevice = deviceTarget;
                    return;
                }
            }
            else
            {
                // In NewCall or Closed mode the device is taken as given, with no call lookup.
                TargetDevice = deviceTarget;
            }
        }

        public IAudioDeviceManager AudioDeviceManager { get; }
        private IDeviceExclusivityService DeviceExclusivityService { get; }

        public DialPadMode DialPadState
        {
            get => _state;
            private set
            {
                // DialPadModeChanged fires only when SetProperty reports a real change, so setting
                // the same mode twice raises it once.
                if (SetProperty(ref _state, value))
                {
                    DialPadModeChanged?.Invoke(_state);
                }
            }
        }

        public AudioDeviceTarget TargetDevice
        {
            get => _targetDevice;
            private set => SetProperty(ref _targetDevice, value);
        }

        public ICallModel TargetCall
        {
            get => _targetCall;
            private set
            {
                // Moves the PropertyChanged subscription from the old call to the new one, so only
                // the current target is watched, and a null target means no call is watched.
                if (_targetCall != null)
                {
                    _targetCall.PropertyChanged -= TargetCallModelRaisePropertyChanged;
                }

                SetProperty(ref _targetCall, value);
                if (_targetCall != null)
                {
                    _targetCall.PropertyChanged += TargetCallModelRaisePropertyChanged;
                }
            }
        }

        public bool IsLeftHandSetOnCall
        {
            get => _isLeftHandSetOnCall;
            private set => SetProperty(ref _isLeftHandSetOnCall, value);
        }

        public bool IsRightHandSetOnCall
        {
            get => _isRightHandSetOnCall;
            private set => SetProperty(ref _isRightHandSetOnCall, value);
        }

        public bool IsMicrophoneOnCall
        {
            get => _isMicrophoneOnCall;
            private set => SetProperty(ref _isMicrophoneOnCall, value);
        }

        public bool IsInDialToneMode
        {
            get => _isInDialToneMode;
            private set => SetProperty(ref _isInDialToneMode, value);
        }
        public ICommand ToggleDeviceCommand { get; }

        public void ToggleDialPad(ToggleDialPadLogic logic, bool allowDialToneMode = true)
        {
            // The flyout is toggled first. When this toggle closed it, the method returns and
            // leaves DialPadState and TargetCall as they were.
            _flyoutManager.ToggleFlyout(DrameNix.Common.Events.FlyoutLocation.Bottom, NavigationUris.DialPadView);

            if (!_flyoutManager.IsBottomFlyoutOpen)
            {
                return;
            }

            RefreshOnCallStatuses();
            switch (logic)
            {
                case ToggleDialPadLogic.DialTone:
                    // TargetCall is not cleared first, so a target still set from an earlier call
                    // is reused for DialTone mode.
                    TrySetDialToneMode(allowDialToneMode);
                    break;
                case ToggleDialPadLogic.TryDialNewFromSearchBar:
                    TrySetDialToneModeSearchBar();
                    break;
                case ToggleDialPadLogic.AutoSelect:
                    // AutoSelect gives dial-tone mode for an online expanded call, else new-call
                    // mode.
                    TargetCall = _callStore.ExpandedActiveCall?.CallState == CallUiStates.Online
                        ? _callStore.ExpandedActiveCall
                        : null;
                    if (TargetCall != null)
                        SetDialToneMode();
                    else
                        SetNewCallMode();
                    break;
            }
        }

        public void SwitchMode(bool dialTone)
        {
            // Uses the same dispatcher queueing as OnPbxCallEnded, so the mode switch happens
            // after this method returns.
            _dispatcherProvider.Dispatcher.BeginInvoke((Action)(() => {

                RefreshOnCallStatuses();
                TrySetDialToneMode(dialTone);

            }));
        }

        public void TrySetDialToneMode(bool enable)
        {
            if (enable)
            {
                //first, try the call on the preselected device
                if (TargetCall == null)
                {
                    // The lookup takes the call on the preselected handset or microphone. If a
                    // device is preselected but has no call, it takes none, and only with nothing
                    // preselected does it take the first online call. With Right preselected and a
                    // call only on Left, TargetCall stays null and NewCall mode is set.
                    TargetCall = GetPreselectedCall() ?? (IsAudioDevicePreSelected() ? null
                        : _callStore.GetActiveOnlineCalls().FirstOrDefault());
                }

                if (TargetCall != null)
                {
                    SetDialToneMode();
                    return;
                }
            }
            // Reached when dial tone is disabled or no call was found; TargetCall itself is not
            // cleared here.
            SetNewCallMode();
        }

        private void TrySetDialToneModeSearchBar()
        {
            // Only the call on the PBX default device qualifies, and any preselected device forces
            // NewCall mode even when that call exists.
            TargetCall = GetCallWithDevice(AudioDeviceManager.PbxDefaultDevice);
            if (TargetCall != null && !IsAudioDevicePreSelected())
            {
                SetDialToneMode();
                return;
            }

            SetNewCallMode();
        }

        private void SetDialToneMode()
        {
            // Needs a non-null TargetCall, since its device is read directly.
            IsInDialToneMode = true;
            DialPadState = DialPadMode.DialTone;
            TargetDevice = TargetCall.DeviceTarget;
        }

        private void SetNewCallMode()
        {
            IsInDialToneMode = false;
            DialPadState = DialPadMode.NewCall;
            // The preselected device wins unless it is -1 or NoAudioPossible, in which case the
            // PBX default is used.
            TargetDevice = (int)AudioDeviceManager.PreSelectedDevice != -1 &&
                           AudioDeviceManager.PreSelectedDevice != AudioDeviceTarget.NoAudioPossible
                ? AudioDeviceManager.PreSelectedDevice
                : AudioDeviceManager.PbxDefaultDevice;
        }

        private bool IsAudioDevicePreSelected()
        {
            // Only the two handsets and the microphone count as a preselection; -1,
            // NoAudioPossible and any other target do not.
            return AudioDeviceManager.PreSelectedDevice == AudioDeviceTarget.Left ||
                   AudioDeviceManager.PreSelectedDevice == AudioDeviceTarget.Right ||
                   AudioDeviceManager.PreSelectedDevice == AudioDeviceTarget.Microphone;
        }

        public void CloseDialPad()
        {
            // The flyout and the target are cleared when either the mode or the flyout shows the
            // pad as open, and the mode ends as Closed in every case.
            if (DialPadState != DialPadMode.Closed || _flyoutManager.IsBottomFlyoutOpen)
            {
                _flyoutManager.CloseFlyout(DrameNix.Common.Events.FlyoutLocation.Bottom);

                if (TargetCall != null)
                {
                    TargetCall.PropertyChanged -= TargetCallModelRaisePropertyChanged;
                    TargetCall = null;
                }
            }

            DialPadState = DialPadMode.Closed;
        }

        private void TargetCallModelRaisePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (TargetCall != null && DialPadState == DialPadMode.DialTone)
            {
                // Only in DialTone mode, the pad closes once the watched call leaves Online or
                // stops being active on the UI; other property names are ignored.
                if ((e.PropertyName.Equals("CallState") && TargetCall.CallState != CallUiStates.Online)
                 || (e.PropertyName.Equals("IsActiveOnUi") && !TargetCall.IsActiveOnUi))
                {
                    CloseDialPad();
                }
            }
        }

        private ICallModel GetPreselectedCall()
        {
            // Devices are checked in the order Left, Right, Microphone. The first preselected one
            // decides, and if it has no call the method returns null without trying the others.
            if (AudioDeviceManager.IsLeftHandsetPreselected)
            {
                return GetCallWithDevice(AudioDeviceTarget.Left);
            }

            if (AudioDeviceManager.IsRightHandsetPreselected)
            {
                return GetCallWithDevice(AudioDeviceTarget.Right);
            }

            if (AudioDeviceManager.IsMicrophonePreselected)
            {
                return GetCallWithDevice(AudioDeviceTarget.Microphone);
            }

            return null;
        }

        private ICallModel GetCallWithDevice(AudioDeviceTarget device)
        {
            // Returns the first active online call on that device, or null if there is none.
            return _callStore.GetActiveOnlineCalls().FirstOrDefault(c => c.DeviceTarget == device);
        }
    }
}
