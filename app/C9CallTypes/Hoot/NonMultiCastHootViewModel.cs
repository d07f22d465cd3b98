/*
 * Drives one non-multicast hoot button. It tracks the HootState taken from incoming socket objects
 * and pushes each change to the button board, cloud hub, call history and activity records. UI,
 * touch, hardware, Symphony and diagnostic requests all end in Invoke. Invoke checks the line
 * state, talker rights, the talker cap and any preselected device, then hands a
 * HootConnectionRequest to the ButtonStore; the request's result callback reconnects the gateway
 * for talking or listening. SetState runs its steps in a fixed order, and DisplayState can hold
 * back a UBusy-to-Active change for a hang time, using the shared _task and _waitHandle.
 */
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.Services.ButtonBoardConfiguration;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.Composite.Contracts;
using C9CallTypes.Hoot.AdvancedSettings;
using C9CallTypes.Hoot.Contracts;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.Models;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Events;
using DrameNix.Common.Models.Groups;
using DrameNix.Common.Services;
using DrameNix.Contracts.ActivityRecord;
using DrameNix.Contracts.Pagination;
using C9StateMachine;
using QuabeVia.Components.ButtonBoard.Usb.FloatCache;
using QuabeVia.Components.DialBoard.Button;
using QuabeVia.Components.DialBoard.Button.AdvancedSettings;
using QuabeVia.Components.DialBoard.ConnectionStrategy;
using QuabeVia.Components.RequestInvitation;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

// ReSharper disable InconsistentNaming

namespace C9CallTypes.Hoot
{
    public class NonMultiCastHootViewModel : FocusableButtonViewModel, IRecordingChannelizeable, INonMultiCastHootViewModel, IActivityRecordable, IButtonSetState<HootState>, IButtonState<HootState>, IHardwareButtonPressAware, IInvokable<CompositeInvokeMode>, ISymphonyRemoteInvokable<CompositeInvokeMode>, ILogOffActivityAwareButton, ITouchAwareButton
    {
        /// <summary>
        /// Cap checked in Invoke against GetCurrentTalkers, which leaves out the local user. With
        /// 11 other mic-on sessions and State Active or UBusy, the request is refused.
        /// </summary>
        private const int MaximumTalkerCount = 11;
        /// <summary>
        /// Set only by non-latching hardware presses whose type is not Up, and cleared by any
        /// non-hardware Invoke. It is fed to IsInActivities when deciding whether the button shows
        /// in activities.
        /// </summary>
        private bool _isPressedDown;
        private HootState _state;
        /// <summary>
        /// Hang-time task started by DisplayState. It is non-null only while a delayed Active
        /// display is pending, and its own continuation sets it back to null.
        /// </summary>
        private Task _task;
        private const string RemoteUser = "Remote User(s)";
        private const string DialedInUser = "Dialed-In User(s)";
        /// <summary>
        /// Reset before each hang-time wait. Set ends that wait early when another state arrives.
        /// </summary>
        private readonly ManualResetEvent _waitHandle = new(false);
        private const string REMOTE_ON = "true";
        private const string MIC_ON = "on";

        /// <summary>
        /// Display names for the virtual uids 1, 2 and 3. Uid 3 joins both names with ";". The
        /// constants it uses are compile-time values, so declaring them below this field is fine.
        /// </summary>
        private readonly Dictionary<int, string> VIRTUAL_USERS = new() { { REMOTE_UID, RemoteUser }, { DIALED_IN_UID, DialedInUser }, { REMOTE_DIALED_IN_UID, RemoteUser + ";" + DialedInUser } };
        private const int REMOTE_UID = 1;
        private const int DIALED_IN_UID = 2;
        private const int REMOTE_DIALED_IN_UID = 3;

        private readonly IDialogService _dialogService;
        private readonly ICallHistoryService _callHistoryService;
        private readonly ICloudHubService _cloudHubService;
        private IEventAggregator _eventAggregator;
        private readonly IActivityRecordGenerator<HootState, NonMultiCastHootViewModel, NonMultiCastHootStateChange> _activityRecordGenerator;

