/*
 * Connects the button board, dial pads and call well to the shared connection store. Public
 * methods and UI commands do little on the calling thread beyond resolving a device or touching
 * the button list under its lock. The real work is posted to one serial action queue, so
 * connection changes and the recalculations that follow them happen one at a time. After each
 * change, helpers recompute derived state from the store: which audio devices are in use, the call
 * well items, focus-mode volumes, the shout and box-on toggle ids and the exclusive-hold flags.
 * Pending SFU conference requests wait in a dictionary until every participant has answered by
 * instant message or a timeout removes them.
 */
using C9ButtonBoard.Contracts.Services;
using C9CallTypes.CloudDialTone.Connection;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using C9CallTypes.CloudDialTone.Contracts.Services;
using C9CallTypes.CloudDialTone.Services;
using C9CallTypes.Intercom.Connection;
using C9CallTypes.Intercom.Contracts;
using C9CallTypes.Pbx.Connection;
using C9CallTypes.Pbx.Contracts.Connection;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.CallWell;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.Events;
using DrameNix.Common.FunctionKeys;
using DrameNix.Contracts;
using DrameNix.Contracts.Pagination;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows.Input;
using C9ConnectionType = MineTra.Contracts.CallType;

namespace QuabeVia.Components.DialBoard
{
    public partial class ButtonStore : BindableBase, IButtonStore
    {
        private readonly ILogService _logService;
        private readonly IAudioDeviceManager _audioDeviceManager;
        private readonly IButtonBoardService _buttonBoardService;
        private readonly IConnectionStore _connectionStore;
        /// <summary>
        /// Serial action queue, created by the factory and started at the end of the constructor.
        /// Most reads and changes of the connection store and the dial pad service are posted here,
        /// so those actions do not interleave with each other.
        /// </summary>
        private readonly IConcurrentActionPriorityQueue _queue;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly IFunctionKeyService _functionKeyService;
        private readonly ICdtUnsupervisedConferenceManager _cdtUnsupervisedConferenceManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly IGatewayService _gatewayService;
        private readonly INotificationService _notificationService;
        private readonly ITraderDialPadService _traderDialPadService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly ICloudHubService _cloudHubService;
        private readonly IPaginationFloatManager _paginationFloatManager;

        /// <summary>
        /// Button items shown on the board. Every access in this class locks the list itself,
        /// because AddButton and Clear change it on the caller's thread while queued actions read
        /// it or remove from it.
        /// </summary>
        private IList<IButtonDialPadItem> _buttons;

        private bool _broadcastGroupConnectionActive;
        private bool _isAnyCdtExclusiveHold;
        private bool _isAnyPbxExclusiveHold;
        /// <summary>
        /// Shout toggle id per device: the id of the single shout-down connection on that device,
        /// or empty. SetCanToggleDeviceForShout sets it and Clear resets it.
        /// </summary>
        private string _shoutCanToggleOnLeftHandset;
        private string _shoutCanToggleOnMicrophone;
        private string _shoutCanToggleOnRightHandset;
        /// <summary>
        /// Taken once from the strategy factory in the constructor.
        /// </summary>
        private IDictionary<ConnectionStrategyType, IConnectionStrategy> _strategies;
        private bool _focusMode;
        private bool _enableRemoteActiveButtonFlashing;
        /// <summary>
        /// Box-on toggle ids per device, as a semicolon-separated list of box-on connection ids, or
        /// empty when there are none.
        /// </summary>
        private string _boxOnCanToggleOnLeftHandset;
        private string _boxOnCanToggleOnMicrophone;
        private string _boxOnCanToggleOnRightHandset;

        /// <summary>
        /// Throttled through Rx in the constructor, so a burst of signals pushed here produces a
        /// single release of the device preselection.
        /// </summary>
        private readonly Subject<object> _releasePreselection = new Subject<object>();
        /// <summary>
        /// Pending SFU conference requests keyed by request id. An entry leaves when every
        /// participant's instant message has arrived (ResponseReceived) or when its timeout fires
        /// (AddSfuRequest), whichever removes it first. RemoveSfuRequest can also drop it directly.
        /// </summary>
        private readonly IDictionary<string, ISfuRequest> _requestsWaitingForIMs = new ConcurrentDictionary<string, ISfuRequest>();

        public ButtonStore(
            ILogService logService,
            IConnectionStore connectionStore,
            IUserPreferenceCacheService userPreferenceCacheService,
            IAudioDeviceManager audioDeviceManager,
            IConcurrentActionQueueFactory concurrentActionQueueFactory,
            IButtonBoardService buttonBoardService,
            IUserInfoCacheService userInfoCacheService,
            IEventAggregator eventAggregator,
            IGatewayService gatewayService,
            INotificationService notificationService,
            ITraderDialPadService traderDialPadService,
            ICloudHubService cloudHubService,
            IPaginationFloatManager paginationFloatManager,
            IConnectionStrategyFactory connectionStrategyFactory,
            IFunctionKeyService functionKeyService,
            ICdtUnsupervisedConferenceManager cdtUnsupervisedConferenceManager)
        {
            _logService = logService;
            _cloudHubService = cloudHubService;
            _paginationFloatManager = paginationFloatManager;
            _userPreferenceCacheService = userPreferenceCacheService;
            _audioDeviceManager = audioDeviceManager;
            _buttonBoardService = buttonBoardService;
            _userInfoCacheService = userInfoCacheService;
            _eventAggregator = eventAggregator;
            _gatewayService = gatewayService;
            _notificationService = notificationService;
            _traderDialPadService = traderDialPadService;
            _connectionStore = connectionStore;
            _functionKeyService = functionKeyService;
            _cdtUnsupervisedConferenceManager = cdtUnsupervisedConferenceManager;

            _buttons = new List<IButtonDialPadItem>();
            _strategies = connectionStrategyFactory.Strategies;

            // Throttle waits for 200 ms with no new value before passing on the latest one. For
            // example, pushes at 0, 50 and 120 ms give a single ReleaseDevicePreselect call at
            // about 320 ms.
            _releasePreselection.Throttle(TimeSpan.FromMilliseconds(200)).Subscribe(e => _audioDeviceManager.ReleaseDevicePreselect());
            CloseDialPadCommand = new DelegateCommand(OnCloseDialPad);
            CallWellToggleDialPadCommand = new DelegateCommand<IDeviceTarget>(OnToggleCallWellDialPad);
            CallWellToggleDynamicGroupIntercomCommand = new DelegateCommand<IDeviceTarget>(OnToggleCallWellDynamicGroupIntercomDialPad);
            // The cancel command needs only the appearance id. It builds a Canceled, UI-sourced
            // response request and hands it to the generic strategy invocation for cloud dial tone
            // connections.
            CancelCloudDialToneAppearanceRequestCommand = new DelegateCommand<string>(id => OnConnectionStrategyInvoke<ICloudDialToneConnection, CdtLaConnectionResponseResult>(new CdtLaConnectionResponseRequest(id, null, CloudDialToneInvokeMode.Canceled, null, InvokeSource.Ui)));


            // The commands created above only enqueue work when they are executed, so nothing
            // reaches the queue before it exists.
            _queue = concurrentActionQueueFactory.Create();
            _queue.Start();
        }

        public bool EnableRemoteActiveButtonFlashing
        {
            get
            {
                return _enableRemoteActiveButtonFlashing;
            }
            set
            {
                SetProperty(ref _enableRemoteActiveButtonFlashing, value);
            }
        }

