/*
 * Edits eight button groups, each with a name and ten slots holding button reference strings, and
 * saves them into the user preference cache. OnLoaded builds the pickable buttons from the cached
 * user info and the groups from the preferences, then attaches a property listener to each group.
 * Picking a group copies its refs into the Button1–Button10 properties the view binds, and writing
 * those properties updates the group. Every slot change recomputes which buttons are still
 * selectable and the group's TotalCount from session objects collected off the gateway's SoUpdated
 * event. Dirty tracking compares a JSON snapshot of Groups with the one taken at load or after the
 * last successful save.
 */
using DrameNix.Common;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Controls.AutoComplete;
using DrameNix.Common.Controls.Notification;
using DrameNix.Common.DialPadState;
using DrameNix.Common.PartialSave;
using DrameNix.Common.Services;
using DrameNix.Contracts;
using MineTra.Contracts;
using QuabeVia.Components.Settings.ButtonBoard;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using MineTra.Contracts.Gateway.Models;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using DrameNix.Common.Events;
using C9Logging.Contracts;
using C9CallTypes.Group.Wpf.Settings;

namespace QuabeVia.Components.Settings.Groups
{
    public class GroupsViewModel : DirtySelectableViewModelBase, IGroupsViewModel
    {
        private readonly ILogService _logService;
        private readonly IGatewayService _gatewayService;
        /// <summary>
        /// One listener per group, filled by OnLoaded; each routes that group's ButtonN changes to
        /// OnButtonChange.
        /// </summary>
        private readonly List<PropertyChangeListener<Grp>> _groupsChanged;
        private readonly PropertyChangeListener<GroupsViewModel> _propertyChangeListener;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly IButtonStore _buttonStore;
        private readonly IDialogService _dialogService;

        /// <summary>
        /// Latest socket object per SoName, written by OnSoUpdated and read by OnButtonChange when
        /// counting sessions; a new object for the same name replaces the old one.
        /// </summary>
        private readonly IDictionary<string, SocketObject> _subscriptions =
            new ConcurrentDictionary<string, SocketObject>();

        private Grp _selectedGroup;
        private int _maxShoutDownCount;
        private GroupButton _button1;
        private GroupButton _button2;
        private GroupButton _button3;
        private GroupButton _button4;
        private GroupButton _button5;
        private GroupButton _button6;
        private GroupButton _button7;
        private GroupButton _button8;
        private GroupButton _button9;
        private GroupButton _button10;
        private bool _buttonDispayed;
        private string _groupName;

        /// <summary>
        /// Matches the ten ButtonN properties on Grp; changing it also means changing Grp's
        /// properties, the hand-written ButtonN lists in this class and the literal loop bound in
        /// SetGroup.
        /// </summary>
        private const int ButtonsPerGroup = 10;
        /// <summary>
        /// JSON of Groups as of the last load or successful save; it is null until OnLoaded
        /// finishes, so UpdateIsDirty reports dirty before then.
        /// </summary>
        private string LastSaveBlob { get; set; }

        public GroupsViewModel(ILogService logService, IGatewayService gatewayService, IUserPreferenceCacheService userPreferenceCacheService,
             IUserInfoCacheService userInfoCacheService, IButtonStore buttonStore, IDialogService dialogService)
        {
            _logService = logService;
            _gatewayService = gatewayService;
            // Subscribed here rather than in OnLoaded, so session objects keep arriving while the
            // page is unloaded and are on hand when counts are computed.
            gatewayService.SoUpdated += OnSoUpdated;
            _userPreferenceCacheService = userPreferenceCacheService;
            _userInfoCacheService = userInfoCacheService;
            _buttonStore = buttonStore;
            _dialogService = dialogService;
            Groups = new ObservableCollection<Grp>();
            Buttons = new ObservableCollection<GroupButton>();
            _propertyChangeListener = new PropertyChangeListener<GroupsViewModel>(this);
            // Selection changes are handled through this listener rather than in the SelectedGroup
            // setter, so every assignment, including the one in OnLoaded, rebinds the slot
            // properties and recomputes selectability and TotalCount.
            _propertyChangeListener.Subscribe(
                nameof(SelectedGroup),
                _ =>
                {
                    OnGroupSelectionChanged();
                });

            _groupsChanged = new List<PropertyChangeListener<Grp>>();
            // The command starts SaveAsync and returns without waiting; the AllowSaving check
            // inside SaveAsync keeps a second press from overlapping a running save.
            SaveCommand = new DelegateCommand(() =>
            {
                SaveAsync();
            });
        }

