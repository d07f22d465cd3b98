/*
 * A dial-pad button model that presents a cloud-dial-tone extension appearance as a "box-on"
 * button. UI clicks, touch and hardware key presses become connection requests that go through the
 * button store's connection strategy. The model also manages its temporary membership in group
 * broadcasts, its floating into the activities list and its sync to the button board and cloud
 * hub. Setup binds an underlying appearance, picks the label and registers a pagination wrapper;
 * TearDown undoes this. HardwarePress, InvokeLocal, SetEnforcedLatching and
 * TryUpdateActivitiesList share the _forceLatched and _isPressed flags. Most members dereference
 * Underlying, so Setup must run first.
 */
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Extensions;
using DrameNix.Contracts;
using DrameNix.Contracts.Pagination;
using DrameNix.Contracts.UserPreferences;
using C9ButtonBoard.Contracts.Services;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.CallWellDialPad;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using C9CallTypes.CloudDialTone.Contracts.ActivityRecord;
using C9CallTypes.CloudDialTone.Contracts.Services;
using C9CallTypes.CloudDialTone.Connection;
using C9CallTypes.Group;
using C9CallTypes.Group.Contracts;
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Services;
using C9StateMachine;
using QuabeVia.Components.DialBoard.Button;
using QuabeVia.Components.ExtensionAppearances;
using Google.Protobuf;
using Newtonsoft.Json;
using Prism.Commands;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace C9CallTypes.CloudDialTone
{
    public class CdtBoxOnExtensionAppearanceModel : CdtDialPadModelBase, ICdtBoxOnDialPadItem, IActivityDialPadItem
    {
        readonly IGroupStore _groupStore;
        private readonly IGatewayService _gatewayService;
        private readonly INotificationService _notificationService;
        private readonly IButtonBoardService _buttonBoardService;
        private readonly ICloudDialToneActivityRecordService _cloudDialToneActivityRecordService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IAudioDeviceManager _audioDeviceManager;

        /// <summary>
        /// Assigned by Setup. ToggleFloatCommand, TryUpdateActivitiesList, IsButtonMuted and the
        /// context-menu command read it without a null check, so they assume Setup has already run.
        /// </summary>
        ICdtExtensionAppearanceModel _underlying;
        /// <summary>
        /// Stays null until the context menu is first opened. After that the same collection is
        /// reused, so later changes to the group store are not copied into it.
        /// </summary>
        private ObservableCollection<GroupBroadCastTemp> _groups;

        /// <summary>
        /// _isSetup stops IsLatching from logging a KPI while Setup assigns it. _forceLatched
        /// records whether the current hardware press was switched to latching. _isPressed is true
        /// while a non-touch momentary key is held, and it feeds the activities check.
        /// </summary>
        private bool _isSetup, _forceLatched, _isPressed;

        public CdtBoxOnExtensionAppearanceModel(ILogService logService, ICdtManager cdtManager, IButtonStore buttonStore, IGroupStore groupStore, IPaginationFloatManager paginationFloatManager, 
            IGatewayService gatewayService, INotificationService notificationService, ICloudHubService cloudHubService, IRecordingOnDemandService recordingOnDemandService, IUIClickModeService uiClickModeService, IButtonBoardService buttonBoardService, ICloudDialToneActivityRecordService cloudDialToneActivityRecordService,
            IUserPreferenceCacheService userPreferenceCacheService, IAudioDeviceManager audioDeviceManager) : base(logService, cdtManager, buttonStore, paginationFloatManager, recordingOnDemandService, uiClickModeService)
        {
            _groupStore = groupStore;
            _gatewayService = gatewayService;
            _notificationService = notificationService;
            _buttonBoardService = buttonBoardService;
            _cloudDialToneActivityRecordService = cloudDialToneActivityRecordService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _audioDeviceManager = audioDeviceManager;
            CloudHubService = cloudHubService;
            AllowFloat = true;
            // Any non-null argument selects a momentary press and a null argument selects a
            // toggle. If the argument is not an AudioDeviceTarget, the press is still momentary
            // but no device target is passed.
            InvokeAction = o => Invoke(o != null ? CloudDialToneBoxedOnInvokeMode.MomentaryPress : CloudDialToneBoxedOnInvokeMode.Toggle, InvokeSource.Ui, audioDeviceTarget: o as AudioDeviceTarget?);
            DisconnectBoxOnCommand = new DelegateCommand(() => { DisconnectBoxOn(InvokeSource.Ui); });
            OpenContextMenuCommand = new DelegateCommand(() =>
            {
                if (Groups == null)
                {
                    var groups = _groupStore.Groups.Select(g => new GroupBroadCastTemp(g)).ToList();
                    Groups = new ObservableCollection<GroupBroadCastTemp>(groups);
                    foreach (var group in Groups)
                    {
                        // Ticks the groups whose members already hold this exact instance,
                        // compared by reference, so the menu shows the current membership.
                        group.IsSelected = group.GroupDialPadItem.Members.Any(m => ReferenceEquals(m.Item, this));
                    }
                }

                // ActiveParticipants is rebuilt only while the appearance is valid, online and not
                // idle; otherwise it keeps its old contents.
                if (!Underlying.State.IsInvalid && !Underlying.State.IsOffline && !Underlying.State.IsIdle)
                {
                    Underlying.ActiveParticipants.Clear();
                    
                    foreach (var btnInfo in Underlying.ActivePeersFromSoSession)
                    {
                        // A session peer is shown only if it also appears in Participants with the
                        // same Unamef.
                        if (Underlying.Participants.Any(p => p.Unamef == btnInfo.Unamef))
                        {
                            // The display name is the first name, a space, then Uname, and the
                            // five flags are all false.
                            var participant = new ButtonUser(btnInfo.FirstName + " " + btnInfo.Uname, false, false, false, false, false);
                            Underlying.ActiveParticipants.Add(participant);
                        }
                    }
                }
            });
            SelectGroupCommand = new DelegateCommand<GroupBroadCastTemp>(g =>
            {
                if (g.IsSelected)
                {
                    // A group is capped at 16 members. The checkbox is unticked again so the UI
                    // does not show a membership that was never added.
                    if (g.GroupDialPadItem.Members.Count == 16)
                    {
                        g.IsSelected = false;
                        _notificationService.Publish("Group broadcast has reached maximum number of buttons", NotificationLevel.Warning);
                        return;
                    }

                    _logService.Kpi($"Box-On button {C9RefNum} added to a Group Broadcast");
                    g.GroupDialPadItem.AddTempBoxOnButton(this);
                    return;
                }

                _logService.Kpi($"Box-On button {C9RefNum} removed from a Group Broadcast");
                g.GroupDialPadItem.RemoveTempBoxOnButton(this);
            });

            ToggleFloatCommand = new DelegateCommand(() =>
            {
                AllowFloat = !AllowFloat;
                _logService.Kpi($"Box-On Float Toggle " + (AllowFloat ? "On" : "Off") + " used");
                // set to paginationfloatmanager
                bool isInActivities = AllowFloat && _underlying.State.IsCdtBoxOnInActivities(_isPressed);
                PaginationFloatManager.SetItem(this, isInActivities);
            });

            // The command parameter must be a boolean, because it is cast directly to bool.
            TouchInvokeCommand = new DelegateCommand<object>(pressed => UIClickModeService.HardwareInvoke(UIClickModeService, this, (bool)pressed, HardwareType.TouchScreen, IsLatching));
            
            ReleaseCommand = new DelegateCommand(() => { Invoke(CloudDialToneBoxedOnInvokeMode.Toggle, InvokeSource.Ui); });
        }

        /// <summary>
        /// Sends a Disconnect request with no audio device target. Unlike InvokeLocal, it does not
        /// check whether the gateway is reconnecting or what the click mode is.
        /// </summary>
        public void DisconnectBoxOn(InvokeSource invokeSource = InvokeSource.Auto)
        {
            _logService.Kpi($"Box-On button {C9RefNum} disconnected {(Underlying.BoxOnInfo?.SpeedDial != null ? "(speed dial)" : "")}");
            ButtonStore.OnConnectionStrategyInvoke
                <ICloudDialToneBoxOnConnection, CdtBoxOnConnectionResult>(
                    new CdtBoxOnConnectionRequest(Underlying, CloudDialToneBoxedOnInvokeMode.Disconnect, null, invokeSource));
        }

        /// <summary>
        /// An appearance with ref "X" and no speed dial gives "X_box_on". A speed-dial box-on uses
        /// the speed dial's own ref. Before Setup the value is an empty string.
        /// </summary>
        public override string C9RefNum => GetC9Ref();

        public override System.Windows.Input.ICommand ReleaseCommand { get; }

        public IButtonBoardService ButtonBoardService => _buttonBoardService;

        /// <summary>
        /// Follows the underlying item's priority when it is an activity item, and falls back to 0
        /// otherwise.
        /// </summary>
        public override int SortPriority => (Underlying as IActivityDialPadItem)?.SortPriority ?? 0;

        // UNDERLYING
        public ICdtExtensionAppearanceModel Underlying
        {
            get => _underlying;
            set => SetProperty(ref _underlying, value);
        }

        public ICloudHubService CloudHubService { get; }

        /// <summary>
        /// The label comes from the first source present, in this order: the box-on label, the
        /// speed-dial contact, then the extension's display name. _isSetup is cleared first so that
        /// assigning IsLatching during Setup is not logged.
        /// </summary>
        public void Setup(ICdtExtensionAppearanceModel underlying, IPaginationService paginationService, IDispatcherProvider dispatcherProvider)
        {
            _isSetup = false;

            if (!string.IsNullOrEmpty(underlying.BoxOnInfo?.ButtonLabel))
            {
                ButtonLabel = underlying.BoxOnInfo.ButtonLabel;
                ButtonContentString = underlying.ButtonContentString;
            }
            else if (underlying.SpeedDial != null)
            {
                // The contact's ButtonLabel is used if set; otherwise its FullName is used.
                ButtonLabel = underlying.SpeedDial.Contact.ButtonLabel ?? underlying.SpeedDial.Contact.FullName;
                ButtonContentString = underlying.SpeedDial.Contact.PreferredNumber;
                // Picks the groups whose C9RefNum is listed in the contact's BoxOnGroupBroadcasts.
                // The list is built now, but the groups are joined later on the dispatcher.
                var groupsToAddAutomatically = _groupStore.Groups.Where(g => underlying.SpeedDial.Contact.BoxOnGroupBroadcasts.Contains(g.C9RefNum)).ToList();
                dispatcherProvider.Dispatcher.BeginInvoke(() =>
                {
                    foreach (var group in groupsToAddAutomatically)
                    {
                        // The first full group returns from the whole loop, so any groups after it
                        // in the list are not joined.
                        if (group.Members.Count == 16)
                        {
                            _notificationService.Publish($"Failed to add box-on button to group: {group.ButtonLabel}, reached max number of items", NotificationLevel.Warning);
                            return;
                        }

                        _logService.Kpi($"Box-On button added to a Group Broadcast automatically" );
                        group.AddTempBoxOnButton(this);
                    }
                });
            }
            else
            {
                ButtonLabel = underlying.ExtensionViewModel.DisplayName;
                ButtonContentString = underlying.ButtonContentString;
            }

            Underlying = underlying;
            // The latching behaviour comes from the cached general user preference.
            IsLatching = _userPreferenceCacheService.General.BoxOnButtonBehavior == BoxOnButtonBehavior.Latching;
            Underlying.BoxOn(this);

            // The pagination wrapper is added asynchronously on the dispatcher, so Setup returns
            // before the button appears on any page.
            dispatcherProvider.Dispatcher.BeginInvoke(() =>
            {
                paginationService.AddBoxOnWrapper(this, Underlying.BoxOnInfo);
            });

            _isSetup = true;
        }

        public void TearDown(IPaginationService paginationService, IDispatcherProvider dispatcherProvider)
        {
            // BoxOnInfo is captured before UnboxOn so that the same info can be passed to
            // RemoveBoxOnWrapper later, inside the deferred dispatcher work.
            var boxOnInfo = Underlying?.BoxOnInfo;
            Underlying?.UnboxOn();
            
            // unset float
            PaginationFloatManager.SetItem(this, false);

            dispatcherProvider.Dispatcher.BeginInvoke(() =>
            {
                // remove box on from groups
                var groups = _groupStore.Groups.Where(g => g.Members.Any(m => ReferenceEquals(m.Item, this)));

                foreach (var group in groups)
                {
                    group.RemoveTempBoxOnButton(this);
                }

                // removed box on wrapper from any pages
                paginationService.RemoveBoxOnWrapper(this, boxOnInfo);
            });
        }

        /// <summary>
        /// Recomputes whether the button belongs in activities from the underlying state and
        /// _isPressed. The float manager is updated only when float is on and membership changes.
        /// For example, going from false to true calls SetItem(this, true), while true to true
        /// makes no call.
        /// </summary>
        public override void TryUpdateActivitiesList()
        {
            var previouslyInActivities = CanAddIntoActivity;
            var newInActivities = _underlying.State.IsCdtBoxOnInActivities(_isPressed);
            CanAddIntoActivity = newInActivities;

            // if Box-on is floating, update the box-on wrapper in the activities list as well
            if (AllowFloat)
            {
                // if moving out of ACtivities or into, updates PageNavigationWrapper as well
                if (previouslyInActivities != newInActivities)
                {
                    PaginationFloatManager.SetItem(this, newInActivities);
                }
            }
        }

        /// <summary>
        /// The button board is updated only when an appearance is bound. The cloud hub is updated
        /// in every case.
        /// </summary>
        public void UpdateCloudHub(bool updateCallWell = false)
        {
            if (Underlying is { } appearance)
            {
                _buttonBoardService.UpdateCdtBoxOn(C9RefNum, appearance.State, appearance.PreviousState, ButtonLabel, GetVolume(), appearance.AudioDeviceType, appearance.ExtensionViewModel.Priority, appearance.ShowPrivacyLock, ButtonContentString);
            }

            CloudHubService.UpdateButton(this, updateCallWell);
        }

        public System.Windows.Input.ICommand DisconnectBoxOnCommand { get; }

        public ObservableCollection<GroupBroadCastTemp> Groups
        {
            get => _groups;
            set => SetProperty(ref _groups, value);
        }

        public ICommand OpenContextMenuCommand { get; }

        public ICommand CallwellDotsOpenContextMenuCommand { get; }

        /// <summary>
        /// Clears _forceLatched only on the move from a busy previous state to a non-busy current
        /// state, which is the end of a call. In every other case the flag keeps its value.
        /// </summary>
        public void SetEnforcedLatching()
        {
            if (Underlying.PreviousState.IsIBusy || Underlying.PreviousState.IsAllBusy)
            {
                // end of call when force latched
                if (!Underlying.State.IsIBusy && !Underlying.State.IsAllBusy)
                {
                    _forceLatched = false;
                }
            }
        }
        public System.Windows.Input.ICommand SelectGroupCommand { get; }

        public ICommand ToggleFloatCommand { get; }

        public void Invoke(CloudDialToneBoxedOnInvokeMode invokeMode, InvokeSource invokeSource, AudioDeviceTarget? audioDeviceTarget = null)
        {
            InvokeLocal(invokeMode, invokeSource, audioDeviceTarget);
        }

        private void InvokeLocal(CloudDialToneBoxedOnInvokeMode invokeMode, InvokeSource invokeSource = InvokeSource.Ui, AudioDeviceTarget? audioDeviceTarget = null, bool isMomentaryRelease = false)
        {
            // Any source other than the call-well dial pad clears the held flag, so a UI click
            // ends a momentary hold.
            if (invokeSource != InvokeSource.CallWellDialPad && _isPressed)
            {
                _isPressed = false;
            }

            // Return if block box-on/softbuttons when reconnecting flag is true or the buttonType is not in the standard mode
            if (_gatewayService.Reconnecting || Underlying != null && !Underlying.ClickHandlerMode.Equals(ClickHandlerMode.Standard))
            {
                _logService.Info($"Box on press ignored. State={Underlying?.State}, clickHandlerMode={Underlying?.ClickHandlerMode}");
                return;
            }
            ButtonStore.OnConnectionStrategyInvoke
                <ICloudDialToneBoxOnConnection, C9CallTypes.CloudDialTone.Connection.CdtBoxOnConnectionResult>(
                new CdtBoxOnConnectionRequest(Underlying, invokeMode, audioDeviceTarget, invokeSource, isMomentaryRelease)
                {
                    ExecuteResult = r =>
                    {
                        // When the result names a connection, the device is switched first if
                        // requested, and the call is then force-unmuted.
                        if (r.ToConnect is not null)
                        {
                            if (r.IsSwitchingDevice)
                            {
                                _gatewayService.SwitchDevice(r.ToConnect.Id, r.ToConnect.Device);
                                var callState = Underlying != null ? Underlying.State.ToString() : "Unknown";
                                _logService.Kpi($"User is changing device of box on call when call state is {callState}");
                            }

                            CdtManager.ToggleMuteForce(Underlying, false);
                        }
                    }
                });
        }
        /// <summary>
        /// Returns true only for a momentary key-down. For example, with the target device a
        /// headset, a key-down sets _forceLatched, sends a Toggle and returns false. The matching
        /// key-up keeps _forceLatched true, so it sends nothing and also returns false.
        /// </summary>
        public bool HardwarePress(bool isKeyDown, HardwareType hardwareType, bool isLatching = false, AudioDeviceTarget? audioDeviceTarget = null, bool fromFavorites = false)
        {
            if (Underlying?.BoxOnInfo is { } boxOnInfo)
            {
                // While busy, the call's current audio device decides; otherwise the target device
                // for cloud dial tone decides.
                if (Underlying.State.IsIBusy || Underlying.State.IsAllBusy)
                {
                    _forceLatched = IsLatchingEnforced(isKeyDown, Underlying.AudioDeviceType);
                }
                else
                {
                    _forceLatched = IsLatchingEnforced(isKeyDown, _audioDeviceManager.GetTargetDevice(CallType.CloudDialTone));
                }

                // A latched press toggles only on key-down, and key-up does nothing. Only the
                // non-latched path goes on to set _isPressed and send MomentaryPress or
                // MomentaryRelease.
                if (_forceLatched || IsLatching)
                {
                    if (isKeyDown)
                    {
                        InvokeLocal(CloudDialToneBoxedOnInvokeMode.Toggle, InvokeSource.CallWellDialPad);
                    }

                    return false;
                }
                else if (hardwareType != HardwareType.TouchScreen && Underlying != null)
                {
                    // Touch-screen presses never set _isPressed, so only physical keys affect the
                    // activities check.
                    _isPressed = isKeyDown;
                }

                if (isKeyDown)
                {
                    InvokeLocal(CloudDialToneBoxedOnInvokeMode.MomentaryPress, InvokeSource.CallWellDialPad);
                    return true;
                }
                else
                {
                    InvokeLocal(CloudDialToneBoxedOnInvokeMode.MomentaryRelease, InvokeSource.CallWellDialPad, isMomentaryRelease: true);
                }
            }

            return false;
        }

        /// <summary>
        /// On key-up the earlier decision is returned, so a press and its release are handled in
        /// the same mode. On key-down, latching is enforced only for a handset or headset target.
        /// </summary>
        private bool IsLatchingEnforced(bool isKeyDown, AudioDeviceTarget deviceTarget)
        {
            if (!isKeyDown)
            {
                // we like to do a proper call disconnection in that case
                return _forceLatched;
            }

            return deviceTarget == AudioDeviceTarget.Handset || deviceTarget == AudioDeviceTarget.Headset;
        }

        string GetC9Ref() => Underlying is { } underlying && underlying.BoxOnInfo is { } boxOnInfo ? 
            boxOnInfo.SpeedDial == null ? $"{underlying.C9RefNum}_box_on" : boxOnInfo.SpeedDial.C9RefNum : string.Empty;

        /// <summary>
        /// True for any of the IBusy, UBusy or AllBusy states, and false while no appearance is
        /// bound.
        /// </summary>
        public bool IsBusy => _underlying != null && (_underlying.State.IsIBusy || _underlying.State.IsUBusy || _underlying.State.IsAllBusy);

        public bool IsOffline => false;

        /// <summary>
        /// A KPI is logged only when the value really changes and Setup has finished.
        /// </summary>
        public override bool IsLatching
        {
            get => _isLatching;
            set
            {
                if (SetProperty(ref _isLatching, value))
                {
                    if (_isSetup)
                    {
                        _logService.Kpi($"Box-On latching set to {value}");
                    }
                }
            }
        }

        public int Volume => Underlying?.Volume ?? 0;

        /// <summary>
        /// Unlike Volume and GetVolume, these two members read Underlying directly with no null
        /// fallback.
        /// </summary>
        public bool IsButtonMuted => Underlying.IsButtonMuted;

        public ICommand ToggleMuteButtonVolumeCommand => Underlying.ToggleMuteButtonVolumeCommand;
        public int GetVolume() => Underlying?.GetVolume() ?? 0;

        public void SetVolume(int volume) => Underlying?.SetVolume(volume);

        public void ToggleSilence() => Underlying?.ToggleSilence();

        public bool RingtoneSilenced => Underlying?.RingtoneSilenced ?? false;

        public System.Windows.Input.ICommand TouchInvokeCommand { get; }
    }
}