        public bool HasDid { get; set; }
        public string DidNumber => this.Button.Hoot.DirectInwardDial;
        public string RemoteUsers { get; set; }

        /// <summary>
        /// Starts the button Offline for both the current and previous state. It also subscribes to
        /// GlobalRelease on a background thread, so the activity record generator can be told when
        /// all lines are released.
        /// </summary>
        public NonMultiCastHootViewModel(ILogService logService, IEventAggregator eventAggregator, IRefreshLoginService refreshLoginService, IGatewayService gatewayService, IAudioControl audioControl, IButtonBoardService buttonBoardService, IApplicationSettingsCacheService applicationSettingsCacheService, IUserInfoCacheService userInfoCacheService, IUserPreferenceCacheService userPreferenceCacheService, IAssemblyService assemblyService, IButtonStore buttonStore, IWaveFileExpirationManager waveFileExpiringTimer, IAudioDeviceManager audioDeviceManager, IInvitationService invitationService, IDispatcherProvider dispatcherProvider, IDialogService dialogService, ITaskFactory taskFactory, IProtobufService protobufService, INotificationService notificationService, IButtonBoardPreferenceCacheService buttonBoardPreferenceCacheService, ICloudHubService cloudHubService, IPaginationFloatManager paginationFloatManager, ICallHistoryService callHistoryService, IActivityRecordGenerator<HootState, NonMultiCastHootViewModel, NonMultiCastHootStateChange> activityRecordGenerator, IUIClickModeService uiClickModeService)
            : base(logService, gatewayService, audioControl, buttonBoardService, applicationSettingsCacheService, userPreferenceCacheService, refreshLoginService, assemblyService, buttonStore, waveFileExpiringTimer, audioDeviceManager, invitationService, dispatcherProvider, taskFactory, protobufService, eventAggregator, notificationService, buttonBoardPreferenceCacheService, cloudHubService, paginationFloatManager, uiClickModeService)
        {
            _dialogService = dialogService;
            _callHistoryService = callHistoryService;
            _activityRecordGenerator = activityRecordGenerator;
            _cloudHubService = cloudHubService;
            State = HootState.Offline;
            PreviousState = HootState.Offline;

            // A non-null argument means Connect, with the argument used as the device only if it
            // is an AudioDeviceTarget (otherwise null). A null argument means Toggle.
            InvokeAction = o => Invoke(o != null ? CompositeInvokeMode.Connect : CompositeInvokeMode.Toggle, InvokeSource.Ui, o as AudioDeviceTarget?);

            // The command parameter is unboxed to bool, so the touch view must pass a boolean
            // pressed flag.
            TouchInvokeCommand = new DelegateCommand<object>(pressed => UIClickModeService.HardwareInvoke(UIClickModeService, this, (bool)pressed, HardwareType.TouchScreen, IsLatching));

            _eventAggregator = eventAggregator;
            _eventAggregator.GetEvent<GlobalRelease>().Subscribe(_ => OnGlobalRelease(), ThreadOption.BackgroundThread);
        }

        /// <summary>
        /// Setup runs before the dialog is shown so the dialog opens with this button's current
        /// values; the KPI is logged on every open.
        /// </summary>
        public override void ShowAdvancedSettings()
        {
            NonMultiCastHootSettings dialogViewModel = new(this, _cloudHubService, _logService);
            dialogViewModel.Setup();
            _logService.Kpi("Non Multi Cast Hoot Advanced Settings used");
            _dialogService.ShowDialog("AdvancedSettings", "settings", dialogViewModel);
        }

        /// <summary>
        /// Any settings object of another type is ignored and nothing changes.
        /// </summary>
        public override void ApplySettings(Settings settings)
        {
            if (settings is not NonMultiCastHootSettings vm) return;

            AllowFloat = vm.Float;
            IsLatching = vm.IsLatching;
            AllowPopupNotification = vm.PopUp;
        }