        public ICommand SaveCommand { get; }

        public Grp SelectedGroup
        {
            get => _selectedGroup;
            set => SetProperty(ref _selectedGroup, value);
        }

        public int MaxShoutDownCount
        {
            get => _maxShoutDownCount;
            set => SetProperty(ref _maxShoutDownCount, value);
        }

        public ObservableCollection<GroupButton> Buttons { get; set; }

        /// <summary>
        /// Slot property bound by the view. On an actual change with a group selected, the setter
        /// stores the button's C9RefNum, or an empty string for null, in the matching property of
        /// SelectedGroup; that fires the group's listener and OnButtonChange, then IsDirty is
        /// rechecked. Button2 to Button10 follow the same pattern.
        /// </summary>
        public GroupButton Button1
        {
            get => _button1;
            set
            {
                if (SetProperty(ref _button1, value) && SelectedGroup != null)
                {
                    SelectedGroup.Button1 = value != null ? _button1.C9RefNum : string.Empty;
                    UpdateIsDirty();
                }
            }
        }

        public GroupButton Button2
        {
            get => _button2;
            set
            {
                if (SetProperty(ref _button2, value) && SelectedGroup != null)
                {
                    SelectedGroup.Button2 = value != null ? _button2.C9RefNum : string.Empty;
                    UpdateIsDirty();
                }
            }
        }

        public GroupButton Button3
        {
            get => _button3;
            set
            {
                if (SetProperty(ref _button3, value) && SelectedGroup != null)
                {
                    SelectedGroup.Button3 = value != null ? _button3.C9RefNum : string.Empty;
                    UpdateIsDirty();
                }
            }
        }

        public GroupButton Button4
        {
            get => _button4;
            set
            {
                if (SetProperty(ref _button4, value) && SelectedGroup != null)
                {
                    SelectedGroup.Button4 = value != null ? _button4.C9RefNum : string.Empty;
                    UpdateIsDirty();
                }
            }
        }

        public GroupButton Button5
        {
            get => _button5;
            set
            {
                if (SetProperty(ref _button5, value) && SelectedGroup != null)
                {
                    SelectedGroup.Button5 = value != null ? _button5.C9RefNum : string.Empty;
                    UpdateIsDirty();
                }
            }
        }

        public GroupButton Button6
        {
            get => _button6;
            set
            {
                if (SetProperty(ref _button6, value) && SelectedGroup != null)
                {
                    SelectedGroup.Button6 = value != null ? _button6.C9RefNum : string.Empty;
                    UpdateIsDirty();
                }
            }
        }

        public GroupButton Button7
        {
            get => _button7;
            set
            {
                if (SetProperty(ref _button7, value) && SelectedGroup != null)
                {
                    SelectedGroup.Button7 = value != null ? _button7.C9RefNum : string.Empty;
                    UpdateIsDirty();
                }
            }
        }

        public GroupButton Button8
        {
            get => _button8;
            set
            {
                if (SetProperty(ref _button8, value) && SelectedGroup != null)
                {
                    SelectedGroup.Button8 = value != null ? _button8.C9RefNum : string.Empty;
                    UpdateIsDirty();
                }
            }
        }

        public GroupButton Button9
        {
            get => _button9;
            set
            {
                if (SetProperty(ref _button9, value) && SelectedGroup != null)
                {
                    SelectedGroup.Button9 = value != null ? _button9.C9RefNum : string.Empty;
                    UpdateIsDirty();
                }
            }
        }

        public GroupButton Button10
        {
            get => _button10;
            set
            {
                if (SetProperty(ref _button10, value) && SelectedGroup != null)
                {
                    SelectedGroup.Button10 = value != null ? _button10.C9RefNum : string.Empty;
                    UpdateIsDirty();
                }
            }
        }