        /// <summary>
        /// Takes the device from the call well part and toggles the dial-tone pad on it.
        /// ToggleDialToneDialPad queues again, so the toggle itself becomes a further queued
        /// action.
        /// </summary>
        private void OnToggleCallWellDialPad(IDeviceTarget callWellPart)
        {
            _queue.Enqueue(() =>
            {
                ToggleDialToneDialPad(ToggleDialToneDialPadFrom.CallWell, callWellPart.DeviceTarget, null);
            });
        }

        /// <summary>
        /// Same pattern as the dial-tone toggle, for the dynamic group intercom pad; the source is
        /// always Other.
        /// </summary>
        private void OnToggleCallWellDynamicGroupIntercomDialPad(IDeviceTarget callWellPart)
        {
            _queue.Enqueue(() =>
            {
                ToggleDynamicGroupIntercomDialPad(ToggleIntercomDialPadFrom.Other, callWellPart.DeviceTarget, null);
            });
        }

        /// <summary>
        /// The dial pad close is queued, but the virtual keyboard close event is published at once
        /// on the caller's thread, so the keyboard may close before the pad does.
        /// </summary>
        private void OnCloseDialPad()
        {
            _queue.Enqueue(() =>
            {
                _traderDialPadService.Close();
            });
            _eventAggregator.GetEvent<CloseVirtualKeyboardEvent>().Publish();
        }

        /// <summary>
        /// Exposes the underlying list itself, not a copy; the class's own accesses lock on this
        /// list.
        /// </summary>
        public IEnumerable<IButtonDialPadItem> Buttons => _buttons;

        public string ShoutCanToggleOnLeftHandset
        {
            get => _shoutCanToggleOnLeftHandset;
            set => SetProperty(ref _shoutCanToggleOnLeftHandset, value);
        }

        public string ShoutCanToggleOnMicrophone
        {
            get => _shoutCanToggleOnMicrophone;
            set => SetProperty(ref _shoutCanToggleOnMicrophone, value);
        }

        public string ShoutCanToggleOnRightHandset
        {
            get => _shoutCanToggleOnRightHandset;
            set => SetProperty(ref _shoutCanToggleOnRightHandset, value);
        }

        public string BoxOnCanToggleOnLeftHandset
        {
            get => _boxOnCanToggleOnLeftHandset;
            set => SetProperty(ref _boxOnCanToggleOnLeftHandset, value);
        }

        public string BoxOnCanToggleOnMicrophone
        {
            get => _boxOnCanToggleOnMicrophone;
            set => SetProperty(ref _boxOnCanToggleOnMicrophone, value);
        }

        public string BoxOnCanToggleOnRightHandset
        {
            get => _boxOnCanToggleOnRightHandset;
            set => SetProperty(ref _boxOnCanToggleOnRightHandset, value);
        }

        /// <summary>
        /// Kept in step with the store by RefreshBroadcastGroupConnection; the setter is private.
        /// </summary>
        public bool BroadcastGroupConnectionActive
        {
            get => _broadcastGroupConnectionActive;
            private set => SetProperty(ref _broadcastGroupConnectionActive, value);
        }

        public bool IsAnyCdtExclusiveHold
        {
            get => _isAnyCdtExclusiveHold;
            private set
            {
                // SetProperty returns true only on an actual change, so the cloud hub hears about
                // transitions and not about repeated equal values.
                if (SetProperty(ref _isAnyCdtExclusiveHold, value))
                {
                    _cloudHubService.UpdateIsCdtExclusiveHold(value);
                }
            }
        }

        /// <summary>
        /// Unlike the CDT flag, changes here are not forwarded to the cloud hub.
        /// </summary>
        public bool IsAnyPbxExclusiveHold
        {
            get => _isAnyPbxExclusiveHold;
            private set => SetProperty(ref _isAnyPbxExclusiveHold, value);
        }

        /// <summary>
        /// Opens, closes or feeds a character to the dial-tone dial pad on a device. The device is
        /// resolved on the calling thread before queuing, so the queued action captures the
        /// resolved value. Everything after that runs on the queue.
        /// </summary>
        public void ToggleDialToneDialPad(
            ToggleDialToneDialPadFrom toggleFrom,
            AudioDeviceTarget device,
            string extension,
            string character = null,
            bool fromCloudHub = false,
            string preferredLineAppearance = null,
            bool? privacy = null,
            bool? recordingOnDemand = null)
        {
            // With no device given, the first available source wins in this order: the open
            // dial-tone pad's position, the preselected device, then the product default. If none
            // applies, the device stays None.
            if (device == AudioDeviceTarget.None)
            {
                if (_traderDialPadService.DialPadItem is ICallWellDialToneDialPadItem dialPadItem &&
                    dialPadItem.DialPadState != default(DialPadMode))
                {
                    // A pad state other than the enum's default value counts as an open pad, so
                    // its position is reused.
                    device = _traderDialPadService.OpenPosition;
                }
                else if (_audioDeviceManager.PreSelectedDevice != AudioDeviceTarget.None)
                {
                    device = _audioDeviceManager.PreSelectedDevice;
                }
                else if (_userPreferenceCacheService.General.DialToneProduct == DialPlanProduct.ClickToCall)
                {
                    // Click-to-call products fall back to the PBX default device, and cloud dial
                    // tone products fall back to their own default.
                    device = _audioDeviceManager.PbxDefaultDevice;
                }
                else if (_userPreferenceCacheService.General.DialToneProduct == DialPlanProduct.CloudDialTone)
                {
                    device = _audioDeviceManager.CloudDialToneDefaultDevice;
                }
            }


            _queue.Enqueue(() =>
            {
                // Fast path: the call-well dial-tone pad is already open on this very device and a
                // character came from the call well. The character is inserted at the caret and
                // the dial pad tab is shown. No toggle, release or recalculation follows.
                if (_traderDialPadService.DialPadItem is ICallWellDialToneDialPadItem dialPadItem &&
                    toggleFrom == ToggleDialToneDialPadFrom.CallWell &&
                    _traderDialPadService.OpenPosition == device &&
                    !string.IsNullOrEmpty(character))
                {
                    dialPadItem.DialPadButtonPad.InsertAtCaret(character);
                    dialPadItem.OpenTab = DialPadTab.DialPad;
                    return;
                }

                // The dial pad service decides whether to open, close or switch and returns the
                // connection changes, using the PBX auto-hold preference.
                var result = _traderDialPadService.OnToggleDialPad(toggleFrom, device, extension, preferredLineAppearance, _userPreferenceCacheService.Pbx.AutoHold);
                // The result is cast to DialToneDialPadActionResult, so this path relies on the
                // service returning that type. Character is kept only when the pad ended up open;
                // a toggle that closed the pad carries no character.
                result.DialPadResult.FromC9Device = fromCloudHub;
                ((DialToneDialPadActionResult)result.DialPadResult).Character = result.DialPadResult.IsOpen ? character : null;
                ((DialToneDialPadActionResult)result.DialPadResult).Privacy = privacy;
                ((DialToneDialPadActionResult)result.DialPadResult).RecordingOnDemand = recordingOnDemand;

                // Calls released by this toggle are tagged Micaccess before the release handler
                // runs. The two false flags differ from GlobalRelease, which passes true and its
                // shutdown flag.
                result.ReleaseReason = ReleaseReason.Micaccess;
                OnReleaseCall?.Invoke(result, false, false);

                // Preselection is released unless the result carries a notification whose level is
                // not Info, so a warning leaves the preselected device in place.
                if (result.DialPadResult.NotificationActionResult == null || result.DialPadResult.NotificationActionResult.NotificationLevel == NotificationLevel.Info)
                {
                    _audioDeviceManager.ReleaseDevicePreselect();
                }

                // Derived state is recomputed from the store after the release handler has run.
                // The casts assume the service's result is a ConnectionRegistrationResult.
                CalculateUnsupervisedConference();
                SetCanToggleDeviceForShout();
                SetCanToggleDeviceForBoxOn();
                SetupDeviceInUse((ConnectionRegistrationResult)result);
                CalculateCallWell((ConnectionRegistrationResult)result);
            });
        }