        protected override void VolumeChanged(int oldVolume, int newVolume)
        {
            // Equal volumes are skipped. A change is pushed to the button board with the current
            // and previous state, then to the cloud hub and the call well volume display.
            if (oldVolume != newVolume)
            {
                ButtonBoardService.UpdateButton(C9RefNum, State, PreviousState, this.ButtonLabel, newVolume, this.AudioDeviceType, false, false, false);
                CloudHubService.UpdateButton(this, false);
                CloudHubService.TryDisplayCallWellVolumeMode(this, newVolume);
            }
        }

        /// <summary>
        /// Not used for hoots; button users are built in RefreshButtonUsers from the mic-on
        /// sessions instead.
        /// </summary>
        protected override ButtonUser GetButtonUser(Session session, BtnInfo info)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Maps the session's Dev value: "lhs" to the left handset, "rhs" to the right handset, and
        /// anything else to the mic. Each branch first saves the old device in PreviousAudioDevice.
        /// </summary>
        protected override void SetDeviceFromSo(Session me)
        {
            if (me.Dev == "lhs")
            {
                PreviousAudioDevice = this.AudioDeviceType;
                this.AudioDeviceType = AudioDeviceTarget.LeftHandset;
            }
            else if (me.Dev == "rhs")
            {
                PreviousAudioDevice = this.AudioDeviceType;
                this.AudioDeviceType = AudioDeviceTarget.RightHandset;
            }
            else
            {
                PreviousAudioDevice = this.AudioDeviceType;
                this.AudioDeviceType = AudioDeviceTarget.Mic;
            }
        }

        /// <inheritdoc />
        public override void DiagnosticProcessorInvoke(bool? connect = null, AudioDeviceTarget? device = null)
        {
            // connect null gives Toggle, true gives Connect, false gives Disconnect.
            Invoke(connect.HasValue ? (connect.Value ? CompositeInvokeMode.Connect : CompositeInvokeMode.Disconnect) : CompositeInvokeMode.Toggle, InvokeSource.DiagnosticProcessor, device);
        }

        /// <summary>
        /// Hoot buttons never report privacy.
        /// </summary>
        public override bool GetPrivacy()
        {
            return false;
        }

        public override void UpdateActivitiesOnFloat()
        {
            // Shows in activities only when floating is allowed and the state, together with the
            // press flag, qualifies.
            var showInActivity = AllowFloat && State.IsInActivities(_isPressedDown);
            CloudHubService.UpdateButton(this, false);
            PaginationFloatManager.SetItem(this, showInActivity);
        }

        public override bool GetIsReadyForCallWell()
        {
            return this.State.IsCallWellReady();
        }

        public override void OnWaveFileExpired(object sender, WaveFileExpiredArgs args)
        {
            // Only files named with the "hoot" prefix are handled, and only while busy on the same
            // device. Channelized recordings are skipped here because ChannelizedWaveFileExpired
            // handles them; the two paths differ in the last argument to WaveFileRollOver.
            if (!args.FileName.StartsWith("hoot")) return;
            if (this.AudioDeviceType != args.AudioDeviceTarget || IsBusy == false) return;
            if (LastReceivedSo.IsRecordingChannelized()) return;

            _activityRecordGenerator.WaveFileRollOver(this, State, this.AudioDeviceType, args.FileName, LastReceivedSo, true);
        }

        public void ChannelizedWaveFileExpired(AudioDeviceTarget device, string filename)
        {
            // Same device and busy checks as OnWaveFileExpired, but without the filename prefix or
            // channelization filter.
            if (this.AudioDeviceType != device || IsBusy == false) return;

            _activityRecordGenerator.WaveFileRollOver(this, State, this.AudioDeviceType, filename, LastReceivedSo, false);
        }