        /// <summary>
        /// Same write-through as the slot setters: a changed name goes into SelectedGroup.Name and
        /// the dirty check runs.
        /// </summary>
        public string GroupName
        {
            get => _groupName;
            set
            {
                if (SetProperty(ref _groupName, value) && SelectedGroup != null)
                {
                    SelectedGroup.Name = value;
                    UpdateIsDirty();
                }
            }
        }

        public ObservableCollection<Grp> Groups { get; set; }

        /// <summary>
        /// Rebinding runs first so OnButtonChange works on the refs left after any rewrite by the
        /// slot setters.
        /// </summary>
        private void OnGroupSelectionChanged()
        {
            UpdateBoundButtons();
            OnButtonChange(SelectedGroup);
        }

        /// <summary>
        /// Marks every button selectable, then flags those this group already uses so the view can
        /// keep one button from filling two slots. Example: a group whose Button1 is "A" and
        /// Button4 is "B" leaves A and B unselectable and the rest selectable. Refs are read by
        /// reflection on the names Button1 to ButtonsPerGroup; null refs are skipped, and a
        /// matching button with an empty Name stays selectable.
        /// </summary>
        private void UpdateButtonList(Grp group)
        {
            // With no buttons loaded there is nothing to flag.
            if (Buttons.Count < 1) return;
            foreach (var btn in Buttons)
            {
                btn.IsSelectable = true;
            }

            for (var i = 1; i <= ButtonsPerGroup; i++)
            {
                var propInfo = typeof(Grp).GetProperty($"Button{i}");
                object btnLabel = propInfo?.GetValue(group);
                if (btnLabel == null)
                    continue;

                var btnToHide = Buttons.FirstOrDefault(x => x.C9RefNum == btnLabel.ToString());
                if (!string.IsNullOrEmpty(btnToHide?.Name))
                {
                    btnToHide.IsSelectable = false;
                }
            }
        }

        /// <summary>
        /// With a group selected, resolves each of its refs to the loaded button carrying that
        /// C9RefNum, or null if none does; without a selection all slots and the name are cleared.
        /// Every assignment passes through its setter, so a ref with no loaded button is replaced
        /// in the group by an empty string when the slot previously held a button. The clearing
        /// branch writes nothing back because SelectedGroup is null.
        /// </summary>
        private void UpdateBoundButtons()
        {
            if (SelectedGroup != null)
            {
                Button1 = Buttons.FirstOrDefault(btn => btn.C9RefNum == SelectedGroup.Button1);
                Button2 = Buttons.FirstOrDefault(btn => btn.C9RefNum == SelectedGroup.Button2);
                Button3 = Buttons.FirstOrDefault(btn => btn.C9RefNum == SelectedGroup.Button3);
                Button4 = Buttons.FirstOrDefault(btn => btn.C9RefNum == SelectedGroup.Button4);
                Button5 = Buttons.FirstOrDefault(btn => btn.C9RefNum == SelectedGroup.Button5);
                Button6 = Buttons.FirstOrDefault(btn => btn.C9RefNum == SelectedGroup.Button6);
                Button7 = Buttons.FirstOrDefault(btn => btn.C9RefNum == SelectedGroup.Button7);
                Button8 = Buttons.FirstOrDefault(btn => btn.C9RefNum == SelectedGroup.Button8);
                Button9 = Buttons.FirstOrDefault(btn => btn.C9RefNum == SelectedGroup.Button9);
                Button10 = Buttons.FirstOrDefault(btn => btn.C9RefNum == SelectedGroup.Button10);
                GroupName = SelectedGroup.Name;
                return;
            }

            Button1 = null;
            Button2 = null;
            Button3 = null;
            Button4 = null;
            Button5 = null;
            Button6 = null;
            Button7 = null;
            Button8 = null;
            Button9 = null;
            Button10 = null;
            GroupName = string.Empty;
        }

        /// <summary>
        /// Stores each updated socket object under its SoName, and a failure is only logged.
        /// TotalCount is not recomputed here; it refreshes on the next slot or selection change.
        /// </summary>
        private void OnSoUpdated(object sender, SoUpdatedEventArgs ea)
        {
            try
            {
                _subscriptions[ea.SocketObject.SoName] = ea.SocketObject;
            }
            catch (Exception ex)
            {
                _logService.Error(ex, @"Error while capturing session object.");
            }
        }