        /// <summary>
        /// Works like ToggleDialToneDialPad, for dynamic group intercom. The device choice is
        /// simpler: only the intercom default is used when no device is given. There is no
        /// character handling and no shout or box-on recalculation.
        /// </summary>
        public void ToggleDynamicGroupIntercomDialPad(ToggleIntercomDialPadFrom toggleFrom, AudioDeviceTarget device, IEnumerable<string> users)
        {
            if (device == AudioDeviceTarget.None)
            {
                device = _audioDeviceManager.IntercomDefaultDevice;
            }

            _queue.Enqueue(() =>
            {
                var result = _traderDialPadService.OnToggleDynamicGroupIntercomDialPad(toggleFrom, device, users, _userPreferenceCacheService.Pbx.AutoHold);
                // FromC9Device is derived from the toggle source here instead of being passed in.
                result.DialPadResult.FromC9Device = toggleFrom == ToggleIntercomDialPadFrom.C9Device;
                result.ReleaseReason = ReleaseReason.Micaccess;
                OnReleaseCall?.Invoke(result, false, false);

                if (result.DialPadResult.NotificationActionResult == null || result.DialPadResult.NotificationActionResult.NotificationLevel == NotificationLevel.Info)
                {
                    _audioDeviceManager.ReleaseDevicePreselect();
                }

                CalculateUnsupervisedConference();
                SetupDeviceInUse((ConnectionRegistrationResult)result);
                CalculateCallWell((ConnectionRegistrationResult)result);
            });
        }

        public ICommand CloseDialPadCommand { get; }
        public ICommand CallWellToggleDialPadCommand { get; }
        public ICommand CallWellToggleDynamicGroupIntercomCommand { get; }
        public ICommand CancelCloudDialToneAppearanceRequestCommand { get; }

        /// <summary>
        /// The button list is emptied and microphone state is published as false at once. Clearing
        /// the store and resetting derived state happen later, on the queue.
        /// </summary>
        public void Clear()
        {
            lock (_buttons) { _buttons.Clear(); }
            _eventAggregator.GetEvent<MicrophoneStateChanged>().Publish(false);
            _queue.Enqueue(() =>
            {
                _connectionStore.Clear();

                // Recomputing with the now-empty store and no dial pad result brings the call well
                // in line with the cleared state.
                _traderDialPadService.CalculateCallWellItems(_connectionStore.GetAllConnections(), null);
                ShoutCanToggleOnMicrophone = string.Empty;
                ShoutCanToggleOnLeftHandset = string.Empty;
                ShoutCanToggleOnRightHandset = string.Empty;
                BoxOnCanToggleOnMicrophone = string.Empty;
                BoxOnCanToggleOnLeftHandset = string.Empty;
                BoxOnCanToggleOnRightHandset = string.Empty;
                // CalculateFocusMode posts its own queued action rather than running inline.
                CalculateFocusMode();
                CalculateUnsupervisedConference();
            });
        }

        /// <summary>
        /// Releases every active connection in one queued action, then recomputes all derived
        /// state. If user preferences are not loaded yet, it completes tcs immediately and releases
        /// nothing. When tcs is given, it completes only after all refresh steps, so an awaiting
        /// caller such as OnLogOff sees the final state.
        /// </summary>
        public void GlobalRelease(bool fromBB, TaskCompletionSource<object> tcs = null, bool isShutDown = false)
        {
            _logService.Info("ButtonStore: GlobalRelease started.");
            if (!_userPreferenceCacheService.IsLoaded)
            {
                tcs?.SetResult(null);
                _logService.Info("ButtonStore: GlobalRelease finished.");
                return;
            }

            _queue.Enqueue(() =>
            {
                ConnectionRegistrationResult result = new ConnectionRegistrationResult();

                _logService.Info("ButtonStore: Remove Connection started.");
                var connectionList = _connectionStore.GetAllConnections().Where(c => c.IsActive);
                foreach (var connection in connectionList)
                {
                    // A box-on connection is replaced by a new queued box-on connection on the
                    // same device and underlying before the active one is removed, so the box-on
                    // appearance survives the release. Every other connection is simply removed.
                    // Both kinds go into ToRelease.
                    if (connection is CloudDialToneBoxOnConnection boxedOnConnection && connection.IsActive)
                    {
                        _connectionStore.CreateCloudDialToneBoxOnConnection(boxedOnConnection.Device, boxedOnConnection.Underlying, CloudDialToneBoxedOnInvokeMode.Queued);
                        result.ToRelease.Add(connection);
                        _connectionStore.RemoveConnection(connection);
                    }
                    else
                    {
                        result.ToRelease.Add(connection);
                        _connectionStore.RemoveConnection(connection);
                    }
                }
                _logService.Info("ButtonStore: Remove Connection finished.");
                // fromBB selects BBSwitch as the reason; otherwise the reason is a plain Release.
                result.ReleaseReason = fromBB ? ReleaseReason.BBSwitch : ReleaseReason.Release;

                // Unlike the dial pad toggles, this call passes true as the second flag and
                // forwards isShutDown.
                OnReleaseCall?.Invoke(result, true, isShutDown);
                // Preselection is released unconditionally here, whereas the toggles keep it after
                // a non-Info notification.
                _audioDeviceManager.ReleaseDevicePreselect();

                CalculateFocusMode();
                CalculateUnsupervisedConference();
                SetCanToggleDeviceForShout();
                SetCanToggleDeviceForBoxOn();
                // All of these refreshes work from the single result, so its ToRelease list drives
                // the call well, the broadcast flag and the hold flags.
                SetupDeviceInUse(result);
                CalculateCallWell(result);
                RefreshBroadcastGroupConnection(result);
                RefreshIsAnyCdtExclusiveHold(result);
                RefreshIsAnyPbxExclusiveHold(result);

                tcs?.SetResult(null);
                _logService.Info("ButtonStore: GlobalRelease finished.");
            });
        }

        /// <summary>
        /// Only a shutdown runs a global release; a plain log-off returns a source that is already
        /// completed. Callers can await tcs.Task either way.
        /// </summary>
        public TaskCompletionSource<object> OnLogOff(bool isShutDown)
        {
            _logService.Info("ButtonStore: OnLogoff started.");

            var tcs = new TaskCompletionSource<object>();
            if (isShutDown)
            {
                GlobalRelease(false, tcs, true);
            }
            else
            {
                _logService.Info("ButtonStore: OnLogoff finished.");
                tcs.SetResult(null);
            }

            return tcs;
        }