        protected override void OnMouseRight(bool callWell = false, bool dotsContextMenu = false)
        {
            // Favorites is checked first, so a right click on a favorite is logged as such even
            // when callWell is true.
            if (PaginationFloatManager.IsOnFavorites(this))
            {
                _logService.Kpi("Non Multi Cast Hoot Right Click Favorite used");
            }
            else if (callWell)
            {
                if (dotsContextMenu)
                {
                    _logService.Kpi("The three dots on Call Well were used to open context menu for Non Multi Cast Hoot.");
                }
                else
                {
                    _logService.Kpi("Non Multi Cast Hoot Right Click Call Well used");
                }
            }
            else
            {
                if (dotsContextMenu)
                {
                    _logService.Kpi("The three dots on the Non Multi Cast Hoot button were used to open context menu.");
                }
                else
                {
                    _logService.Kpi("Non Multi Cast Hoot Right Click Button used");
                }
            }

            // Every right click, whatever its origin, rebuilds the talker list shown in the
            // context menu.
            RefreshButtonUsers();
        }

        private void RefreshButtonUsers()
        {
            // A new collection replaces the old one rather than being edited in place, so bindings
            // see a single property change.
            var users = new ObservableCollection<ButtonUser>();
            foreach (var talker in GetCurrentTalkers())
            {
                users.Add(new HootButtonUser(true, talker, false, false, false));
            }

            ButtonUsers = users;
        }

        protected IEnumerable<string> GetCurrentTalkers()
        {
            if (LastReceivedSo != null)
            {
                // Lazy query over the last socket object: drop the local user, keep mic-on
                // sessions, map each uid to a name. It is evaluated each time it is enumerated,
                // for example by Count() in Invoke.
                return LastReceivedSo.Sessions.ExcludeUser(UserInfo.UserName).MicOnSessions().Select(s => ResolveUserName(s.Uid));
            }

            // With no socket object received yet, there are no talkers.
            return Array.Empty<string>();
        }

        private string ResolveUserName(int uid)
        {
            // A configured talker gives "First Last". Otherwise uid 2 gives the dialed-in label,
            // and every other uid, including 1 and 3, gives "Remote User(s)".
            var talker = this.Button.Talkers.FirstOrDefault(t => t.UserId == uid.ToString());
            if (talker != null)
            {
                return talker.FirstName + " " + talker.LastName;
            }
            else if (uid == DIALED_IN_UID)
            {
                return DialedInUser;
            }
            else
            {
                return RemoteUser;
            }
        }

        public void SetState(HootState newState, SocketObject socketObject)
        {
            var previousState = State;
            // An invalid state is logged with the whole socket object and dropped; nothing else is
            // updated.
            if (newState.IsInvalid)
            {
                _logService.Error("Invalid NMH State on SO: " + JsonConvert.SerializeObject(socketObject, Formatting.Indented));
                return;
            }

            // The setter moves the old value to PreviousState only when the state actually
            // changes. Repeated equal states therefore leave PreviousState as it was.
            State = newState;

            // Order matters: device flags first, then the UI display, the button board and call
            // history, which all read the state just stored.
            SetDeviceInUse(State, previousState);
            DisplayState(PreviousState, State);
            SetButtonBoard(State, previousState);
            SetCallHistory(socketObject);
        }

        private void SetButtonBoard(HootState newState, HootState oldState)
        {
            ButtonBoardService.UpdateButton(C9RefNum, newState, oldState, this.ButtonLabel, this.Volume, this.AudioDeviceType, false, false, false);
        }

        public void OnLogOff()
        {
            _activityRecordGenerator.GlobalReleased(this);
        }