        /// <summary>
        /// Returning false keeps the page open: with unsaved changes, any dialog result other than
        /// true cancels leaving.
        /// </summary>
        public override bool OnUnloaded()
        {
            if (IsDirty)
            {
                var dialogResult = _dialogService.ShowDialog("Unsaved Changes", "You have unsaved changes! Are you sure you want to leave this page?", DialogType.YesNo);   
                if (dialogResult != true)
                    return false;
            }

            Saved = SaveStatus.ReadyToSave;
            return base.OnUnloaded();
        }

        /// <summary>
        /// Rebuilds all state from the caches on every load, discarding unsaved edits from an
        /// earlier visit.
        /// </summary>
        public override void OnLoaded()
        {
            base.OnLoaded();
            Buttons.Clear();
            Groups.Clear();
            _groupsChanged.Clear();
            
            // Without user info the page stays empty: no buttons, no groups and no selection.
            if (_userInfoCacheService?.Value == null) return;
            // Only entries whose VcType equals "sPK" exactly, with ordinal case-sensitive
            // comparison, become pickable buttons.
            foreach (var buttonArr in _userInfoCacheService.Value.ButtonArr.Where(x => string.Equals(x.VcType, "sPK")))
            {
                Buttons.Add(new GroupButton(buttonArr));
            }

            // Eight groups with ids 1 to 8 are built from preferences; each gets a listener for
            // its ten slot properties, kept in _groupsChanged.
            var group1 = CreateGroup(1);
            Groups.Add(group1);
            var groupChanged1 = new PropertyChangeListener<Grp>(group1);
            Subscribe(groupChanged1);
            _groupsChanged.Add(groupChanged1);

            var group2 = CreateGroup(2);
            Groups.Add(group2);
            var groupChanged2 = new PropertyChangeListener<Grp>(group2);
            Subscribe(groupChanged2);
            _groupsChanged.Add(groupChanged2);

            var group3 = CreateGroup(3);
            Groups.Add(group3);
            var groupChanged3 = new PropertyChangeListener<Grp>(group3);
            Subscribe(groupChanged3);
            _groupsChanged.Add(groupChanged3);

            var group4 = CreateGroup(4);
            Groups.Add(group4);
            var groupChanged4 = new PropertyChangeListener<Grp>(group4);
            Subscribe(groupChanged4);
            _groupsChanged.Add(groupChanged4);

            var group5 = CreateGroup(5);
            Groups.Add(group5);
            var groupChanged5 = new PropertyChangeListener<Grp>(group5);
            Subscribe(groupChanged5);
            _groupsChanged.Add(groupChanged5);

            var group6 = CreateGroup(6);
            Groups.Add(group6);
            var groupChanged6 = new PropertyChangeListener<Grp>(group6);
            Subscribe(groupChanged6);
            _groupsChanged.Add(groupChanged6);

            var group7 = CreateGroup(7);
            Groups.Add(group7);
            var groupChanged7 = new PropertyChangeListener<Grp>(group7);
            Subscribe(groupChanged7);
            _groupsChanged.Add(groupChanged7);

            var group8 = CreateGroup(8);
            Groups.Add(group8);
            var groupChanged8 = new PropertyChangeListener<Grp>(group8);
            Subscribe(groupChanged8);
            _groupsChanged.Add(groupChanged8);

            // This assignment fires the SelectedGroup listener, binding the slots and computing
            // selectability and TotalCount for the first group; dirty checks made during it still
            // compare against the previous snapshot.
            SelectedGroup = Groups.FirstOrDefault();

            if (_userPreferenceCacheService == null) return;
            MaxShoutDownCount = _userPreferenceCacheService.General.MaxShoutdownCount;
            // The baseline snapshot is taken only after binding, so refs rewritten by the slot
            // setters are part of it and the following UpdateIsDirty leaves the page clean.
            UpdateBoundButtons();
            LastSaveBlob = GetCurrentSaveBlob();
            UpdateIsDirty();
        }
        