        /// <summary>
        /// Decides whether a button press latches. Every call type other than shout-down, intercom
        /// and audio broadcast always latches, and audio broadcast is judged by the shout-down
        /// default device. A press without forceLatched latches when a handset is the default or is
        /// preselected and the microphone is not preselected; otherwise the result is forceLatched
        /// itself. Example: intercom, pressed, not forced, default microphone, left handset
        /// preselected, microphone not preselected gives true.
        /// </summary>
        public bool IsLatchingEnforced(CallType callType, bool isPressed, bool forceLatched)
        {
            switch (callType)
            {
                case CallType.ShoutDown:
                case CallType.Intercom:
                case CallType.AudioBroadcast:
                    break;
                default:
                    return true;
            }

            if (callType == CallType.AudioBroadcast)
            {
                callType = CallType.ShoutDown;
            }

            var defaultDevice = _audioDeviceManager.GetDefaultDevice(callType);
            return isPressed && !forceLatched
                ? (defaultDevice == AudioDeviceTarget.LeftHandset || defaultDevice == AudioDeviceTarget.RightHandset || _audioDeviceManager.IsLeftHandsetPreselected || _audioDeviceManager.IsRightHandsetPreselected) && !_audioDeviceManager.IsMicrophonePreselected
                : forceLatched;
        }

        /// <summary>
        /// Closes the dial pad only when it is open on a handset. A pad open on the microphone, or
        /// a closed pad, is left alone.
        /// </summary>
        public void TryCloseHandsetDialPad()
        {
            _queue.Enqueue(() =>
            {
                if (_traderDialPadService.OpenPosition == AudioDeviceTarget.LeftHandset || _traderDialPadService.OpenPosition == AudioDeviceTarget.RightHandset)
                {
                    _traderDialPadService.Close();
                }
            });
        }

        /// <summary>
        /// The button is listed at once under the lock, and its initial focus state is set on the
        /// queue from a fresh snapshot of connections. Only buttons implementing
        /// IFocusModeFocusable receive it, and the outcome is not turned into a volume request
        /// here.
        /// </summary>
        public void AddButton(IButtonDialPadItem button)
        {
            lock (_buttons) { _buttons.Add(button); }
            _queue.Enqueue(() =>
            {
                var activeConnectionIds = _connectionStore.GetAllConnections().ToList().Where(c => //always get the recent connection list
                    (c.ConnectionType != C9ConnectionType.Intercom && c.IsActive) //always get active connections except intercom
                    || (c.ConnectionType == C9ConnectionType.Intercom && ((IntercomConnection)c).InvokeMode == IntercomMode.Monitored)) //Intercom connections must always be monitored (in focus)
                    .Select(c => c.Id).ToList();

                if (button is IFocusModeFocusable focusable)
                {
                    focusable.OnFocusChanged(FocusMode, activeConnectionIds);
                }
            });
        }

        /// <summary>
        /// All of the work, including taking the button out of the list, happens on the queue, so
        /// the button stays in Buttons until the action runs. Device usage, microphone state, shout
        /// toggles, focus, conference and call well are then recomputed, and the pagination float
        /// entry is cleared.
        /// </summary>
        public void RemoveButton(IButtonDialPadItem button)
        {
            _queue.Enqueue(() =>
            {
                bool pushToTalk;
                lock (_buttons) { _buttons.Remove(button); }
                // Match looks up the connection by the button's reference number, and the result
                // goes straight to RemoveConnection.
                _connectionStore.RemoveConnection(_connectionStore.Match(button.C9RefNum));
                RefreshDevicesOnDelete();
                // Microphone state after removal is true when any remaining button is in
                // push-to-talk.
                lock (_buttons) { pushToTalk = _buttons.Any(x => x.PushToTalk); }
                _eventAggregator.GetEvent<MicrophoneStateChanged>().Publish(pushToTalk);
                SetCanToggleDeviceForShout();
                CalculateFocusMode();
                CalculateUnsupervisedConference();
                _traderDialPadService.CalculateCallWellItems(_connectionStore.GetAllConnections(), null);
                _paginationFloatManager.SetItem(button, false);
            });
        }

        /// <summary>
        /// Rebuilds device usage from the store alone. The result holds only DeviceInUse, so
        /// SetupDeviceInUse gets no ToConnect and passes a null id.
        /// </summary>
        private void RefreshDevicesOnDelete()
        {
            ConnectionRegistrationResult result = new ConnectionRegistrationResult();
            foreach (var device in _connectionStore.GetAllUsedDevices())
            {
                result.DeviceInUse.Add(device.Key, device.Value);
            }

            SetupDeviceInUse(result);
        }

        /// <summary>
        /// Forwarded on the queue so it runs in order with connection changes.
        /// </summary>
        public void NotifyCallWellReady(IConnectionUnderlying underlying)
        {
            _queue.Enqueue(() =>
            {
                _traderDialPadService.NotifyCallWellReady(underlying);
            });
        }

        /// <summary>
        /// Marks each handset and the microphone as used when the result's DeviceInUse has an entry
        /// for it. The microphone null check guards all three flags, and the change notification is
        /// sent either way, with the connecting id or null.
        /// </summary>
        private void SetupDeviceInUse(ConnectionRegistrationResult result)
        {
            if (_audioDeviceManager.Microphone != null)
            {
                _audioDeviceManager.LeftHandset.IsUsed = result.DeviceInUse.ContainsKey(AudioDeviceTarget.LeftHandset);
                _audioDeviceManager.RightHandset.IsUsed = result.DeviceInUse.ContainsKey(AudioDeviceTarget.RightHandset);
                _audioDeviceManager.Microphone.IsUsed = result.DeviceInUse.ContainsKey(AudioDeviceTarget.Microphone);
            }

            _audioDeviceManager.DeviceInUseChanged(result.ToConnect?.Id);
        }

        /// <summary>
        /// Raised with the registration result, a flag that GlobalRelease sets to true and the
        /// toggles set to false, and the shutdown flag.
        /// </summary>
        public event ReleaseCall OnReleaseCall;

        /// <summary>
        /// Skips recomputing call well items when the result carries no connect, release, hold,
        /// explicit refresh or dial pad change.
        /// </summary>
        private void CalculateCallWell(ConnectionRegistrationResult result)
        {
            if (result.ToConnect != null || result.ToRelease.Any() || result.ToHold != null || result.RefreshCallWell || result.DialPadResult != null)
            {
                _traderDialPadService.CalculateCallWellItems(_connectionStore.GetAllConnections(), result.DialPadResult);
            }
        }

        /// <summary>
        /// Operator precedence makes the test "(the connected one is a broadcast) or (any released
        /// one is a broadcast)". The flag then reflects whether the store still holds any broadcast
        /// connection, active or not.
        /// </summary>
        private void RefreshBroadcastGroupConnection(ConnectionRegistrationResult result)
        {
            if (result.ToConnect != null && result.ToConnect.ConnectionType == C9ConnectionType.AudioBroadcast || result.ToRelease.Any(x => x.ConnectionType == C9ConnectionType.AudioBroadcast))
            {
                BroadcastGroupConnectionActive = _connectionStore.GetAllConnections().Any(x => x.ConnectionType == C9ConnectionType.AudioBroadcast);
            }
        }

        /// <summary>
        /// Recomputes the CDT hold flag only when a CDT connection was connected, released or held
        /// in this result. The PBX version below does the same for PBX connections.
        /// </summary>
        private void RefreshIsAnyCdtExclusiveHold(ConnectionRegistrationResult result)
        {
            if ((result.ToConnect != null && result.ToConnect.ConnectionType == C9ConnectionType.CloudDialTone) ||
                (result.ToRelease.Any(x => x.ConnectionType == C9ConnectionType.CloudDialTone) ||
                result.ToHold.Any(x => x.ConnectionType == C9ConnectionType.CloudDialTone)))
            {
                SetIsAnyCdtExclusiveHold();
            }
        }