        private void SetCallHistory(SocketObject socketObject)
        {
            // LastNameAndUserName names have the form "last(first)". The text between the parentheses is
            // compared with the local user name, so this user's own open mic is left out. Only
            // non-gateway sessions with the mic "on" count as remote talkers, and they are
            // reported by their LastName-format name.
            List<string> remoteSubscribers = socketObject.NonGatewaySessions().Where(x => x.Mic.Equals(MIC_ON)).ToList().Where(x => GetName(x.Uid, UserNameDisplayFormat.LastNameAndUserName).Split('(')[1].Split(')')[0] != UserInfo.UserName).Select(x => GetName(x.Uid, UserNameDisplayFormat.LastName)).ToList();
            // Both PreviousState and State are passed so the history service gets the transition,
            // together with all current subscribers, the remote talkers found above and the
            // button's talker limit.
            _callHistoryService.UpdateNonMulticastHootHistory(C9RefNum, this.ButtonLabel, PreviousState, State, GetCurrentSubscribers(socketObject), remoteSubscribers, this.Button.MaxTalkers);
        }

        /// <summary>
        /// Activity record fields, read and written through IActivityRecordable.
        /// </summary>
        public string ActivityRecordTimeStamp { get; set; }
        public string ActivityRecordUniqueIdentifier { get; set; }
        public string ActivityRecordCallRecordNotes { get; set; }

        public override void InitializeGateway(bool globalMute, bool privacy, bool enableAudiohistory, bool initGateway = true)
        {
            // Volume is read before subscribing so the channel starts at the stored volume.
            Volume = GetVolumeFromSettings();
            if (initGateway)
            {
                // Subscribes to the channel, connects in listen mode on the incoming hoot device,
                // and registers the talker uid-to-name map. Convert.ToInt32 throws on a
                // non-numeric UserId, and ToDictionary throws on a duplicate one.
                GatewayService.SubscribeToChannel(Button, Volume, globalMute, privacy, enableAudiohistory, InitiallyRecorded, true);
                GatewayService.HootConnect(Button, false, AudioDeviceManager.IncomingHootDevice);
                GatewayService.SetTalkersForHoot(Button, Button.Talkers.ToDictionary(x => Convert.ToInt32(x.UserId), x => x.UserName));
            }

            // Set even when initGateway is false and the gateway calls are skipped.
            GatewayInitialized = true;
        }

        private void OnGlobalRelease()
        {
            // Same generator call as OnLogOff, so a global release and a log off are recorded the
            // same way.
            _activityRecordGenerator.GlobalReleased(this);
        }

        public string GetName(int uid, UserNameDisplayFormat displayFormat)
        {
            // lastName comes from the configured talker, or else from VIRTUAL_USERS; firstName
            // falls back to the uid text. For example, uid 1 with no configured talker gives
            // "Remote User(s)(1)" for LastNameAndUserName. An unknown uid 7 gives "(7)" for that
            // format and null for LastName.
            var talker = this.Button.Talkers.FirstOrDefault(t => t.UserId == uid.ToString());
            string lastName = talker?.LastName;
            if (lastName == null)
            {
                VIRTUAL_USERS.TryGetValue(uid, out lastName);
            }
            string firstName = talker?.UserName ?? uid.ToString();

            switch (displayFormat)
            {
                case UserNameDisplayFormat.LastNameAndUserId:
                    // Virtual uids have no real user id to show, so this format returns null for
                    // them.
                    return VIRTUAL_USERS.Keys.Contains(uid) ? null : $"{lastName}({uid})";
                case UserNameDisplayFormat.LastNameAndUserName:
                    return $"{lastName}({firstName})";
                case UserNameDisplayFormat.UserName:
                    return firstName;
                case UserNameDisplayFormat.LastName:
                    return lastName;
                case UserNameDisplayFormat.None:
                    return string.Empty;
            }

            // Reached for any format not listed above.
            return null;
        }

        public override void SetOffline()
        {
            // The State setter raises only ConnectionState, so State is raised here explicitly for
            // views bound to it.
            base.SetOffline();
            State = HootState.Offline;
            this.RaisePropertyChanged("State");
        }

