/*
 * Represents a dial pad button for a broadcast group whose members and their selection are kept in
 * the cached user preferences (Gbtn). UpdateMembers builds the Members collection from the group's
 * 16 member slots, and RefreshSubscribers turns the selected members into the button label, which
 * is pushed to the cloud hub. When the context menu closes, UpdateSelectedMembers compares the
 * on-screen selection with the cache and saves any difference through GroupSettings. UI clicks and
 * hardware presses both end in Invoke, which sends a connection request to the button store. The
 * result's callback connects channels and sets PushToTalk, which updates device-in-use, cloud hub
 * and function key state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Services;
using MineTra.Contracts;
using DrariRia.Dto;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Common.FunctionKeys;
using DrameNix.Contracts;
using QuabeVia.Components.Settings.ButtonBoard;
using QuabeVia.Components.DialBoard.Button.AdvancedSettings;
using QuabeVia.Components.DialBoard.ConnectionStrategy;
using QuabeVia.Components.ButtonBoard.CloudHub.Buttons;
using Google.Protobuf.Collections;
using Prism.Services.Dialogs;
using Prism.Commands;
using C9Logging.Contracts;
using C9CallTypes.Group.Contracts;
using ButtonInfo = DrariRia.Dto.ButtonInfo;

namespace QuabeVia.Components.DialBoard.Button;

public class Group : DialPadItem, IGroupDialPadItem
{
	private readonly ILogService _logService;
	private readonly IGatewayService _gatewayService;
	private readonly IButtonBoardService _buttonBoardService;
	private readonly IDialogService _dialogServicePrism;
	private readonly IProtobufService _protobufService;
	private readonly ICloudHubService _cloudHubService;
	private readonly IFunctionKeyService _functionKeyService;
	private readonly INotificationService _notificationService;
	private readonly IButtonStore _buttonStore;
	private readonly IUserPreferenceCacheService _userPreferenceCacheService;


	/// <summary>
	/// State value for Push To Talk
	/// </summary>
	private bool _pushToTalk;

    /// <summary>
    /// Stores the services and wires the advanced settings command. It also defines InvokeAction,
    /// the entry point for UI clicks, whose argument is either null or a boxed AudioDeviceTarget.
    /// </summary>
    public Group(
        ILogService logService,
        IAudioDeviceManager audioDeviceManager,
        IGatewayService gatewayService,
        IButtonBoardService buttonBoardService,
        IButtonStore buttonStore,
        IUserPreferenceCacheService userPreferenceCacheService,
        string groupRef,
        IDialogService dialogServicePrism,
        INotificationService notificationService,
        IProtobufService protobufService,
        ICloudHubService cloudHubService,
        IUIClickModeService uiClickModeService,
        IFunctionKeyService functionKeyService)
    {
        _logService = logService;
        _gatewayService = gatewayService;
        _buttonBoardService = buttonBoardService;
        _buttonStore = buttonStore;
        _userPreferenceCacheService = userPreferenceCacheService;
        AudioDeviceManager = audioDeviceManager;
        GroupRef = groupRef;
        NotificationService = notificationService;
        _dialogServicePrism = dialogServicePrism;
        _protobufService = protobufService;
        _cloudHubService = cloudHubService;
        _functionKeyService = functionKeyService;
        _notificationService = notificationService;
        ShowAdvancedSettingsCommand = new DelegateCommand(ShowAdvancedSettings);

		UIClickModeService = uiClickModeService;
        InvokeAction = o =>
        {
            // UI clicks are ignored while the button is offline (see SetOffline). Hardware presses
            // do not check this flag.
            if (!ActiveButton)
            {
                return;
            }

            // Any device other than Microphone or LeftHandset falls through to the right handset.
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
                    audioDeviceManager.IsRightHandsetPreselected = true;
                    _logService.Kpi("Group Button Audio Device Right used");
                }
            }
            // A click that names a device forces the group on, and a plain click toggles it. The
            // chosen device is carried by the preselection flag set above, not by the last
            // argument.
            Invoke(o != null ? InvokeMode.On : InvokeMode.Toggle, InvokeSource.UI, null);
        };
    }

    /// <summary>
    /// Offers access to configuration AudioDevice per button
    /// </summary>
    public IAudioDeviceManager AudioDeviceManager { get; }

    /// <summary>
    /// Force latched via MODS
    /// </summary>
    public bool ForceLatched { get; set; }

    public override bool CanSearchResultToggle => true;

    public ICommand ShowAdvancedSettingsCommand { get; set; }

    /// <summary>
    /// The button's label
    /// </summary>
    public override string ButtonContentString
    {
        get => _buttonContentString;
        set
        {
            // SetProperty returns false when the label is unchanged, so the cloud hub is only
            // updated on a real change.
            if (SetProperty(ref _buttonContentString, value))
            {
                _cloudHubService.UpdateButton(this, true);
            }
        }
    }

    public bool ActiveButton
    {
        get => _activeButton;
        set => SetProperty(ref _activeButton, value);
    }

    /// <summary>
    /// Updates the group
    /// </summary>
    public void UpdateGroupPushToTalk(bool pushToTalk, AudioDeviceTarget device)
    {
        // The PushToTalk setter fires its own side effects before the button board service is told
        // about the new state.
        PushToTalk = pushToTalk;
        AudioDeviceType = device;
        _buttonBoardService.UpdateGroup(GroupRef, ButtonLabel, pushToTalk);
    }

    private string _buttonContentString;
    private bool _deviceInUse;
    private bool _activeButton = true;

    /// <summary>
    /// Runs when the context menu closes. Example: the cache has {A, B} selected and the UI has {B,
    /// C}. Then unselectedItems is [A], selectedItemsNotSelected is [C], and the list saved becomes
    /// {B, C}. With no difference, only the label is refreshed.
    /// </summary>
    private async Task UpdateSelectedMembers()
    {
        var selectedItems = GetGroupSelectedMembers(GroupRef);
        var memberSelectedItems = Members.Where(m => m.IsSelected);
        var unselectedItems = selectedItems.Where(s => memberSelectedItems.All(m => m.C9ref != s)).ToList();
        var selectedItemsNotSelected = memberSelectedItems.Where(m => !selectedItems.Contains(m.C9ref)).Select(m => m.C9ref).ToList();

        if (!unselectedItems.Any() && !selectedItemsNotSelected.Any())
        {
            RefreshSubscribers();
            return;
        }

        foreach (var unselectedItem in unselectedItems)
        {
            selectedItems.Remove(unselectedItem);
        }
        selectedItems.AddRange(selectedItemsNotSelected);

        // The group is looked up in this BroadcastGroups object, so the selection written below is
        // part of what SaveBroadcastGroup receives.
        BroadcastGroups broadcastGroups = new(_userPreferenceCacheService.Gbtn);
        var groupSettings = new GroupSettings(
            this,
            _logService,
            _userPreferenceCacheService,
            _buttonStore,
            _buttonBoardService,
            NotificationService,
            _protobufService,
            _cloudHubService);
        // If no group matches GroupRef, broadcastGroup is null and SetGroupSelectedMembers marks
        // nothing.
        BroadcastGroup broadcastGroup = broadcastGroups.Groups?.FirstOrDefault(g => g.GroupRef == GroupRef);
        SetGroupSelectedMembers(GroupRef, broadcastGroup, selectedItems);

        var success = await groupSettings.SaveBroadcastGroup(broadcastGroup, broadcastGroups);
        if (success)
        {
            // The cache is replaced only after a successful save.
            _userPreferenceCacheService.Gbtn = broadcastGroups;
            RefreshSubscribers();
            return;
        }

        // A failed save rebuilds Members from the cache, so the UI selection returns to the stored
        // state.
        UpdateMembers(_buttonStore.Buttons);
    }

    /// <summary>
    /// Updates the members based on the state of the Button Setttings
    /// </summary>
    /// <param name="buttons"> Content of button settings </param>
    public void UpdateMembers(IEnumerable<IButtonDialPadItem> buttons)
    {
        var btnMembers = GetGroupMembers().ToList();
        var selectedGroupMembers = GetGroupSelectedMembers(GroupRef);
        var gbButtons = GetGroupButtons(GroupRef);

        // existing button configuration
        var members = new List<BroadcastGroupMember>();


        foreach (var existingMember in btnMembers)
        {
            // if the button does not exist, an empty set will remain.
            var button = buttons.FirstOrDefault(b => b.C9RefNum == existingMember);
            if (button != null)
            {
                // A button with no entry in the cached group is shown as selected.
                // SetGroupSelectedMembers only flags existing entries, so this default is not
                // written into the cache.
                if (gbButtons.FirstOrDefault(gb => gb.C9RefNum == button.C9RefNum) is null)
                {
                    selectedGroupMembers.Add(button.C9RefNum);
                }

                var isSelected = selectedGroupMembers.Any(s => s == button.C9RefNum);

                members.Add(new BroadcastGroupMember(button, false) { IsSelected = isSelected });
            }
            else
            {
                selectedGroupMembers.Remove(existingMember);
            }
        }

        // GetGroup reads the cache again, so the flags land on the currently cached group object.
        SetGroupSelectedMembers(GroupRef, GetGroup(GroupRef), selectedGroupMembers);
        Members = new ObservableCollection<BroadcastGroupMember>(members);
        RefreshSubscribers();
    }

    public string GroupRef { get; }

    public INotificationService NotificationService { get; }

    /// <summary>
    /// The label is the comma-joined labels of the selected members, for example "Alpha, Bravo".
    /// Members must already be set, for example by UpdateMembers.
    /// </summary>
    public void RefreshSubscribers()
    {
        ButtonContentString = string.Join(", ", Members.Where(p => p.IsSelected).Select(c => c.Item.ButtonLabel));
    }

    private void ShowAdvancedSettings()
    {
        // A new GroupSettings is built for each opening and passed to the "AdvancedSettings"
        // dialog under the key "settings". No result callback is given.
        var groupSettings = new GroupSettings(
            this,
            _logService,
            _userPreferenceCacheService,
            _buttonStore,
            _buttonBoardService,
            NotificationService,
            _protobufService,
            _cloudHubService);
        var parameters = new DialogParameters { { "settings", groupSettings } };
        _logService.Kpi("Group Advanced Settings used");
        _dialogServicePrism.ShowDialog("AdvancedSettings", parameters, null);
    }

    private ObservableCollection<BroadcastGroupMember> _members;
    public ObservableCollection<BroadcastGroupMember> Members 
    { 
        get => _members; 
        set => SetProperty(ref _members, value);
    } 

    public bool PushToTalk
    {
        get => _pushToTalk;
        set
        {
            // DeviceInUse, the cloud hub and the function key state change only when the value
            // actually changes. True maps to Connected and false to NotInUse.
            if (SetProperty(ref _pushToTalk, value))
            {
                DeviceInUse = PushToTalk;
				_cloudHubService.UpdateButton(this, false);
				_functionKeyService.UpdateFunctionKeyState(BroadcastGroupCode, value ? FunctionState.Connected : FunctionState.NotInUse);
            }

            // Turning push-to-talk off always clears ForceLatched, even if it was already off.
            if (value == false)
            {
                ForceLatched = false;
            }
        }
    }

    private bool _contextMenuOpen = true;
    public IEnumerable<string> GetGroupMembers()
    {
        return GetGroupMembers(GroupRef);
    }

    public BroadcastGroup GetGroup(string groupRef)
    {
        BroadcastGroups broadcastGroups = _userPreferenceCacheService.Gbtn;
        // Returns null when the cache, its group list or a matching group is missing.
        return broadcastGroups?.Groups?.FirstOrDefault(g => g.GroupRef == groupRef);
    }

    /// <summary>
    /// Returns a new list, so callers may change it freely. Changes reach the cache only through
    /// SetGroupSelectedMembers. A missing group or button list gives an empty list.
    /// </summary>
    public List<string> GetGroupSelectedMembers(string groupRef)
    {
        var selectedMembers = new List<string>();
        var broadcastGroup = GetGroup(groupRef);
        if (broadcastGroup != null && broadcastGroup.Buttons != null)
        {
            selectedMembers = broadcastGroup.Buttons.Where(b => b.Selected).Select(b => b.C9RefNum).ToList();
        }

        return selectedMembers;
    }

    /// <summary>
    /// Returns all of the group's entries, selected or not, or an empty list when the group is not
    /// found.
    /// </summary>
    private List<ButtonInfo> GetGroupButtons(string groupRef)
    {
        var selectedMembers = new List<ButtonInfo>();
        var broadcastGroup = GetGroup(groupRef);
        if (broadcastGroup != null)
        {
            selectedMembers = broadcastGroup.Buttons.ToList();
        }

        return selectedMembers;
    }

    /// <summary>
    /// Clears every Selected flag first, so the given list becomes the complete selection. Refs
    /// with no entry in the group are ignored, and a null group leaves nothing changed.
    /// </summary>
    public void SetGroupSelectedMembers(string groupRef, BroadcastGroup group, List<string> selectedMembers)
    {
        UnselectAllButtons(group);
        var broadcastCachedTemp = group?.Buttons;
        foreach (var selectedMember in selectedMembers)
        {
            
            var gbCachedTemp = broadcastCachedTemp?.FirstOrDefault(gb => gb.C9RefNum == selectedMember);
            if (gbCachedTemp != null)
                gbCachedTemp.Selected = true;
        }
    }

    private void UnselectAllButtons(BroadcastGroup group)
    {
        if (group == null)
            return;
        foreach (var btn in group.Buttons)
            btn.Selected = false;
    }

    /// <summary>
    /// Lazily yields exactly 16 refs, one per slot index 0 to 15. Each enumeration reads the cache
    /// again.
    /// </summary>
    private IEnumerable<string> GetGroupMembers(string groupRef)
    {
        for (var btnIndex = 0; btnIndex < 16; btnIndex++)
        {
            yield return _userPreferenceCacheService.Gbtn.GetButtonC9Ref(groupRef, btnIndex);
        }
    }

    /// <param name="clear">Clears the button</param>
    public void SetName(bool clear = false)
    {
        // Clearing returns early, so the function key label is not updated in that case.
        if (clear)
        {
            ButtonLabel = string.Empty;
            return;
        }
        else
        {
            ButtonLabel = _userPreferenceCacheService?.Gbtn.GetGroupName(GroupRef);
        }
        _functionKeyService.UpdateGroupLabel(BroadcastGroupCode, ButtonLabel);
    }

    public void SetLatching()
    {
        // Falls back to false when the preference cache service is null.
        IsLatching = _userPreferenceCacheService?.Gbtn.GetGroupLatching(GroupRef) ?? false;
    }

    public override ICloudHubButtonCacheItem GenerateCloudHubCache(ICloudHubService cloudHubService)
    {
        // The new cache entry is synced with the cloud hub before it is returned.
        var cache = new GroupBroadCastCloudHubButtonCache(this);
        cache.Sync(cloudHubService);
        return cache;
    }

    public override string C9RefNum => GroupRef;

    /// <summary>
    /// The group counts as ready for the call well while push-to-talk is on.
    /// </summary>
    public bool GetIsReadyForCallWell() => PushToTalk;

    public void Invoke(InvokeMode invokeMode, InvokeSource invokeSource, AudioDeviceTarget? audioDeviceTarget = null)
    {
        // Presses made while the gateway is reconnecting are dropped rather than queued.
        if (_gatewayService.Reconnecting)
            return;

        // The button store decides what to connect. ExecuteResult runs with that result, and a
        // null result or a null ToConnect changes nothing.
        _buttonStore.OnConnectionStrategyInvoke<GroupConnection, GroupConnectionResult>(new GroupConnectionRequest(this, invokeMode, invokeSource)
        {
            ExecuteResult = c =>
            {
                if (c?.ToConnect != null)
                {
                    // Channels matching CallType.Call are shout-down connected on the result's
                    // device. Shout-down view models also record that device.
                    var listeningChannels = c.ToConnect.Match(CallType.Call).ToList();
                    _gatewayService.ShoutdownConnect(listeningChannels.Select(x => x.Id).ToArray(), true, c.ToConnect.Device);

                    foreach (var listeningChannel in listeningChannels.Select(p=>p.Underlying).OfType<ShoutDownViewModel>())
                    {
                        listeningChannel.AudioDeviceType = c.ToConnect.Device;
                    }

                    // Channels matching CallType.Pending are unmuted.
                    var pendingChannels = c.ToConnect.Match(CallType.Pending).ToList();
                    foreach (var pendingChannel in pendingChannels)
                    {
                        _gatewayService.MuteChannel(pendingChannel.Underlying.C9RefNum, false);
                    }

                    // Setting push-to-talk last means the device and state updates follow the
                    // channel changes.
                    UpdateGroupPushToTalk(true, c.ToConnect.Device);
                }
            }
        });
    }

    public IUserPreferenceCacheService UserPreferenceCacheService => _userPreferenceCacheService;

    /// <summary>
    /// This is set within the Button Board Service when the button gets created
    /// </summary>
    public BroadcastGroupCode BroadcastGroupCode { get; set; }

    /// <summary>
    /// Removes the first member whose ref matches. If none matches, the call does nothing,
    /// including the label refresh.
    /// </summary>
    public void RemoveTempBoxOnButton(IDialPadItem boxOnDialPadItem)
    {
        var selected = Members.FirstOrDefault(m => m.C9ref == boxOnDialPadItem.C9RefNum);
        if (selected != null)
        {
            Members.Remove(selected);
            RefreshSubscribers();
        }
    }

    public void AddTempBoxOnButton(IDialPadItem boxOnDialPadItem)
    {
        // There is no duplicate check, so adding the same item twice gives two entries and a
        // repeated label.
        Members.Add(new BroadcastGroupMember(boxOnDialPadItem, true));
        RefreshSubscribers();
    }


    public override CallType CallType => CallType.Group;

    public bool DeviceInUse { get => _deviceInUse; protected set => SetProperty(ref _deviceInUse, value); }

    public int Volume => 0;

    /// <summary>
    /// Floating is always off, and the setter ignores assignments.
    /// </summary>
    public override bool AllowFloat
    {
        get => false;
        set { }
    }

    public override int SortPriority => 4;

    public bool ContextMenuOpen 
    { 
        get => _contextMenuOpen; 
        set
        {
            // Only a change from open to closed triggers the selection save. The returned task is
            // not awaited, so the setter returns before the save finishes.
            if (SetProperty(ref _contextMenuOpen, value))
            {
                if (value == false)
                {
                    UpdateSelectedMembers();
                }
            }
        } 
    }

    /// <summary>
    /// In latching mode only key down toggles. When the button store enforces latching, key down
    /// sets ForceLatched and toggles, and key up is ignored. Otherwise the press is momentary: key
    /// down toggles and returns true, and key up switches the group off. Every other path returns
    /// false.
    /// </summary>
    public bool HardwarePress(bool isKeyDown, HardwareType hardwareType, bool isLatching = false, AudioDeviceTarget? audioDeviceTarget = null, bool fromFavorites = false)
    {
        if (isLatching)
        {
            if (isKeyDown)
            {
                Invoke(InvokeMode.Toggle, InvokeSource.Hardware, audioDeviceTarget);
            }
        }
        else
        {
            if (_buttonStore.IsLatchingEnforced(CallType.Call, isKeyDown, ForceLatched))
            {
                if (isKeyDown)
                {
                    ForceLatched = true;
                    Invoke(InvokeMode.Toggle, InvokeSource.Hardware, audioDeviceTarget);
                }
            }
            else
            {
                if (isKeyDown)
                {
                    Invoke(InvokeMode.Toggle, InvokeSource.Hardware, audioDeviceTarget);
                    return true;
                }

                Invoke(InvokeMode.Off, InvokeSource.Hardware, audioDeviceTarget);
            }
        }

        return false;
    }

	/// <summary>
	/// Offline blocks UI clicks through InvokeAction, and SetOnline restores them.
	/// </summary>
	public void SetOffline()
	{
		ActiveButton = false;
	}

	public void SetOnline()
	{
		ActiveButton = true;
	}
}