        private void RefreshIsAnyPbxExclusiveHold(ConnectionRegistrationResult result)
        {
            if ((result.ToConnect != null && result.ToConnect.ConnectionType == C9ConnectionType.Pbx) ||
    (result.ToRelease.Any(x => x.ConnectionType == C9ConnectionType.Pbx) ||
    result.ToHold.Any(x => x.ConnectionType == C9ConnectionType.Pbx)))
            {
                SetIsAnyPbxExclusiveHold();
            }
        }

        /// <summary>
        /// Each device's shout toggle id is set only when exactly one connection uses that device
        /// and it is a shout-down. For example, one shout "A" on the microphone gives "A", while a
        /// shout plus an intercom on the microphone gives an empty string.
        /// </summary>
        private void SetCanToggleDeviceForShout()
        {
            var activeConnections = _connectionStore.GetAllConnections().ToList().ToList();

            var microphoneConnections = activeConnections.Where(c => c.Device == AudioDeviceTarget.Microphone).ToList();
            var leftHandsetConnections = activeConnections.Where(c => c.Device == AudioDeviceTarget.LeftHandset).ToList();
            var rightHandsetConnections = activeConnections.Where(c => c.Device == AudioDeviceTarget.RightHandset).ToList();

            ShoutCanToggleOnMicrophone = microphoneConnections.Count == 1 && microphoneConnections[0].ConnectionType == C9ConnectionType.ShoutDown ? microphoneConnections[0].Id : string.Empty;
            ShoutCanToggleOnLeftHandset = leftHandsetConnections.Count == 1 && leftHandsetConnections[0].ConnectionType == C9ConnectionType.ShoutDown ? leftHandsetConnections[0].Id : string.Empty;
            ShoutCanToggleOnRightHandset = rightHandsetConnections.Count == 1 && rightHandsetConnections[0].ConnectionType == C9ConnectionType.ShoutDown ? rightHandsetConnections[0].Id : string.Empty;
        }

        /// <summary>
        /// Unlike shout, any number of box-on connections can share a device. Their ids are joined
        /// with ";", for example "b1;b2", and other connection types on the device are ignored.
        /// </summary>
        private void SetCanToggleDeviceForBoxOn()
        {
            var activeConnections = _connectionStore.GetAllConnections().ToList().ToList();

            var microphoneConnections = activeConnections.Where(c => c.Device == AudioDeviceTarget.Microphone).ToList();
            var leftHandsetConnections = activeConnections.Where(c => c.Device == AudioDeviceTarget.LeftHandset).ToList();
            var rightHandsetConnections = activeConnections.Where(c => c.Device == AudioDeviceTarget.RightHandset).ToList();

            BoxOnCanToggleOnMicrophone = string.Join(";", microphoneConnections.Where(c => c.ConnectionType == C9ConnectionType.BoxOnCloudDialTone).Select(c => c.Id));
            BoxOnCanToggleOnLeftHandset = string.Join(";", leftHandsetConnections.Where(c => c.ConnectionType == C9ConnectionType.BoxOnCloudDialTone).Select(c => c.Id));
            BoxOnCanToggleOnRightHandset = string.Join(";", rightHandsetConnections.Where(c => c.ConnectionType == C9ConnectionType.BoxOnCloudDialTone).Select(c => c.Id));
        }

        /// <summary>
        /// Removes cloud dial tone connections whose underlying is an appearance model or an
        /// appearance request belonging to one of the given extension ids. It then refreshes device
        /// usage, the CDT hold flag, focus, conference and call well. An empty id list removes
        /// nothing but still runs the refreshes.
        /// </summary>
        public void RemoveCdtConnections(IList<long> extensionIds)
        {
            _queue.Enqueue(() =>
            {
                foreach (var c in _connectionStore.GetAllConnections().Where(x =>
                    (x is CloudDialToneConnection connection && connection.Underlying is ICdtExtensionAppearanceModel model && extensionIds.Contains(model.ExtensionViewModel.Id)) ||
                    (x is CloudDialToneConnection dialToneConnection && dialToneConnection.Underlying is CdtExtensionAppearanceRequest requestModel && extensionIds.Contains(requestModel.Extension.Id))))
                {
                    _connectionStore.RemoveConnection(c);
                }
                RefreshDevicesOnDelete();
                SetIsAnyCdtExclusiveHold();
                CalculateFocusMode();
                CalculateUnsupervisedConference();
                _traderDialPadService.CalculateCallWellItems(_connectionStore.GetAllConnections(), null);
            });
        }

        /// <summary>
        /// True when any cloud dial tone connection is in one of these four modes, Swapped
        /// included.
        /// </summary>
        private void SetIsAnyCdtExclusiveHold()
        {
            IsAnyCdtExclusiveHold = _connectionStore.GetAllConnections().Any(x =>
x is CloudDialToneConnection connection && (
connection.InvokeMode == CloudDialToneInvokeMode.ConsultationAndTransferHold ||
connection.InvokeMode == CloudDialToneInvokeMode.ConsultationHold ||
connection.InvokeMode == CloudDialToneInvokeMode.Swapped ||
connection.InvokeMode == CloudDialToneInvokeMode.Held));
        }

        /// <summary>
        /// PBX counts only ConsultationHold and Held.
        /// </summary>
        private void SetIsAnyPbxExclusiveHold()
        {
            IsAnyPbxExclusiveHold = _connectionStore.GetAllConnections().Any(x =>
x is PbxConnection connection && (
connection.InvokeMode == PbxInvokeMode.ConsultationHold ||
connection.InvokeMode == PbxInvokeMode.Held));
        }

        /// <summary>
        /// Posts a queued action that works out which connections are in focus, lets each focusable
        /// button react, and sends one batched volume change to the gateway. Focusables are copied
        /// under the lock and called outside it.
        /// </summary>
        protected void CalculateFocusMode()
        {
            _queue.Enqueue(() =>
            {
                var activeConnectionIds = _connectionStore.GetAllConnections().ToList().SelectMany(c => !(c is IntercomConnection) && c.IsActive || c is IntercomConnection intercomConnection && intercomConnection.InvokeMode == IntercomMode.Monitored //always get active connections and non intercom connections                            
                                                    ? new[] { c } 
                                                    : new IConnection[] { }) 
                                        .Where(c => !(c is IntercomConnection) && c.IsActive || c is IntercomConnection intercom && intercom.InvokeMode == IntercomMode.Monitored) //Intercom connections must always be monitored (in focus)
                    .Select(c => c.Id).ToList();

                // Keyed by C9RefNum. Dictionary.Add throws on a repeated key, so two focusable
                // buttons with the same reference number in one pass would fail the action.
                var request = new Dictionary<string, int>();
                List<IFocusModeFocusable> focusables;
                lock (_buttons) { focusables = _buttons.OfType<IFocusModeFocusable>().ToList(); }
                foreach (var focusable in focusables)
                {
                    var result = focusable.OnFocusChanged(FocusMode, activeConnectionIds);
                    // SetToFocus asks for the focus-mode volume and SetToStandard for the normal
                    // volume. Any other outcome sends nothing for that button.
                    if (result == FocusModeVolumeOutcome.SetToFocus)
                    {
                        request.Add(focusable.C9RefNum, focusable.FocusModeVolume);
                    }

                    if (result == FocusModeVolumeOutcome.SetToStandard)
                    {
                        request.Add(focusable.C9RefNum, focusable.Volume);
                    }
                }

                // The gateway is called only when at least one button changed, and then once for
                // all of them.
                if (request.Any())
                {
                    _gatewayService.SetMultipleChannelOutputVolume(request);
                }
            });
        }