        public HootState State
        {
            get => _state;
            set
            {
                // Equal values are ignored, so PreviousState, the call well ready check and
                // CanAddIntoActivity change only on real transitions. TryUpdateIsReady runs before
                // _state is assigned while State still holds the old value. The State notification
                // itself comes later from DisplayState.
                if (!((IConnectionState)value).AreEqual(State))
                {
                    PreviousState = State;
                    TryUpdateIsReady(PreviousState, value);
                    CanAddIntoActivity = value.IsInActivities(_isPressedDown);
                    _state = value;
                    RaisePropertyChanged(nameof(ConnectionState));
                }
            }
        }
        public override IConnectionState ConnectionState => State;

        /// <summary>
        /// Busy covers the I, All and U busy variants.
        /// </summary>
        public override bool IsBusy => State.IsIBusy || State.IsAllBusy || State.IsUBusy;

        /// <summary>
        /// The property patterns return false when PreviousState is null.
        /// </summary>
        public override bool WasBusy => PreviousState is {IsIBusy: true} or {IsAllBusy: true} or {IsUBusy: true};

        public HootState PreviousState { get; set; }

        public override CallType CallType => CallType.NonMulticastHoot;

        public override int SortPriority => 3;

        public override IConnectionState GetCurrentState()
        {
            return State;
        }

        public override IConnectionState GetPreviousState()
        {
            return PreviousState;
        }

        /// <summary>
        /// Notifies the ButtonStore only on a change from not ready to ready. Staying ready or
        /// becoming not ready raises nothing.
        /// </summary>
        private void TryUpdateIsReady(IConnectionState oldState, IConnectionState newState)
        {
            var old = oldState.IsCallWellReady();
            var newReady = newState.IsCallWellReady();
            if (old == newReady || !newReady) return;

            ButtonStore.NotifyCallWellReady(this);
        }
        /// <summary>
        /// A null state counts as offline.
        /// </summary>
        public override bool IsOffline => State?.IsOffline ?? true;

        public bool HardwarePress(bool isKeyDown, HardwareType hardwareType, bool isLatching = false, AudioDeviceTarget? audioDeviceTarget = null, bool fromFavorites = false)
        {
            // Latching: only key down toggles and key up is ignored, so one press connects and the
            // next disconnects. Non-latching works as push-to-talk: key down toggles and returns
            // true, and key up disconnects and returns false.
            if (isLatching)
            {
                if (isKeyDown)
                {
                    Invoke(CompositeInvokeMode.Toggle, InvokeSource.Hardware, audioDeviceTarget);
                }
            }
            else
            {
                if (hardwareType != HardwareType.Up)
                {
                    _isPressedDown = isKeyDown;
                }

                if (isKeyDown)
                {
                    Invoke(CompositeInvokeMode.Toggle, InvokeSource.Hardware, audioDeviceTarget);
                    return true;
                }

                Invoke(CompositeInvokeMode.Disconnect, InvokeSource.Hardware, audioDeviceTarget);
            }

            return false;
        }

