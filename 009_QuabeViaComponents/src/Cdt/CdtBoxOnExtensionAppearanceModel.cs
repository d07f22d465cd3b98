using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Services;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.ExtensionAppearances;
using DrameNix.Common.ViewModels;
using DrameNix.Contracts;
using C9StateMachine;
using QuabeVia.Components.ApiAnalytics;
using QuabeVia.Components.ButtonBoard.CloudHub.Buttons;
using QuabeVia.Components.DialBoard.Button;
using QuabeVia.Components.DialBoard.ConnectionStrategy;
using QuabeVia.Components.ExtensionAppearances;
using QuabeVia.Components.Settings.ButtonBoard;
using QuabeVia.Contracts;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using C9Logging.Contracts;

namespace QuabeVia.Components.Cdt
{
    public class CdtBoxOnExtensionAppearanceModel : CdtDialPadModelBase, ICdtBoxOnDialPadItem
    {
        public CdtBoxOnExtensionAppearanceModel(
            ILogService logService,
            ICdtManager cdtManager,
            IButtonStore buttonStore,
            IPaginationFloatManager paginationFloatManager,
            IGatewayService gatewayService,
            INotificationService notificationService,
            ICloudHubService cloudHubService,
            IRecordingOnDemandService recordingOnDemandService,
            IUIClickModeService uiClickModeService,
            IButtonBoardService buttonBoardService,
            ICloudDialToneActivityRecordService cloudDialToneActivityRecordService,
            IUserPreferenceCacheService userPreferenceCacheService,
            IButtonBoardPresenter buttonBoardPresenter,
            IAudioDeviceManager audioDeviceManager)
            : base(logService, cdtManager, buttonStore, paginationFloatManager, recordingOnDemandService, uiClickModeService)
        {
            _gatewayService = gatewayService;
            _notificationService = notificationService;
            _buttonBoardService = buttonBoardService;
            _cloudDialToneActivityRecordService = cloudDialToneActivityRecordService;
            _userPreferenceCacheService = userPreferenceCacheService;
            ButtonBoardPresenter = buttonBoardPresenter;
            _audioDeviceManager = audioDeviceManager;
            CloudHubService = cloudHubService;

            AllowFloat = true;

            // A non-null argument (an audio device target) means press-to-talk on that device.
            // Null means a plain latching click on the default device. An argument of any other
            // type still selects momentary, but with no device.
            InvokeAction = (o) =>
            {
                Invoke(
                    o != null 
                        ? CloudDialToneBoxedOnInvokeMode.Momentary 
                        : CloudDialToneBoxedOnInvokeMode.Latching,
                    InvokeSource.Unknown,
                    o as AudioDeviceTarget?);
            };

            DisconnectBoxOnCommand = new DelegateCommand(() => DisconnectBoxOn(InvokeSource.Unknown));
            OpenContextMenuCommand = new DelegateCommand(() =>
            {
                // The group list is built once, on the first context-menu open. After that,
                // selection is tracked through SelectGroupCommand, not rebuilt from membership.
                if (Groups == null) //only initialize once
                {
                    var groups = buttonStore.Groups.Select(g => new GroupBroadCastTemp(g)).ToList();
                    Groups = new ObservableCollection<GroupBroadCastTemp>(groups);
                    foreach (var group in Groups)
                    {
                        group.IsSelected = group.GroupDialPadItem.Members.Any(m => m.Item == this);
                    }
                }

                // Active participants are rebuilt only while the line is in use. Each open
                // refreshes them from the session peers, kept only if they are known participants.
                if (!Underlying.State.IsInvalid && !Underlying.State.IsOffline && !Underlying.State.IsIdle)
                {
                    Underlying.ActiveParticipants.Clear();
                    foreach (var btnInfo in Underlying.ActivePeersFromSoSession)
                    {
                        if (Underlying.Participants.Any(p => p.Unamef == btnInfo.Unamef))
                        {
                            var newParti = new QuabeVia.Components.DialBoard.Button.ButtonUser(
                                btnInfo.FirstName + " " + btnInfo.Uname,
                                false,false,false,false,false);
                            Underlying.ActiveParticipants.Add(newParti);

                        }
                    }
                }
                
            });

            SelectGroupCommand = new DelegateCommand<GroupBroadCastTemp>(g =>
            {
                if (g.IsSelected)
                {
                    // 16 is the group broadcast cap. The selection is undone so the menu checkbox
                    // matches the group's real membership.
                    if (g.GroupDialPadItem.Members.Count == 16)
                    {
                        g.IsSelected = false; //avoid ugly context menu that stays open
                        _notificationService.Publish("Group broadcast has reached maximum number of buttons", NotificationLevel.Warning);
                    }
                    else
                    {
                        _logService.Kpi($"Box-On button {C9RefNum} added to a Group Broadcast");
                        g.GroupDialPadItem.AddTempBoxOnButton(this);
                    }
                }
                else
                {
                    _logService.Kpi($"Box-On button {C9RefNum} removed from a Group Broadcast");
                    g.GroupDialPadItem.RemoveTempBoxOnButton(this);
                }
            });

            ToggleFloatCommand = new DelegateCommand(() =>
            {
                AllowFloat = !AllowFloat;
                _logService.Kpi($"Box-On Float Toggle {(AllowFloat ? "On" : "Off")} used");
                // Turning float on adds the item to activities only if its current state belongs
                // there. Turning it off always removes it.
                bool addToActivities = AllowFloat && Underlying.State.IsInActivities();
                PaginationFloatManager.SetItem(this, addToActivities);
            });

            ReleaseCommand = new DelegateCommand(() => Invoke(CloudDialToneBoxedOnInvokeMode.Latching, InvokeSource.Unknown));
        }