        /// <summary>
        /// Runs only when the user's info enables unsupervised conference; missing user info counts
        /// as disabled. The manager receives every cloud dial tone connection that has a non-empty
        /// conference id.
        /// </summary>
        private void CalculateUnsupervisedConference()
        {
            if (_userInfoCacheService.Value?.IsCdtUnsupervisedConference ?? false)
            {
                _cdtUnsupervisedConferenceManager.UpdateConnected(_connectionStore.GetAllConnections().OfType<ICloudDialToneConnection>().Where(c => !string.IsNullOrEmpty(c.ConferenceId)).ToList());
            }
        }

        /// <summary>
        /// On a change, the focus calculation is queued, the function key and board mode are
        /// refreshed and a KPI line is logged. Setting the same value again does nothing.
        /// </summary>
        public bool FocusMode
        {
            get => _focusMode;
            set
            {
                if (SetProperty(ref _focusMode, value))
                {
                    CalculateFocusMode();

                    _functionKeyService.UpdateFunctionKeyState(MappedFunctionKey.FocusMode, value ? FunctionState.On : FunctionState.Off);
                    _buttonBoardService.Factory.CurrentMode.Refresh(_buttonBoardService);
                    _logService.Kpi("Focus Mode: " + (value ? "On" : "Off"));
                }
            }
        }

        /// <summary>
        /// The value itself is not used, since CalculateFocusMode reads volumes from the buttons.
        /// Recalculation happens only while focus mode is on.
        /// </summary>
        public void DefaultFocusVolumeChanged(int value)
        {
            if (FocusMode)
            {
                CalculateFocusMode();
            }
        }
        /// <summary>
        /// Matches an instant message to a pending SFU request by its Ref and records it against
        /// the sender's target. Messages for unknown requests are dropped, and a target the request
        /// does not list is only logged. Once every listed participant has a message, the request
        /// is removed and responseAction runs. Example: with two participants, the first message is
        /// only recorded and the second completes the request.
        /// </summary>
        public void ResponseReceived(InstantMessage msg, Action<ISfuRequest> responseAction)
        {
            _queue.Enqueue(() =>
            {
                if (!_requestsWaitingForIMs.TryGetValue(msg.Ref, out var request))
                {
                    return;
                }

                if (request.SfuSocketIds.TryGetValue(msg.Target, out var sfuInfo))
                {
                    sfuInfo.Message = msg;
                }
                else
                {
                    _logService.Warn("IM for " + msg.Ref + " contains no sfu reference for " + msg.Target);
                }

                // Removing before invoking means a timeout already scheduled will find nothing and
                // skip its action.
                if (request.SfuSocketIds.Values.All(s => s.Message != null))
                {
                    _requestsWaitingForIMs.Remove(msg.Ref);
                    responseAction.Invoke(request);
                }
            });
        }

        /// <summary>
        /// Registers a pending request and schedules its timeout. The wait is 8 seconds plus 2 per
        /// participant still without a message; three unanswered participants give 14 seconds. The
        /// timeout posts back to the queue. Remove succeeds only once, so whichever of the timeout
        /// and ResponseReceived removes the entry first runs its action, and the other does
        /// nothing.
        /// </summary>
        public void AddSfuRequest(ISfuRequest request, ITaskFactory taskFactory, Action<ISfuRequest> timeoutAction)
        {
            _queue.Enqueue(() =>
            {
                // Adding through the IDictionary interface throws if a request with the same id is
                // already pending.
                _requestsWaitingForIMs.Add(request.RequestId, request);

                var sfuMembersWithAnswers = request.SfuSocketIds.Count(s => s.Value.Message == null);

                taskFactory.DelayAndContinue(TimeSpan.FromSeconds(8 + sfuMembersWithAnswers * 2), _ =>
                {
                    _queue.Enqueue(() =>
                    {
                        if (_requestsWaitingForIMs.Remove(request.RequestId))
                        {
                            _logService.Warn("Sfu Conference Request " + request.RequestId + " timed out");
                            timeoutAction.Invoke(request);
                        }
                    });
                });
            });
        }

        /// <summary>
        /// Returns the models of the two transfer legs. Leg one counts only when it is in
        /// ConsultationAndTransferHold, and leg two is the first cloud dial tone connection in
        /// Consultation on the same device. Either item is null when it is not found or its
        /// underlying is not a dial pad item.
        /// </summary>
        public async Task<Tuple<IDialPadItem, IDialPadItem>> GetTransferLegOneAndLegTwo()
        {
            IDialPadItem legOneModel = null;
            IDialPadItem legTwoModel = null;
            return await _queue.TaskEnqueue(() =>
            {
                var legOne = _connectionStore.GetCloudDialToneLeg1();
                if (legOne != null && legOne.InvokeMode == CloudDialToneInvokeMode.ConsultationAndTransferHold)
                {
                    var legTwo = _connectionStore.GetAllConnections().OfType<CloudDialToneConnection>().FirstOrDefault(c => c.InvokeMode == CloudDialToneInvokeMode.Consultation && c.Device == legOne.Device);
                    legOneModel = legOne.Underlying as IDialPadItem;
                    legTwoModel = legTwo?.Underlying as IDialPadItem;
                }

                return new Tuple<IDialPadItem, IDialPadItem>(legOneModel, legTwoModel);
            });
        }

        /// <summary>
        /// Runs directly on the caller's thread, not through the queue. It returns whether an entry
        /// was removed, and a later timeout for that id then does nothing.
        /// </summary>
        public bool RemoveSfuRequest(string requestId)
        {
            return _requestsWaitingForIMs.Remove(requestId);
        }

