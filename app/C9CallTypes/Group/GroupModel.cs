/*
 * Drives a broadcast-group button on the dial pad. Group membership and selection are read from
 * the cached user-preference value Gbtn and shown as Members, and ButtonContentString joins the
 * selected members' labels. A UI click, touch or hardware press goes through Invoke, which hands a
 * GroupConnectionRequest to the button store; its result connects shout-down lines, unmutes box-on
 * lines and turns PushToTalk on. Closing the context menu saves selection changes through
 * GroupSettings, and toggling latching sends the group to the server. In both cases Gbtn is
 * replaced only after a successful save.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using C9CallTypes.Group.AdvancedSettings;
using C9CallTypes.Group.Connection;
using C9CallTypes.Group.Contracts;
using C9CallTypes.Group.Utility;
using C9CallTypes.ShoutDown;
using C9CallTypes.ShoutDown.Contracts;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrariRia;
using DrariRia.Dto;
using ButtonInfo = DrariRia.Dto.ButtonInfo;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Common.FunctionKeys;
using DrameNix.Common.Models;
using DrameNix.Common.Services;
using C9ButtonBoard.Contracts.Services;
using C9CloudHub.Contracts.Services;
using QuabeVia.Components.DialBoard.Button;
using Prism.Commands;

namespace C9CallTypes.Group
{
    public class GroupModel : DialPadItem, IGroupDialPadItem
    {
        private readonly ILogService _logService;
        private bool _pushToTalk;
        private readonly IGatewayService _gatewayService;
        private readonly IButtonBoardService _buttonBoardService;
        private string _buttonContentString;
        private readonly IDialogService _dialogService;
        private readonly IProtobufService _protobufService;
        private readonly ICloudHubService _cloudHubService;
        private readonly IFunctionKeyService _functionKeyService;
        private readonly INotificationService _notificationService;
        private readonly IButtonStore _buttonStore;
        private readonly IGroupStore _groupStore;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private bool _deviceInUse;
        /// <summary>
        /// Starts true, so the first time the menu is set closed SetProperty reports a change and
        /// the selection save in the setter runs.
        /// </summary>
        private bool _contextMenuOpen = true;
        /// <summary>
        /// Starts true; SetOffline clears it and SetOnline sets it again, and InvokeAction checks
        /// it before doing anything.
        /// </summary>
        private bool _activeButton = true;
        private ObservableCollection<IBroadcastGroupMember> _members;

        public GroupModel(ILogService logService,
            IAudioDeviceManager audioDeviceManager,
            IGatewayService gatewayService,
            IButtonBoardService buttonBoardService,
            IButtonStore buttonStore,
            IGroupStore groupStore,
            IUserPreferenceCacheService userPreferenceCacheService,
            string groupRef,
            IDialogService dialogService,
            INotificationService notificationService,
            IProtobufService protobufService,
            ICloudHubService cloudHubService,
            IUIClickModeService uiClickModeService,
            IFunctionKeyService functionKeyService
            )
        {
            _logService = logService;
            _gatewayService = gatewayService;
            _buttonBoardService = buttonBoardService;
            _buttonStore = buttonStore;
            _groupStore = groupStore;
            _userPreferenceCacheService = userPreferenceCacheService;
            AudioDeviceManager = audioDeviceManager;
            GroupRef = groupRef;
            NotificationService = notificationService;
            _dialogService = dialogService;
            _protobufService = protobufService;
            _cloudHubService = cloudHubService;
            _functionKeyService = functionKeyService;
            _notificationService = notificationService;
            ShowAdvancedSettingsCommand = new DelegateCommand(ShowAdvancedSettings);
            UIClickModeService = uiClickModeService;
            // A null argument is a plain click. Any other argument is unboxed as an
            // AudioDeviceTarget, which marks that device as preselected on the audio manager and
            // switches the mode to CommandInvokeWithPreselect.
            InvokeAction = o =>
            {

                // Only this UI path checks ActiveButton; HardwarePress and TouchInvokeCommand
                // reach Invoke without it.
                if (!ActiveButton) return;

                if (o != null)
                {
                    var device = (AudioDeviceTarget)o;
                    if (device == AudioDeviceTarget.Microphone)
                    {
                        AudioDeviceManager.IsMicrophonePreselected = true;
                        _logService.Kpi("Group Button Audio Device Microphone used");
                    }
                    else if (device == AudioDeviceTarget.LeftHandset)
                    {
                        AudioDeviceManager.IsLeftHandsetPreselected = true;
                        _logService.Kpi("Group Button Audio Device Left used");
                    }
                    else
                    {
                        // Reached for any target other than Microphone or LeftHandset. The
                        // constructor parameter is the same instance stored in AudioDeviceManager.
                        audioDeviceManager.IsRightHandsetPreselected = true;
                        _logService.Kpi("Group Button Audio Device Right used");
                    }

                }

                Invoke(o != null ? InvokeMode.CommandInvokeWithPreselect : InvokeMode.CommandInvoke, InvokeSource.Ui);
            };

            // The pressed argument must be a boxed bool. It is passed to the click-mode service
            // with the touch-screen hardware type and the button's current IsLatching value.
            TouchInvokeCommand = new DelegateCommand<object>(pressed => { UIClickModeService.HardwareInvoke(UIClickModeService, this, (bool) pressed, HardwareType.TouchScreen, IsLatching); });
        }

        public IAudioDeviceManager AudioDeviceManager { get; }

        public bool ForceLatched { get; set; }

        public override bool CanSearchResultToggle => true;
        public ICommand ShowAdvancedSettingsCommand { get; set; }

        public override string ButtonContentString
        {
            get => _buttonContentString;
            set
            {
                // The cloud hub is notified only when the text actually changes, so assigning an
                // identical string sends nothing.
                if (SetProperty(ref _buttonContentString, value))
                {
                    _cloudHubService.UpdateButton(this);
                }
            }
        }

        public bool ActiveButton
        {
            get => _activeButton;
            set => SetProperty(ref _activeButton, value);
        }

        /// <summary>
        /// Setting PushToTalk first runs its setter side effects (DeviceInUse, cloud hub, function
        /// key) before the button board is told the new state and label.
        /// </summary>
        public void UpdateGroupPushToTalk(bool pushToTalk, AudioDeviceTarget device)
        {
            PushToTalk = pushToTalk;
            AudioDeviceType = device;
            _buttonBoardService.UpdateGroup(GroupRef, ButtonLabel, pushToTalk);
        }

        /// <summary>
        /// Compares the saved selection with the Members flags. For example, saved {A, B} and
        /// ticked {B, C} give removed [A] and added [C], so the list becomes {B, C}. That list is
        /// written onto a BroadcastGroups built from Gbtn and saved through GroupSettings.
        /// </summary>
        private async Task UpdateSelectedMembers()
        {
            var selectedItems = GetGroupSelectedMembers(GroupRef);
            var memberSelectedItems = Members.Where(m => m.IsSelected).ToList();

            var removed = selectedItems // remove existing items
                .Where(s => memberSelectedItems.All(m => m.C9ref != s))
                .ToList();

            var added = memberSelectedItems // add new items
                .Where(m => !selectedItems.Contains(m.C9ref))
                .Select(m => m.C9ref)
                .ToList();

            // With nothing changed, no save is made and only the label is recomputed.
            if (!removed.Any() && !added.Any())
            {
                RefreshSubscribers();
                return;
            }

            foreach (var s in removed)
            {
                // Removals are applied first and additions appended, so kept refs stay in their
                // saved order ahead of new ones.
                selectedItems.Remove(s);
            }
            selectedItems.AddRange(added);

            var broadcastGroups = new BroadcastGroups(_userPreferenceCacheService.Gbtn);

            // Null when Groups is null or has no match for GroupRef; SetGroupSelectedMembers then
            // changes nothing.
            var group = broadcastGroups.Groups?.FirstOrDefault(g => g.GroupRef == GroupRef);

            SetGroupSelectedMembers(GroupRef, group, selectedItems);

            var groupSettings = new GroupSettings(this, _logService, _userPreferenceCacheService, _buttonStore, _groupStore, _buttonBoardService, NotificationService, _protobufService, _cloudHubService);

            var success = await groupSettings.SaveBroadcastGroup(group, broadcastGroups);

            if (success)
            {
                // The cache is replaced only on success, so a failed save leaves the previous Gbtn
                // in place.
                _userPreferenceCacheService.Gbtn = broadcastGroups;
                RefreshSubscribers();
            }
            else
            {
                // On failure Members is rebuilt from the cache, so the check marks fall back to
                // the saved selection.
                UpdateMembers(_buttonStore.Buttons);
            }
        }

        /// <summary>
        /// Walks the group's slot refs and keeps those that match a button in the passed list. A
        /// slot ref with no matching button is dropped from the selection. The result is written
        /// into the cached group object in memory only, with no server call, and then Members and
        /// the label are rebuilt.
        /// </summary>
        public void UpdateMembers(IEnumerable<IButtonDialPadItem> buttons)
        {
            var currentButtons = GetGroupMembers().ToList();
            var selectedButtons = GetGroupSelectedMembers(GroupRef);
            var groupButtons = GetGroupButtons(GroupRef);

            var groupMemberItem = new List<IBroadcastGroupMember>();

            foreach (var existingMember in currentButtons)
            {
                var button = buttons.FirstOrDefault(b => b.C9RefNum == existingMember);
                if (button != null)
                {

                    // A member ref found in the slots but absent from the group's Buttons list is
                    // added to the selection, so such a member appears ticked.
                    if (groupButtons.FirstOrDefault(gb => gb.C9RefNum == button.C9RefNum) == null)
                    {
                        selectedButtons.Add(button.C9RefNum);
                    }

                    bool isSelected = selectedButtons.Any(s => s == button.C9RefNum);
                    groupMemberItem.Add(new BroadcastGroupMember(button)
                    {
                        IsSelected = isSelected
                    });

                }
                else
                {
                    // ! Check if member no longer exists in buttonboard
                    selectedButtons.Remove(existingMember);
                }
            }

            SetGroupSelectedMembers(GroupRef, GetGroup(GroupRef), selectedButtons);

            // Assigns a new collection instance rather than changing the old one, so bindings see
            // one property change.
            Members = new ObservableCollection<IBroadcastGroupMember>(groupMemberItem);

            RefreshSubscribers();
        }

        public void RefreshSubscribers()
        {
            // Example: members A (selected), B (not selected) and C (selected) give the text "A,
            // C"; the setter then forwards the change to the cloud hub.
            ButtonContentString = string.Join(", ", Members.Where(p => p.IsSelected).Select(c => c.Item.ButtonLabel));
        }

        private void ShowAdvancedSettings()
        {
            // A new GroupSettings is built for each dialog opening, with this model passed in.
            var settings = new GroupSettings(this, _logService, _userPreferenceCacheService, _buttonStore, _groupStore, _buttonBoardService, NotificationService, _protobufService, _cloudHubService);
            _logService.Kpi("Group Advanced Settings used");
            _dialogService.ShowDialog("AdvancedSettings", "settings", settings);
        }

        public string GroupRef { get; }
        public INotificationService NotificationService { get; }

        public ObservableCollection<IBroadcastGroupMember> Members
        {
            get => _members;
            set
            {
                SetProperty(ref _members, value);
            }
        }

        public bool PushToTalk
        {
            get => _pushToTalk;
            set
            {
                // DeviceInUse, the cloud hub and the group's function key update only on a real
                // change; the key is set On or Off to match the new value.
                if (SetProperty(ref _pushToTalk, value))
                {
                    DeviceInUse = PushToTalk;
                    _cloudHubService.UpdateButton(this, false);
                    _functionKeyService.UpdateFunctionKeyState(((int)BroadcastGroupCode).GetFunctionKeyOfGroup(), value ? FunctionState.On : FunctionState.Off);
                }

                // Runs even when the value is unchanged. Turning push-to-talk off clears
                // ForceLatched, so the next hardware press checks enforced latching again.
                if (!value) ForceLatched = false;
            }
        }

        public IEnumerable<string> GetGroupMembers()
        {
            return GetGroupMembers(GroupRef);
        }

        public BroadcastGroup GetGroup(string groupRef)
        {
            // Null when the cache is empty or no group has this ref.
            return _userPreferenceCacheService.Gbtn?.Groups.FirstOrDefault(g => g.GroupRef == groupRef);
        }

        /// <summary>
        /// Builds a new list on each call, so callers such as UpdateSelectedMembers can add and
        /// remove refs without touching the cached group. The list is empty when the group or its
        /// Buttons is missing.
        /// </summary>
        public List<string> GetGroupSelectedMembers(string groupRef)
        {
            var selected = new List<string>();
            var group = GetGroup(groupRef);
            if (group?.Buttons != null)
            {
                selected = group.Buttons.ToList().Where(b => b.Selected).Select(b => b.C9RefNum).ToList();
            }
            return selected;

        }
        /// <summary>
        /// Returns an empty list when no group matches, so the lookup in UpdateMembers then finds
        /// nothing and auto-selects every matched member.
        /// </summary>
        List<ButtonInfo> GetGroupButtons(string groupRef)
        {
            List<ButtonInfo> buttons = new List<ButtonInfo>();

            var group = GetGroup(groupRef);

            if (group != null)
            {
                buttons = group.Buttons.ToList();
            }

            return buttons;
        }

        /// <summary>
        /// Clears every Selected flag, then sets it for each ref present in the group's Buttons.
        /// Refs not in that list are skipped, and a null group leaves nothing changed.
        /// </summary>
        public void SetGroupSelectedMembers(string groupRef, BroadcastGroup group, List<string> selectedMembers)
        {
            UnselectAllButtons(group);
            var groupButtons = group?.Buttons;
            foreach (var c9Ref in selectedMembers)
            {
                var button = groupButtons?.FirstOrDefault(gb => gb.C9RefNum == c9Ref);
                if (button != null) button.Selected = true;
            }
        }

        private void UnselectAllButtons(BroadcastGroup group)
        {
            if (group != null)
            {
                foreach (var button in group.Buttons)
                {
                    button.Selected = false;
                }
            }
        }

        /// <summary>
        /// Yields exactly 16 slot refs, indices 0 to 15. The sequence is lazy, so Gbtn is read at
        /// enumeration time and not when this method is called.
        /// </summary>
        private IEnumerable<string> GetGroupMembers(string groupRef)
        {
            for (int btnIndex = 0; btnIndex < 16; btnIndex++)
            {
                yield return _userPreferenceCacheService.Gbtn.GetButtonC9Ref(groupRef, btnIndex);
            }
        }

        /// <summary>
        /// With clear set, the label is emptied and the function-key label is left as it was.
        /// </summary>
        public void SetName(bool clear = false)
        {
            if (clear)
            {
                ButtonLabel = string.Empty;
                return;
            }
            // Falls back to an empty label when the cache service is null.
            ButtonLabel = _userPreferenceCacheService?.Gbtn.GetGroupName(GroupRef) ?? string.Empty;
            _functionKeyService.UpdateGroupLabel(((int)BroadcastGroupCode).GetFunctionKeyOfGroup(), ButtonLabel);
        }

        public void SetLatching()
        {
            // Falls back to momentary (false) when the cache service is null.
            IsLatching = _userPreferenceCacheService?.Gbtn.GetGroupLatching(GroupRef) ?? false;
        }

        protected override async Task ToggleIsLatching()
        {
            // The flag is flipped before the request and flipped back below if the server rejects
            // it.
            IsLatching = !IsLatching;

            var groups = new BroadcastGroups(_userPreferenceCacheService.Gbtn);
            var group = groups.Groups.FirstOrDefault(gb => gb.GroupRef == GroupRef);

            if (group != null)
            {
                // Only members whose item is a ShoutDownViewModel are written back, and the
                // group's previous Buttons list is replaced by them.
                var buttons = Members.Select(m => m.Item).OfType<ShoutDownViewModel>().ToList();
                group.Buttons.Clear();
                group.Buttons.AddRange(buttons.Select(groupButton => new ButtonInfo
                {
                    ButtonId = groupButton.Button.Id,
                    C9RefNum = groupButton.C9RefNum,
                    Selected = Members.Any(gm => gm.C9ref == groupButton.C9RefNum && gm.IsSelected),
                }).ToList());
                group.Label = ButtonLabel;
                group.IsLatching = IsLatching;
                var parameters = new Dictionary<string, string>
                {
                    { "action", "user" },
                    { "cmd", "trader_broadcastGroup" }
                };

                // The same action and command parameters send the whole group, including its
                // label, latching flag and button selection.
                var response = await _protobufService.PutAsync<BroadcastGroup>(parameters, group, (string)null, true, (string)null, false, (CancellationTokenSource)null);
                if (!response.IsSuccessStatusCode)
                {
                    IsLatching = !IsLatching;
                }
                else
                {
                    // The rebuilt groups become the cache only after a success status, which keeps
                    // the cache in step with the server.
                    _userPreferenceCacheService.Gbtn = groups;
                    if (IsLatching)
                    {
                        _logService.Kpi("Group Broadcast Button behavior set to Latching through context menu.");
                    }
                    else
                    {
                        _logService.Kpi("Group Broadcast Button behavior set to Momentary through context menu.");
                    }
                }
            }
        }
        public override string C9RefNum => GroupRef;

        public bool GetIsReadyForCallWell()
        {
            return PushToTalk;
        }

        public void Invoke(InvokeMode invokeMode, InvokeSource invokeSource, AudioDeviceTarget? audioDeviceTarget = null)
        {
            // While the gateway reconnects, every invoke from any source is dropped.
            if (_gatewayService.Reconnecting)
            {
                return;
            }

            _buttonStore.OnConnectionStrategyInvoke<GroupConnection, GroupConnectionResult>(new GroupConnectionRequest(this, invokeMode, invokeSource)
            {
                ExecuteResult = c =>
                {
                    // A null result or no ToConnect leaves PushToTalk and all lines unchanged.
                    if (c?.ToConnect != null)
                    {
                        // Only shout-down lines are connected, as a single call given all their
                        // ids; boxed-on lines in the same result are unmuted instead of
                        // connected.
                        var shoutDownConnections = c.ToConnect.Match(CallType.ShoutDown).ToList();

                        _gatewayService.ShoutdownConnect(shoutDownConnections.Select(x => x.Id).ToArray(), true, c.ToConnect.Device);

                        // The chosen device is also recorded on each shout-down view model so
                        // their state matches the gateway connection.
                        foreach (var call in shoutDownConnections.Select(p => p.Underlying).OfType<ShoutDownViewModel>()) call.AudioDeviceType = c.ToConnect.Device;

                        foreach (var liveListenGroup in c.ToConnect.Match(CallType.BoxOnCloudDialTone).ToList()) _gatewayService.MuteChannel(liveListenGroup.Underlying.C9RefNum, false);

                        // Marks the group active on the chosen device; GetIsReadyForCallWell
                        // reports this flag.
                        UpdateGroupPushToTalk(true, c.ToConnect.Device);
                    }
                }
            });
        }

        public IUserPreferenceCacheService UserPreferenceCacheService => _userPreferenceCacheService;
        public BroadcastGroupCode BroadcastGroupCode { get; set; }

        /// <summary>
        /// Removes only the first member with a matching ref; with no match nothing changes and the
        /// label is not recomputed.
        /// </summary>
        public void RemoveTempBoxOnButton(IDialPadItem boxOnDialPadItem)
        {
            var existing = Members.FirstOrDefault(m => m.C9ref == boxOnDialPadItem.C9RefNum);
            if (existing != null)
            {
                Members.Remove(existing);
                RefreshSubscribers();
            }
        }

        /// <summary>
        /// There is no duplicate check, so adding the same item twice gives two members and the
        /// label repeats it.
        /// </summary>
        public void AddTempBoxOnButton(IDialPadItem boxOnDialPadItem)
        {
            Members.Add(new BroadcastGroupMember(boxOnDialPadItem, true));
            RefreshSubscribers();
        }

        public override CallType CallType => CallType.GroupBroadcast;

        public bool DeviceInUse
        {
            get => _deviceInUse;
            protected set => SetProperty(ref _deviceInUse, value);
        }
        /// <summary>
        /// Always 0.
        /// </summary>
        public int Volume => 0;

        /// <summary>
        /// Always false; assignments are ignored.
        /// </summary>
        public override bool AllowFloat
        {
            get => false;
            set
            {
            }
        }

        public override int SortPriority => 4;

        public bool ContextMenuOpen
        {
            get => _contextMenuOpen;
            set
            {
                if (SetProperty(ref _contextMenuOpen, value))
                {
                    if (!value)
                    {
                        // The task is not awaited, so the setter returns before the save finishes
                        // and Members or the label may change later.
                        UpdateSelectedMembers();
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only for a key-down in momentary mode. For a latching button or enforced
        /// latching, only key-down invokes and the release is ignored. In plain momentary mode,
        /// release sends CommandRelease.
        /// </summary>
        public bool HardwarePress(bool isKeyDown, HardwareType hardwareType, bool isLatching = false, AudioDeviceTarget? audioDeviceTarget = null, bool fromFavorites = false)
        {
            if (isLatching)
            {
                if (isKeyDown)
                {
                    Invoke(InvokeMode.CommandInvoke, InvokeSource.Hardware, audioDeviceTarget);
                }
            }
            else if (_buttonStore.IsLatchingEnforced(CallType.ShoutDown, isKeyDown, ForceLatched))
            {
                if (isKeyDown)
                {
                    // ForceLatched stays set until PushToTalk is turned off, and it is passed to
                    // IsLatchingEnforced on later presses.
                    ForceLatched = true;
                    Invoke(InvokeMode.CommandInvoke, InvokeSource.Hardware, audioDeviceTarget);
                }
            }
            else
            {
                if (isKeyDown)
                {
                    Invoke(InvokeMode.CommandInvoke, InvokeSource.Hardware, audioDeviceTarget);
                    return true;

                }

                Invoke(InvokeMode.CommandRelease, InvokeSource.Hardware, audioDeviceTarget);
            }

            return false;
        }

        public void SetOffline()
        {
            ActiveButton = false;
        }

        public void SetOnline()
        {
            ActiveButton = true;
        }
        public ICommand TouchInvokeCommand { get; }
    }

}