        /// <summary>
        /// Registers OnButtonChange for Button1 through ButtonsPerGroup only; Name and TotalCount
        /// are not watched, so setting TotalCount inside OnButtonChange does not call it again.
        /// </summary>
        private void Subscribe(PropertyChangeListener<Grp> listener)
        {
            foreach (var i in Enumerable.Range(1, ButtonsPerGroup))
            {
                listener.Subscribe($"Button{i}", OnButtonChange);
            }
        }

        /// <summary>
        /// A null group, meaning no selection, is ignored. TotalCount adds, over the ten slots, the
        /// session count minus one of each ref found in _subscriptions; empty or unknown refs add
        /// 0. Example: refs "A" with 3 sessions and "B" with 1, plus an unknown "C", give
        /// (3−1)+(1−1)+0 = 2.
        /// </summary>
        private void OnButtonChange(Grp group)
        {
            if (group == null) return;
            UpdateButtonList(group);
            group.TotalCount =
                (!string.IsNullOrEmpty(group.Button1) && _subscriptions.ContainsKey(group.Button1) ? _subscriptions[group.Button1].Sessions.Length - 1 : 0) +
                (!string.IsNullOrEmpty(group.Button2) && _subscriptions.ContainsKey(group.Button2) ? _subscriptions[group.Button2].Sessions.Length - 1 : 0) +
                (!string.IsNullOrEmpty(group.Button3) && _subscriptions.ContainsKey(group.Button3) ? _subscriptions[group.Button3].Sessions.Length - 1 : 0) +
                (!string.IsNullOrEmpty(group.Button4) && _subscriptions.ContainsKey(group.Button4) ? _subscriptions[group.Button4].Sessions.Length - 1 : 0) +
                (!string.IsNullOrEmpty(group.Button5) && _subscriptions.ContainsKey(group.Button5) ? _subscriptions[group.Button5].Sessions.Length - 1 : 0) +
                (!string.IsNullOrEmpty(group.Button6) && _subscriptions.ContainsKey(group.Button6) ? _subscriptions[group.Button6].Sessions.Length - 1 : 0) +
                (!string.IsNullOrEmpty(group.Button7) && _subscriptions.ContainsKey(group.Button7) ? _subscriptions[group.Button7].Sessions.Length - 1 : 0) +
                (!string.IsNullOrEmpty(group.Button8) && _subscriptions.ContainsKey(group.Button8) ? _subscriptions[group.Button8].Sessions.Length - 1 : 0) +
                (!string.IsNullOrEmpty(group.Button9) && _subscriptions.ContainsKey(group.Button9) ? _subscriptions[group.Button9].Sessions.Length - 1 : 0) +
                (!string.IsNullOrEmpty(group.Button10) && _subscriptions.ContainsKey(group.Button10) ? _subscriptions[group.Button10].Sessions
                    .Length - 1 : 0);
        }

        /// <summary>
        /// Drops groups and buttons; the selection, slot properties and snapshot remain until the
        /// next OnLoaded rebuilds them.
        /// </summary>
        public void OnLogOff()
        {
            Groups.Clear();
            Buttons.Clear();
        }

        /// <summary>
        /// Writes every group into the cached Gbtn preferences, then serializes only that Gbtn
        /// section and partially saves it under its reflection path into user preferences.
        /// </summary>
        private async Task SaveAsync()
        {
            // AllowSaving is false while a save is in flight, so a repeated command returns here.
            if (!AllowSaving)
                return;

            // The cache is updated before any check below, so groups are written into it even if
            // the save then stops or fails.
            foreach (var group in Groups)
            {
                SetGroup(group);
            }

            Saved = SaveStatus.ReadyToSave;
            
            // Missing user info ends the save here, after the cache update, leaving the status at
            // ReadyToSave and the dirty flag unchanged.
            if (_userInfoCacheService?.Value == null) 
                return;

            var result = false;
            // An exception is logged and leaves result false, so it shows as SaveStatus.Error;
            // finally restores AllowSaving on every path.
            try
            {
                AllowSaving = false;
                var json = _userPreferenceCacheService.Gbtn.ToJson();
                result = await _userPreferenceCacheService.PartialSaveAsync(json, _userPreferenceCacheService.Gbtn.GetReflectionPath(), saveTarget: SaveTarget.UserPreferences); 
            }
            catch (Exception ex)
            {
                _logService.Error($"Exception while trying to save Broadcast Groups: {ex}");
            }
            finally
            {
                AllowSaving = true;
            }

            // Only a successful save moves the baseline, which clears IsDirty; after a failure the
            // edits stay marked dirty.
            if (result)
            {
                Saved = SaveStatus.Done;
                LastSaveBlob = GetCurrentSaveBlob();
                UpdateIsDirty();
            }
            else
                Saved = SaveStatus.Error;
        }