        /// <summary>
        /// Builds the request for completing a supervised conference between the current leg one
        /// and the given leg two, and prepares the call well for it. Returns null if either
        /// connection, or leg one's model, is gone. The explicit cast requires legTwo to be an
        /// appearance model.
        /// </summary>
        public async Task<ISfuRequest> GetRequestParameterForCompleteConference(IDialPadItem legTwo)
        {
            var cdtConfRequest = new CdtCompleteConferenceTransferRequest();
            ICloudDialToneConnection legOneConnection = null;
            ICloudDialToneConnection legTwoConnection = null;
            ICdtExtensionAppearanceModel legOneModel = null;
            var legTwoModel = (ICdtExtensionAppearanceModel)legTwo; //cast always safe

            return await _queue.TaskEnqueue(() =>
            {
                legOneConnection = _connectionStore.GetCloudDialToneLeg1();
                legOneModel = legOneConnection?.Underlying as ICdtExtensionAppearanceModel;
                legTwoConnection = _connectionStore.Match<CloudDialToneConnection>(legTwoModel.C9RefNum);

                if (legOneConnection == null || legTwoConnection == null || legOneModel == null) //either connection expired already
                {
                    return null;
                }

                // Leg one's transfer hold timer is stopped before any swap, so it is always the
                // original leg one's timer.
                legOneModel.StopTransferHoldTimer(true);

                // The conference dial pad opens on leg one's original device, captured before the
                // swap below.
                var conferenceDevice = legOneConnection.Device;

                // When leg two has child connections, the legs and their models are exchanged so
                // that the connection with children becomes leg one. For example, leg one X and
                // leg two Y, where Y has children, become leg one Y and leg two X.
                if (legTwoConnection.Children.Any()) //always staffed
                {
                    //we have to reverse sfu and legOne as we have to preserve the sfu device
                    var staffedConnection = legTwoConnection;
                    var sfuConnection = legOneConnection;

                    legTwoConnection = sfuConnection;
                    legOneConnection = staffedConnection;

                    var staffedModel = legTwoModel;
                    var sfuModel = legOneModel;

                    legTwoModel = sfuModel;
                    legOneModel = staffedModel;
                }

                cdtConfRequest.LegOneModel = legOneModel;
                cdtConfRequest.LegTwoModel = legTwoModel;
                cdtConfRequest.LegOneConnection = legOneConnection;
                cdtConfRequest.LegTwoConnection = legTwoConnection;


                // The conference dial pad opens first. Both connections are then linked to the
                // same request, and the cloud hub receives the call well for leg one's device and,
                // if different, for leg two's.
                _traderDialPadService.ExecuteOpenDialPadAction(new DialToneDialPadActionResult { ActionMode = DialPadActionMode.Conference, TargetDevice = conferenceDevice }, _connectionStore.GetAllConnections());

                _connectionStore.AssignConfTransferRequest(legOneConnection, cdtConfRequest);
                _connectionStore.AssignConfTransferRequest(legTwoConnection, cdtConfRequest);

                _cloudHubService.UpdateCallWell(_traderDialPadService.GetCallWellItemByDevice(legOneConnection.Device));

                if (legOneConnection.Device != legTwoConnection.Device)
                {
                    _cloudHubService.UpdateCallWell(_traderDialPadService.GetCallWellItemByDevice(legTwoConnection.Device));
                }

                // An SFU is used when leg one already runs one (join, reusing its conference id)
                // or when the legs belong to different extensions (create). The socket map then
                // holds leg one with its connection socket id, each cloud dial tone child of leg
                // one, and leg two without a connection socket id.
                if (legOneConnection.IsSfu || legOneModel.ExtensionViewModel != legTwoModel.ExtensionViewModel)
                {
                    cdtConfRequest.SfuSocketIds = new Dictionary<string, SfuInfo>();

                    if (legOneConnection.IsSfu)
                    {
                        cdtConfRequest.ConferenceId = legOneConnection.ConferenceId;
                    }

                    cdtConfRequest.SfuSocketIds.Add(legOneModel.C9RefNum, new SfuInfo(legOneModel.ConferenceSession.Pid, legOneModel.ConferenceSession.SocketId, legOneModel.Me.Pid, legOneConnection.SocketId));

                    foreach (var staffedLeg in legOneConnection.Children.OfType<CloudDialToneConnection>())
                    {
                        var cdt = (ICdtExtensionAppearanceModel)staffedLeg.Underlying;
                        cdtConfRequest.SfuSocketIds.Add(cdt.C9RefNum, new SfuInfo(cdt.ConferenceSession.Pid, cdt.ConferenceSession.SocketId, cdt.Me.Pid, staffedLeg.SocketId));
                    }

                    cdtConfRequest.SfuSocketIds.Add(legTwoModel.C9RefNum, new SfuInfo(legTwoModel.ConferenceSession.Pid, legTwoModel.ConferenceSession.SocketId, legTwoModel.Me.Pid));
                    cdtConfRequest.SfuMode = legOneConnection.IsSfu ? SfuMode.JoinSfu : SfuMode.CreateSfu;
                }

                // ConnectSfu is chosen whenever SfuMode is not None. Without the SFU branch the
                // mode keeps its initial value, and Start is chosen when that value is None.
                cdtConfRequest.ConferenceAction = cdtConfRequest.SfuMode != SfuMode.None ? CdtInstantMessageService.CdtConferenceAction.ConnectSfu : CdtInstantMessageService.CdtConferenceAction.Start;

                return cdtConfRequest;
            });
        }

        /// <summary>
        /// Same outline as the supervised version, for unsupervised conferences. A KPI is logged
        /// first, and the legs are swapped when leg two runs an SFU. The request is linked to both
        /// connections before the dial pad opens, a socket map is always built, and the action is
        /// always ConnectMeeting.
        /// </summary>
        public async Task<ISfuRequest> GetRequestParameterForCompleteUnsupervisedConference(IDialPadItem legTwo)
        {
            var cdtConfRequest = new CdtCompleteConferenceTransferRequest();
            ICloudDialToneConnection legOneConnection = null;
            ICloudDialToneConnection legTwoConnection = null;
            ICdtExtensionAppearanceModel legOneModel = null;
            var legTwoModel = (ICdtExtensionAppearanceModel)legTwo; //cast always safe

            return await _queue.TaskEnqueue(() =>
            {
                legOneConnection = _connectionStore.GetCloudDialToneLeg1();
                legOneModel = legOneConnection?.Underlying as ICdtExtensionAppearanceModel;
                legTwoConnection = _connectionStore.Match<CloudDialToneConnection>(legTwoModel.C9RefNum);

                if (legOneConnection == null || legTwoConnection == null || legOneModel == null) //either connection expired already
                {
                    return null;
                }

                GenerateKpiForUnsupervisedConferenceMerge(legOneModel, legTwoModel);
                legOneModel.StopTransferHoldTimer(true);

                var conferenceDevice = legOneConnection.Device;

                // After this swap the SFU connection is leg one, so the mode below becomes
                // JoinSfu.
                if (legTwoConnection.IsSfu) //always staffed
                {
                    //we have to reverse legTwoCollleague and legOne as we have to preserve the sfu device
                    var legOneColleague = legTwoConnection;
                    var sfuConnection = legOneConnection;

                    legTwoConnection = sfuConnection;
                    legOneConnection = legOneColleague;

                    var legTwoModelColleague = legTwoModel;
                    var sfuModel = legOneModel;

                    legTwoModel = sfuModel;
                    legOneModel = legTwoModelColleague;
                }

                cdtConfRequest.LegOneModel = legOneModel;
                cdtConfRequest.LegTwoModel = legTwoModel;
                cdtConfRequest.LegOneConnection = legOneConnection;
                cdtConfRequest.LegTwoConnection = legTwoConnection;

                _connectionStore.AssignConfTransferRequest(legOneConnection, cdtConfRequest);
                _connectionStore.AssignConfTransferRequest(legTwoConnection, cdtConfRequest);

                _traderDialPadService.ExecuteOpenDialPadAction(new DialToneDialPadActionResult { ActionMode = DialPadActionMode.Conference, TargetDevice = conferenceDevice }, _connectionStore.GetAllConnections());

                _cloudHubService.UpdateCallWell(_traderDialPadService.GetCallWellItemByDevice(legOneConnection.Device));

                if (legOneConnection.Device != legTwoConnection.Device)
                {
                    _cloudHubService.UpdateCallWell(_traderDialPadService.GetCallWellItemByDevice(legTwoConnection.Device));
                }

                cdtConfRequest.SfuSocketIds = new Dictionary<string, SfuInfo>();

                // A leg one that runs an SFU contributes its conference id instead of its own
                // entry. Otherwise its entry is added with its connection socket id.
                if (legOneConnection.IsSfu)
                {
                    cdtConfRequest.ConferenceId = legOneConnection.ConferenceId;
                }
                else
                {
                    cdtConfRequest.SfuSocketIds.Add(legOneModel.C9RefNum, new SfuInfo(legOneModel.ConferenceSession.Pid, legOneModel.ConferenceSession.SocketId, legOneModel.Me.Pid, legOneConnection.SocketId));
                }

                cdtConfRequest.SfuSocketIds.Add(legTwoModel.C9RefNum, new SfuInfo(legTwoModel.ConferenceSession.Pid, legTwoModel.ConferenceSession.SocketId, legTwoModel.Me.Pid));

                // The gateway session's remote info is split on ";". Only exactly two parts, both
                // non-empty, add a destination entry keyed by the first part. For example, "p1;s9"
                // adds key "p1" with socket "s9", while "p1" or "a;b;c" add nothing.
                // Dictionary.Add throws if that key is already in the map.
                var legOneSocket = legOneModel.LastReceivedSo.Sessions.GatewaySession()?.RemoteInfo()?.Split(';');

                if (legOneSocket != null && legOneSocket.Length == 2)
                {
                    var pid = legOneSocket[0];
                    var socketId = legOneSocket[1];
                    if (!string.IsNullOrEmpty(pid) && !string.IsNullOrEmpty(socketId))
                    {
                        // creating an entry to reflect the transfer destination
                        // this entry will ONLY get used as a "Participant dropped" semaphore if the transfer destination fails to answer the call
                        // as it does not have a PID or user name, this entry will never appear in the staffed participant list
                        cdtConfRequest.SfuSocketIds.Add(pid, new SfuInfo(String.Empty, socketId, String.Empty, "", true));
                    }
                }

                // Same parsing for leg two's gateway session.
                var legTwoSocket = legTwoModel.LastReceivedSo.Sessions.GatewaySession()?.RemoteInfo()?.Split(';');

                if (legTwoSocket != null && legTwoSocket.Length == 2)
                {
                    var pid = legTwoSocket[0];
                    var socketId = legTwoSocket[1];
                    if (!string.IsNullOrEmpty(pid) && !string.IsNullOrEmpty(socketId))
                    {
                        // creating an entry to reflect the transfer destination
                        // this entry will ONLY get used as a "Participant dropped" semaphore if the transfer destination fails to answer the call
                        // as it does not have a PID or user name, this entry will never appear in the staffed participant list
                        cdtConfRequest.SfuSocketIds.Add(pid, new SfuInfo(string.Empty, socketId, string.Empty, "", true));
                    }
                }

                // The mode depends only on whether leg one, after any swap, runs an SFU.
                cdtConfRequest.SfuMode = legOneConnection.IsSfu ? SfuMode.JoinSfu : SfuMode.CreateSfu; // since various permutations of inviteip are possible we want to force the issue here
                cdtConfRequest.ConferenceAction = CdtInstantMessageService.CdtConferenceAction.ConnectMeeting;

                return cdtConfRequest;
            });
        }