        public void DisconnectBoxOn(InvokeSource invokeSource = InvokeSource.UiButtonPress)
        {
            // The suffix marks disconnects of speed-dial box-ons in the KPI log.
            _logService.Kpi($"Box-On button {C9RefNum} disconnected {(Underlying.BoxOnInfo?.SpeedDial != null ? "(speed dial)" : "")}");
            ButtonStore.OnConnectionStrategyInvoke<CloudDialToneBoxOnConnection, CdtBoxOnConnectionResult>(
                new CdtBoxOnConnectionRequest(Underlying, CloudDialToneBoxedOnInvokeMode.Disconnect, null, invokeSource, false));
        }
        
        public override string C9RefNum => GetC9Ref();

        public override ICommand ReleaseCommand { get; }

        public override ICloudHubButtonCacheItem GenerateCloudHubCache(ICloudHubService cloudHubService)
        {
            var cache = new CloudDialToneBoxOnExtensionAppearanceCloudHubButtonCache(this);
            cache.Sync(cloudHubService);
            return cache;
        }

        public override int SortPriority => (Underlying as IActivityDialPadItem)?.SortPriority ?? 0;

        public ICdtExtensionAppearanceModel Underlying
        {
            get => _underlying;
            set => SetProperty(ref _underlying, value);
        }

        public ICloudHubService CloudHubService { get; }

        public IButtonBoardPresenter ButtonBoardPresenter { get; }