        public virtual void Invoke(CompositeInvokeMode invokeMode, InvokeSource invokeSource, AudioDeviceTarget? audioDeviceTarget = null)
        {
            // Any non-hardware request clears a held hardware press flag.
            if (invokeSource != InvokeSource.Hardware)
            {
                if (_isPressedDown)
                {
                    _isPressedDown = false;
                }
            }

            // Requests are dropped while the line is offline or the gateway is reconnecting.
            if (State.IsOffline || GatewayService.Reconnecting)
            {
                return;
            }

            // Uses the caller's device when given, otherwise the default device for hoots. A
            // preselected handset or mic can replace it below.
            AudioDeviceTarget? selectedDevice = audioDeviceTarget ?? AudioDeviceManager.GetDefaultDevice(CallType.NonMulticastHoot);

            // A listener-only user gets the warning on every channel. There is no early return,
            // but the check after this block then stops the request.
            if (!Button.IsTalker)
            {
                NotificationService.Publish("Not a Talker. Hoots are available for Talkers only.", NotificationLevel.Warning);
                CloudHubService.ShowBanner("Not a Talker. Hoots are available for Talkers only.", NotificationLevel.Warning, true);
                EventAggregator.GetEvent<BB24ListenerOnlyToastEvent>()?.Publish(new NotificationToastData() {Title = "Not a Talker", Detail = "Hoots are available for Talkers only.", Tag = "BB24_Hoot_Listener"});
            }
            else
            {
                // The talker cap applies only in the Active or UBusy states, where the user would
                // be joining others who are talking.
                if (this.GetCurrentTalkers().Count() >= MaximumTalkerCount && (State.IsActive || State.IsUBusy))
                {
                    NotificationService.Publish("Maximum number of Hoot talkers currently speaking.", NotificationLevel.Warning);
                    AudioDeviceManager.ReleaseDevicePreselect();
                    return;
                }
                
                // A preselected device overrides the chosen one. If that device is not usable, the
                // user is warned, the preselection is released and the request stops.
                if (AudioDeviceManager.IsLeftHandsetPreselected)
                {
                    if (AudioDeviceManager.LeftHandset?.IsUsable == DeviceUsableMode.Usable)
                    {
                        selectedDevice = AudioDeviceTarget.LeftHandset;
                    }
                    else
                    {
                        NotificationService.Publish("Hoot cannot be used without a left handset set up.", NotificationLevel.Warning);
                        AudioDeviceManager.ReleaseDevicePreselect();
                        return;
                    }
                }
                else if (AudioDeviceManager.IsRightHandsetPreselected)
                {
                    if (AudioDeviceManager.RightHandset?.IsUsable == DeviceUsableMode.Usable)
                    {
                        selectedDevice = AudioDeviceTarget.RightHandset;
                    }
                    else
                    {
                        NotificationService.Publish("Hoot cannot be used without a right handset set up.", NotificationLevel.Warning);
                        AudioDeviceManager.ReleaseDevicePreselect();
                        return;
                    }
                }
                else if (AudioDeviceManager.IsMicrophonePreselected)
                {
                    if (AudioDeviceManager.Microphone?.IsUsable == DeviceUsableMode.Usable)
                    {
                        selectedDevice = AudioDeviceTarget.Mic;
                    }
                    else
                    {
                        NotificationService.Publish("Hoot cannot be used without a microphone set up.", NotificationLevel.Warning);
                        AudioDeviceManager.ReleaseDevicePreselect();
                        return;
                    }
                }
            }

            // A device value of -1 or a non-talker ends the request, and the device preselection
            // is released each time.
            if ((int)selectedDevice.GetValueOrDefault() == -1 || Button.IsTalker == false)
            {
                AudioDeviceManager.ReleaseDevicePreselect();
                return;
            }

            // The connection strategy decides the outcome. A result with ToConnect starts the call
            // timer and connects for talking on that device; any other result goes back to
            // listening on the incoming hoot device.
            HootConnectionRequest request = new HootConnectionRequest(this, invokeMode, selectedDevice)
            {
                ExecuteResult = r =>
                {
                    if (r.ToConnect != null)
                    {
                        CallDurationStartTime = DateTime.Now;
                        GatewayService.HootConnect(Button, true, r.ToConnect.Device);
                    }
                    else
                    {
                        GatewayService.HootConnect(Button, false, AudioDeviceManager.IncomingHootDevice);
                    }
                }
            };

            ButtonStore.OnConnectionStrategyInvoke<IHootConnection, HootConnectionResult>(request);
        }

        public void SymphonyInvoke(CompositeInvokeMode invokeMode, AudioDeviceTarget? audioDeviceTarget = null)
        {
            Invoke(invokeMode, InvokeSource.Symphony, audioDeviceTarget);
        }

        public AudioDeviceTarget PreviousAudioDevice { get; set; }