        /// <summary>
        /// Builds the request to take one leg out of a conference; the leg's parent connection
        /// stays as leg one. Returns null when the leg's connection is not found or its parent is
        /// not a cloud dial tone connection.
        /// </summary>
        public async Task<ISfuRequest> GetRequestParameterForConferenceSplit(IDialPadItem splitLeg)
        {
            return await _queue.TaskEnqueue(() =>
            {
                var split = (ICdtExtensionAppearanceModel)splitLeg;
                // splitLeg is cast to an appearance model, and its connection's Parent is the call
                // that remains after the split.
                var splitConnection = _connectionStore.Match<CloudDialToneConnection>(splitLeg.C9RefNum);
                var remainingConnection = splitConnection?.Parent as CloudDialToneConnection;

                if (remainingConnection == null)
                {
                    return null;
                }

                var request = new CdtConferenceSplitRequest
                {
                    LegOneModel = (ICdtExtensionAppearanceModel)remainingConnection.Underlying,
                    LegTwoModel = split
                };

                // A non-SFU leg gets a plain Disconnect. For an SFU leg, the conference id and the
                // leg's entry are sent, and the remaining parent's entry is added too when the
                // split leg is its last cloud dial tone child. For example, a parent with only
                // child A, splitting A, gives entries for A and the parent; with children A and B,
                // only A.
                if (!splitConnection.IsSfu)
                {
                    request.ConferenceAction = CdtInstantMessageService.CdtConferenceAction.Disconnect;
                }
                else
                {
                    request.ConferenceId = splitConnection.ConferenceId;
                    request.ConferenceAction = CdtInstantMessageService.CdtConferenceAction.DisconnectSfu;
                    request.SfuSocketIds.Add(split.C9RefNum, new SfuInfo(split.ConferenceSession.Pid, split.ConferenceSession.SocketId, split.Me.Pid, splitConnection.SocketId));

                    if (!remainingConnection.Children.OfType<CloudDialToneConnection>().Any(c => c.Id != splitLeg.C9RefNum))
                    {
                        var model = (ICdtExtensionAppearanceModel)remainingConnection.Underlying;
                        request.SfuSocketIds.Add(model.C9RefNum, new SfuInfo(model.ConferenceSession.Pid, model.ConferenceSession.SocketId, model.Me.Pid, remainingConnection.SocketId));
                    }
                }

                return request;
            });
        }

        /// <summary>
        /// Chooses one of nine KPI lines. legTwoIsActive needs leg two to be busy on a different
        /// audio device type than leg one. The hold check comes first, so a held leg is logged as
        /// hold even if it is also busy. In the fallback case, the presence of a speed dial on leg
        /// two decides between the speed dial and dial pad wording.
        /// </summary>
        private void GenerateKpiForUnsupervisedConferenceMerge(ICdtExtensionAppearanceModel legOneModel, ICdtExtensionAppearanceModel legTwoModel)
        {
            // Reverse means only leg two is already in an unsupervised conference. Forward means
            // neither leg is. Otherwise leg one is, and that case is logged as adding to an
            // existing conference.
            var reverse = legTwoModel.StateMachine == CloudDialToneStateMachine.Unsupervised && legOneModel.StateMachine != CloudDialToneStateMachine.Unsupervised;
            var forward = legOneModel.StateMachine != CloudDialToneStateMachine.Unsupervised && legTwoModel.StateMachine != CloudDialToneStateMachine.Unsupervised;
            var legTwoIsOnHold = legTwoModel.State.IsIHold || legTwoModel.State.IsAllHold;
            var legTwoIsActive = legTwoModel.State.IsAllBusy && legTwoModel.AudioDeviceType != legOneModel.AudioDeviceType;

            if (reverse)
            {
                if (legTwoIsOnHold)
                {
                    _logService.Kpi("Reverse adding call into hold unsupervised conference");
                }
                else if (legTwoIsActive)
                {
                    _logService.Kpi("Reverse adding call into active unsupervised conference");
                }
                else
                {
                    _logService.Kpi("Reverse adding call into unsupervised conference");
                }
            }
            else if(forward)
            {
                if (legTwoIsOnHold)
                {
                    _logService.Kpi("Creating unsupervised conference by adding another hold call");
                }
                else if (legTwoIsActive)
                {
                    _logService.Kpi("Creating unsupervised conference by adding another active call");
                }
                else
                {
                    _logService.Kpi(legTwoModel.SpeedDial != null ? "Creating unsupervised conference via speed dial" : "Creating unsupervised conference via dial pad");
                }
            }
            else
            {
                if (legTwoIsOnHold)
                {
                    _logService.Kpi("Adding hold call to existing unsupervised conference");
                }
                else if (legTwoIsActive)
                {
                    _logService.Kpi("Adding active call to existing unsupervised conference");
                }
                else
                {
                    _logService.Kpi(legTwoModel.SpeedDial != null ? "Adding a call via speed dial to existing unsupervised conference" : "Adding a call via dial pad to existing unsupervised conference");
                }
            }
        }

        /// <summary>
        /// Returns the same dial pad service instance the store uses; calls made through it do not
        /// go through the store's queue.
        /// </summary>
        public ITraderDialPadService GetTraderDialPadService()
        {
            return _traderDialPadService;
        }

        /// <summary>
        /// Returns the same connection store instance; calls made through it do not go through the
        /// queue either.
        /// </summary>
        public IConnectionStore GetConnectionStore()
        {
            return _connectionStore;
        }
    }
}