        public void Setup(ICdtExtensionAppearanceModel underlying, IPaginationService paginationService, IDispatcherProvider dispatcherProvider)
        {
            // Cleared during setup so that applying the latching preference below does not log a
            // KPI as if the user changed it. It is set true again at the end.
            _isSetup = false; //so it doesn't generate logs on auto set latching
            if (!string.IsNullOrEmpty(underlying.BoxOnInfo.ButtonLabel))
            {
                ButtonLabel = underlying.BoxOnInfo.ButtonLabel;
                ButtonContentString = underlying.ButtonContentString;
            }
            else if (underlying.SpeedDial is ICdtSpeedDialViewModel speedDial)
            {
                ButtonLabel = speedDial.Contact.ButtonLabel ?? speedDial.Contact.FullName;
                ButtonContentString = speedDial.Contact.PreferredNumber;
                // Groups named on the speed-dial contact are collected now. Joining them is
                // deferred to the dispatcher, because group membership is UI-bound.
                var groupsToAddAutomatically = ButtonStore.Groups.Where(g => speedDial.Contact.BoxOnGroupBroadCasts.Contains(g.C9RefNum)).ToList();

                dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                {
                    foreach (var group in groupsToAddAutomatically)
                    {
                        // The 16-member cap is checked before each add. Once one group is full,
                        // the loop stops, so later groups in the list are not tried either.
                        if (group.Members.Count == 16)
                        {
                            _notificationService.Publish($"Failed to add box-on button to group: {group.ButtonLabel}, reached max number of items", NotificationLevel.Warning);
                            break;
                        }
                        else
                        {
                            _logService.Kpi("Box-On button added to a Group Broadcast automatically");
                            group.AddTempBoxOnButton(this);
                        }
                    }

                }));
            }
            else
            {
                ButtonLabel = underlying.ExtensionViewModel.DisplayName;
                ButtonContentString = underlying.ButtonContentString;
            }

            // Underlying must be assigned before IsLatching and BoxOn. C9RefNum, logging and state
            // caches all read through it.
            Underlying = underlying;
            IsLatching = _userPreferenceCacheService.General.BoxOnButtonBehavior == BoxOnButtonBehavior.Latched;
            