        /// <summary>
        /// Builds a group from the cached Gbtn preferences: the id becomes a group ref via
        /// ToGroupRef, the name is looked up by that ref, and slot indexes 0 to 9 fill Button1 to
        /// Button10 in order.
        /// </summary>
        private Grp CreateGroup(int groupId)
        {
            var groupRef = groupId.ToString().ToGroupRef();
            var groupName = _userPreferenceCacheService.Gbtn.GetGroupName(groupRef);

            return new Grp
            {
                Id = groupId,
                Name = groupName,
                Button1 = _userPreferenceCacheService.Gbtn.GetButtonC9Ref(groupRef, 0),
                Button2 = _userPreferenceCacheService.Gbtn.GetButtonC9Ref(groupRef, 1),
                Button3 = _userPreferenceCacheService.Gbtn.GetButtonC9Ref(groupRef, 2),
                Button4 = _userPreferenceCacheService.Gbtn.GetButtonC9Ref(groupRef, 3),
                Button5 = _userPreferenceCacheService.Gbtn.GetButtonC9Ref(groupRef, 4),
                Button6 = _userPreferenceCacheService.Gbtn.GetButtonC9Ref(groupRef, 5),
                Button7 = _userPreferenceCacheService.Gbtn.GetButtonC9Ref(groupRef, 6),
                Button8 = _userPreferenceCacheService.Gbtn.GetButtonC9Ref(groupRef, 7),
                Button9 = _userPreferenceCacheService.Gbtn.GetButtonC9Ref(groupRef, 8),
                Button10 = _userPreferenceCacheService.Gbtn.GetButtonC9Ref(groupRef, 9),
            };
        }

        /// <summary>
        /// Writes a group into the cached Gbtn preferences by its numeric Id: the name first, then
        /// each slot numbered 1 to 10. A null ref leaves that slot untouched and a ref carried by a
        /// loaded button is written as is. Any other ref is written as an empty string, or as null
        /// when some loaded button has a null C9RefNum.
        /// </summary>
        private void SetGroup(Grp group)
        {
            var groupId = group.Id;
            _userPreferenceCacheService.Gbtn.SetGroupName(groupId, group.Name);
            for (var i = 1; i < 11; i++)
            {
                var propInfo = typeof(Grp).GetProperty($"Button{i}");
                var btnLabel = propInfo?.GetValue(group);
                if (btnLabel == null) continue;

                var btn = Buttons.FirstOrDefault(
                    x => x.C9RefNum != null && x.C9RefNum == btnLabel.ToString());
                var c9Ref = btn?.C9RefNum;
                var buttonExists = Buttons.Any(x => string.Equals(x.C9RefNum, c9Ref));
                var selectedBtnRef = string.Empty;
                if (buttonExists)
                    selectedBtnRef = c9Ref;
                _userPreferenceCacheService.Gbtn.SetButtonC9Ref(groupId, i, selectedBtnRef);
            }
        }

        /// <summary>
        /// Snapshot for dirty tracking: the whole Groups collection serialized with Json.NET using
        /// NullToEmptyStringResolver; only differences in this text count as changes.
        /// </summary>
        private string GetCurrentSaveBlob()
        {
            return JsonConvert.SerializeObject(Groups, new JsonSerializerSettings
            {
                ContractResolver = new NullToEmptyStringResolver()
            });
        }

        /// <summary>
        /// Ordinal comparison of the stored snapshot with a fresh one, so restoring every edited
        /// value makes the page clean again without saving.
        /// </summary>
        private void UpdateIsDirty()
        {
            IsDirty = !string.Equals(LastSaveBlob, GetCurrentSaveBlob(), StringComparison.Ordinal);
        }
    }
}