        /// <summary>
        /// Active clears the device-in-use flags, and any state other than Active, Offline or
        /// Invalid sets them. Offline and Invalid leave both flags as they were.
        /// </summary>
        protected void SetDeviceInUse(HootState state, HootState oldState)
        {
            if (state.Equals(HootState.Active))
            {
                DeviceInUse = false;
                AudioDeviceManager.ActiveHootConnection = false;
            }

            if (!state.Equals(HootState.Active) && !state.Equals(HootState.Offline) && !state.Equals(HootState.Invalid))
            {
                DeviceInUse = true;
                AudioDeviceManager.ActiveHootConnection = true;
            }

            // Moving from Offline or Active into UBusy on a device that is not usable raises a
            // device-failed notification.
            if (oldState.IsOffline || oldState.IsActive)
            {
                if (State.IsUBusy && !AudioDeviceManager.IsDeviceUsable(this.AudioDeviceType))
                {
                    AudioDeviceManager.UpdateNotificationsDeviceFailed(this.AudioDeviceType, true);
                }
            }
        }

        protected void DisplayState(HootState oldState, HootState newState)
        {
            // Both states must be present; otherwise nothing is displayed.
            if (!(oldState != null) || !(newState != null)) return;

            this.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                // UBusy to Active is shown only after the board's hang time. For example, 3
                // seconds gives WaitOne(3000), and the UI refresh runs after that on the
                // dispatcher's context.
                if (oldState is {IsUBusy: true } && newState.IsActive)
                {
                    _waitHandle.Reset();
                    _task = Task.Factory.StartNew(() => _waitHandle.WaitOne((int)this.ButtonBoardPreferenceCacheService.ButtonBoard.RxActivityHangTimeSec * 1000))
                        .ContinueWith((__) =>
                        {
                            RaisePropertyChanged(nameof(State));
                            TryUpdateActivitiesList(oldState, newState);
                            CloudHubService.UpdateButton(this, false);
                            _task = null;
                        }, TaskScheduler.FromCurrentSynchronizationContext());
                }
                else
                {
                    // A newer state ends the pending wait through the handle. Its refresh is
                    // chained after the pending task's continuation, so the delayed Active display
                    // cannot overwrite it.
                    if (_task != null)
                    { //Another State other than Active came before the time elapsed
                        _waitHandle.Set();
                        _task.ContinueWith((_) => 
                        {
                            RaisePropertyChanged(nameof(State));
                            CloudHubService.UpdateButton(this, false);
                            TryUpdateActivitiesList(oldState, newState);
                            CloudHubService.UpdateButton(this, false);
                        }, TaskScheduler.FromCurrentSynchronizationContext());
                    }
                    else
                    {
                        // No delay pending, so the change is shown at once.
                        RaisePropertyChanged(nameof(State));
                        CloudHubService.UpdateButton(this, false);
                        TryUpdateActivitiesList(oldState, newState);
                    }
                    
                }
            }), Array.Empty<object>());
        }

        /// <summary>
        /// Last activity flag computed, kept so the float manager is called only when the flag
        /// changes.
        /// </summary>
        private bool _previousInActivity;

        /// <summary>
        /// Updated the CanAddIntoActivity prop
        /// </summary>
        private void TryUpdateActivitiesList(HootState oldState, HootState newState)
        {
            // The held hardware press flag can put the button in activities even when the state
            // alone would not.
            var newInActivity = newState.IsInActivities( _isPressedDown);

            CanAddIntoActivity = newInActivity;

            // 2860 : show in my activities if on fav
            if (AllowFloat)
            {
                // 2860 only change if there is an update required
                if (_previousInActivity != newInActivity)
                {
                    // Skipped when unchanged, so the float manager is not called again with the
                    // same value.
                    PaginationFloatManager.SetItem(this, newInActivity);
                }
            }

            // Updated even when floating is off, so a later change compares against the latest
            // value.
            _previousInActivity = newInActivity;
        }

        /// <summary>
        /// Built in the constructor. It routes touch presses through the click mode service as
        /// TouchScreen hardware, with the button's latching setting.
        /// </summary>
        public ICommand TouchInvokeCommand { get; }
    }
}