            Underlying.BoxOn(this);
            dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                paginationService.AddBoxOnWrapper(this, Underlying.BoxOnInfo);
            }));
            _isSetup = true;
        }

        public void TearDown(IPaginationService paginationService, IDispatcherProvider dispatcherProvider)
        {
            // BoxOnInfo is captured before UnboxOn, because the deferred removal below runs later
            // and still needs the original info.
            var boxOnInfo = Underlying.BoxOnInfo;

            Underlying.UnboxOn();
            PaginationFloatManager.SetItem(this, false);
            dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Every group that holds this button drops it. This way a torn-down button leaves
                // no stale member in a group broadcast.
                foreach (var group in ButtonStore.Groups.Where(g => g.Members.Any(m => m.Item == this)))
                {
                    group.RemoveTempBoxOnButton(this);
                }
                paginationService.RemoveBoxOnWrapper(this, boxOnInfo);
            }));

        }

        public override void TryUpdateActivitiesList()
        {
            // The previous value is read first so the float manager is called only when activity
            // eligibility actually changes. It is not called when float is off.
            var canAdd = CanAddIntoActivity;

            var stateNowInActivityList = Underlying.State.IsInActivities();
            CanAddIntoActivity = stateNowInActivityList;
            if (AllowFloat && canAdd != stateNowInActivityList)
            {
                PaginationFloatManager.SetItem(this, stateNowInActivityList);
            }
        }

        public override ITraderButtonStateCache GenerateStateCache()
        {
            // Returns null before setup, when there is no underlying model to report.
            if (Underlying == null)
            {
                return null;
            }
            return new CloudDialToneBoxOnButtonStateCache
            (
                Underlying.State,
                Underlying.PreviousState,
                ButtonLabel,
                GetVolume(),
                Underlying.AudioDeviceType,
                Underlying.ShowPrivacyLock, 
                Underlying.ExtensionViewModel.Priority,
                this
            );
        }

        public void UpdateCloudHub(bool updateCallWell = false)
        {
            // The board update is skipped with no underlying model, but the hub is always
            // notified.
            if (Underlying != null)
            {
                _buttonBoardService.UpdateCdtBoxOn(C9RefNum, Underlying.State, Underlying.PreviousState, ButtonLabel,
                    GetVolume(), Underlying.AudioDeviceType, Underlying.ExtensionViewModel.Priority, Underlying.ShowPrivacyLock, ButtonContentString);
            }
            CloudHubService.UpdateButton(this, updateCallWell);
        }

        private readonly IGatewayService _gatewayService;
        private readonly INotificationService _notificationService;
        private readonly IButtonBoardService _buttonBoardService;
        private readonly ICloudDialToneActivityRecordService _cloudDialToneActivityRecordService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IAudioDeviceManager _audioDeviceManager;

        private ICdtExtensionAppearanceModel _underlying;
        private ObservableCollection<GroupBroadCastTemp> _groups;
        private bool _isSetup;
        private bool _forceLatched;

        public ICommand DisconnectBoxOnCommand { get; }

        public ObservableCollection<GroupBroadCastTemp> Groups
        {
            get => _groups;
            set => SetProperty(ref _groups, value);
        }

        public ICommand OpenContextMenuCommand { get; }

        public void SetEnforcedLatching()
        {
            // Enforced latching is cleared only on leaving a busy state. It stays in force while
            // the line remains busy, and it is left alone when the line was never busy.
            if (Underlying.PreviousState.IsIBusy || Underlying.PreviousState.IsAllBusy)
            {
                if (!Underlying.State.IsIBusy && !Underlying.State.IsAllBusy)
                {
                    _forceLatched = false;
                }
            }
        }

        public ICommand SelectGroupCommand { get; }

        public ICommand ToggleFloatCommand { get; }

        public void Invoke(CloudDialToneBoxedOnInvokeMode invokeMode, InvokeSource invokeSource, AudioDeviceTarget? audioDeviceTarget = null)
        {
            InvokeLocal(invokeMode, invokeSource, audioDeviceTarget);
        }

        private void InvokeLocal(CloudDialToneBoxedOnInvokeMode invokeMode, InvokeSource invokeSource, AudioDeviceTarget? audioDeviceTarget, bool isMomentaryRelease = false)
        {
            // Presses are dropped while the gateway reconnects or the button is in any
            // click-handler mode other than Standard. The log records the state so ignored presses
            // can be traced.
            if (_gatewayService.Reconnecting
                || (Underlying != null && !Underlying.ClickHandlerMode.Equals(ClickHandlerMode.Standard)))
            {
                _logService.Info($"Box on press ignored. State={Underlying?.State}, clickHandlerMode={Underlying?.ClickHandlerMode}");
                return;
            }

            ButtonStore.OnConnectionStrategyInvoke<CloudDialToneBoxOnConnection, CdtBoxOnConnectionResult>(
                new CdtBoxOnConnectionRequest(Underlying, invokeMode, audioDeviceTarget, invokeSource, isMomentaryRelease)
                {
                    ExecuteResult = (result) =>
                    {
                        if (result.ToConnect != null)
                        {
                            if (result.IsDeviceToggle)
                            {
                                // A device toggle on a line that is not active stops the activity
                                // record first. It then flags DeviceToggling so the reconnect is
                                // treated as a toggle and not a new activity.
                                if (!_underlying.State.IsActive)
                                {
                                    _cloudDialToneActivityRecordService.ToggleDeviceStop(Underlying);
                                    Underlying.DeviceToggling = true;
                                }
                            }

                            if (result.IsSwitchingDevice)
                            {
                                _gatewayService.SwitchDevice(result.ToConnect.Id, result.ToConnect.Device);
                                string state = Underlying != null ? Underlying.State.ToString() : "Unknown";
                                _logService.Kpi($"User is changing device of box on call when call state is {state}");
                            }

                            // Any result with something to connect unmutes the line. This holds
                            // whether it is a fresh connect, a toggle or a device switch.
                            CdtManager.ToggleMuteForce(Underlying, false);
                        }
                    }

                });
        }

        public bool HardwarePress(bool isKeyDown, HardwareType hardwareType, bool isLatching = false, AudioDeviceTarget? audioDeviceTarget = null, bool fromFavorites = false)
        {
            var state = Underlying;

            if (state?.BoxOnInfo != null)
            {
                if (state.State.IsIBusy || state.State.IsAllBusy)
                {
                    // When the line is busy, the device already in use on the call decides
                    // enforced latching. Otherwise the device a new audio call would target
                    // decides.
                    _forceLatched = IsLatchingEnforced(isKeyDown, state.AudioDeviceType);
                }
                else
                {
                    _forceLatched = IsLatchingEnforced(isKeyDown, _audioDeviceManager.GetTargetDevice(CallType.Audio));
                }

                // Enforced latching wins over the user's momentary preference. Key-up does nothing
                // in latching mode, so a press toggles the line instead of holding it.
                if (_forceLatched || IsLatching)
                {
                    if (isKeyDown)
                    {
                        InvokeLocal(CloudDialToneBoxedOnInvokeMode.Latching, InvokeSource.HardwareButtonPress, null);
                    }
                }
                else
                {
                    if (isKeyDown)
                    {
                        InvokeLocal(CloudDialToneBoxedOnInvokeMode.Momentary, InvokeSource.HardwareButtonPress, null);
                        return true;
                    }
                    // Key-up in momentary mode sends the release with isMomentaryRelease set. It
                    // returns false, so only the key-down reports the press as taken.
                    InvokeLocal(CloudDialToneBoxedOnInvokeMode.MomentaryRelease, InvokeSource.HardwareButtonPress, null, true);
                }
            }

            return false;
        }

        private bool IsLatchingEnforced(bool isKeyDown, AudioDeviceTarget deviceTarget)
        {
            // On key-up the decision made at key-down is kept. This stops a device change between
            // press and release from flipping the mode mid-press and leaving a release unmatched.
            if (!isKeyDown)
            {
                return _forceLatched;
            }

            // Speaker and handpiece always force latching on key-down. Every other device follows
            // the user's latching preference.
            return deviceTarget == AudioDeviceTarget.Speaker || deviceTarget == AudioDeviceTarget.HandPiece;
        }


        private string GetC9Ref()
        {
            var state = Underlying;
            var boxOn = state?.BoxOnInfo;
            if (state == null || boxOn == null)
            {
                return string.Empty;
            }

            // A speed-dial box-on takes the speed dial's reference. Otherwise the extension's
            // reference gets a "_box_on" suffix, so it differs from the plain extension button.
            // With no underlying model or box-on info, the reference is empty.
            if (boxOn.SpeedDial != null)
            {
                return boxOn.SpeedDial.C9RefNum;
            }

            return $"{state.C9RefNum}_box_on";
        }

        public bool IsBusy => _underlying != null 
                              && (_underlying.State.IsIBusy 
                                  || _underlying.State.IsUBusy 
                                  || _underlying.State.IsAllBusy);
        /// <summary>
        /// Box-on items never report offline.
        /// </summary>
        public bool IsOffline => false;

        public override bool IsLatching
        {
            get { return _isLatching; }
            set
            {
                if (SetProperty(ref _isLatching, value) && _isSetup)
                {
                    _logService.Kpi($"Box-On latching set to {value}");
                }
            }
        }

        /// <summary>
        /// Volume falls back to 0 when no underlying model is set. SetVolume and ToggleSilence do
        /// nothing then.
        /// </summary>
        public int Volume => Underlying?.Volume ?? 0;
        public int GetVolume() => Underlying?.GetVolume() ?? 0;

        public void SetVolume(int volume)
        {
            Underlying?.SetVolume(volume);
        }

        public void ToggleSilence()
        {
            Underlying?.ToggleSilence();
        }
    }

    /// <summary>
    /// Wraps a group broadcast with this button's membership checkbox for the context menu.
    /// </summary>
    public class GroupBroadCastTemp : BindableBase
    {
        public IGroupDialPadItem GroupDialPadItem { get; }

        private bool _isSelected;

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        public GroupBroadCastTemp(IGroupDialPadItem groupDialPadItem)
        {
            GroupDialPadItem = groupDialPadItem;
        }
    }
}
