/*
 * Backs the settings page that edits eight broadcast groups of ten button slots each. On load it
 * builds the selectable buttons from user entries of type "sPK" and creates one Grp per group from
 * the preference cache. It then records a JSON snapshot of the groups, and the page is dirty
 * whenever the current serialization differs from that snapshot. Selecting a group copies its
 * stored references into Button1 to Button10, whose setters write back into the selected Grp.
 * Gateway updates are cached by name so each group's TotalCount can be summed from session counts.
 * Saving copies every group into the cache and then posts a partial save.
 */
namespace C9CallTypes.Group.Wpf.Settings
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reflection;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using C9CallTypes.Group.Utility;
    using C9Logging.Contracts;
    using MineTra.Contracts.Gateway.Models;
    using DrameNix.Common.Components.Core;
    using DrameNix.Common.Components.Gateway;
    using DrameNix.Common.Components.UserPreferences;
    using DrameNix.Common.Controls.Notification;
    using DrameNix.Common.DialPadState;
    using DrameNix.Common.Events;
    using DrameNix.Common.PartialSave;
    using DrameNix.Common.Services;
    using DrameNix.Common.Wpf.Components;
    using QuabeVia.Components;
    using Newtonsoft.Json;
    using Prism.Commands;
    using Prism.Ioc;
    using DrameNix.Common.Controls.Dialog;

    public class GroupsViewModel : DirtySelectableViewModelBase, IGroupsViewModel
    {
        #region Fields

        private readonly ILogService _logService;
        private readonly DrameNix.Common.Components.Gateway.IGatewayService _gatewayService;
        /// <summary>
        /// Holds one listener per loaded group, which keeps the Button property subscriptions
        /// reachable. It is cleared and refilled on each load.
        /// </summary>
        private readonly List<PropertyChangeListener<Grp>> _groupsChanged;
        private readonly PropertyChangeListener<GroupsViewModel> _propertyChangeListener;
        private readonly Lazy<ICloseableMainView> _mainViewModel;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly IButtonStore _buttonStore;
        private readonly IDialogService _dialogService;
        /// <summary>
        /// Latest SocketObject per SoName, replaced on every gateway update and read by
        /// OnButtonChange to count sessions.
        /// </summary>
        private readonly IDictionary<string, SocketObject> _subscriptions = new ConcurrentDictionary<string, SocketObject>();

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
        /// Number of Button properties on Grp. The reflection loops build the names Button1 to
        /// Button10 from it.
        /// </summary>
        private const int ButtonsPerGroup = 10;

        #endregion

        #region Constructor

        public GroupsViewModel(
            ILogService logService,
            IGatewayService gatewayService,
            IUserPreferenceCacheService userPreferenceCacheService,
            IUserInfoCacheService userInfoCacheService,
            IButtonStore buttonStore,
            IDialogService dialogService,
            IContainerProvider containerProvider)
        {
            this._logService = logService;
            this._gatewayService = gatewayService;
            // Session updates are captured from construction onward, so the cache can already hold
            // objects when the page first loads.
            this._gatewayService.SoUpdated += (this.OnSoUpdated);
            this._userPreferenceCacheService = userPreferenceCacheService;
            this._userInfoCacheService = userInfoCacheService;
            this._buttonStore = buttonStore;
            this._dialogService = dialogService;
            // Resolved on first read of CloseViewCommand, so the main view does not have to be
            // resolvable when this model is built.
            this._mainViewModel = new Lazy<ICloseableMainView>(() => containerProvider.Resolve<ICloseableMainView>());

            this.Groups = new ObservableCollection<Grp>();
            this.Buttons = new ObservableCollection<GroupButton>();

            this._propertyChangeListener = new PropertyChangeListener<GroupsViewModel>(this);
            // Each change of SelectedGroup rebinds the slot properties and then recounts the newly
            // selected group.
            this._propertyChangeListener.Subscribe(nameof(this.SelectedGroup), _ => this.OnGroupSelectionChanged());

            this._groupsChanged = new List<PropertyChangeListener<Grp>>();
            // The command does not await the task. Exceptions from the partial save are caught and
            // logged inside SaveAsync.
            this.SaveCommand = new DelegateCommand(() => this.SaveAsync());
        }

        #endregion
        #region Properties

        public ICommand SaveCommand { get; }

        /// <summary>
        /// Reading this property forces the lazy resolve of the main view.
        /// </summary>
        public ICommand CloseViewCommand => this._mainViewModel.Value.CloseCommand;

        public Grp SelectedGroup
        {
            get
            {
                return this._selectedGroup;
            }

            set
            {
                this.SetProperty(ref this._selectedGroup, value);
            }
        }
        
        /// <summary>
        /// Filled from the general preferences on each load. Nothing in this class writes it back.
        /// </summary>
        public int MaxShoutDownCount
        {
            get
            {
                return this._maxShoutDownCount;
            }

            set
            {
                this.SetProperty(ref this._maxShoutDownCount, value);
            }
        }

        public ObservableCollection<GroupButton> Buttons { get; set; }

        public GroupButton Button1
        {
            get
            {
                return this._button1;
            }

            set
            {
                // Only a real change with a group selected is written through. A cleared slot is
                // stored as an empty string, never null. Writing the Grp property also fires that
                // group's listener, which recounts it. Button2 to Button10 repeat this pattern for
                // their own slots.
                if (this.SetProperty(ref this._button1, value) && this.SelectedGroup != null)
                {
                    this.SelectedGroup.Button1 = value != null ? this._button1.C9RefNum : string.Empty;
                    this.UpdateIsDirty();
                }
            }
        }

        public GroupButton Button2
        {
            get
            {
                return this._button2;
            }

            set
            {
                if (this.SetProperty(ref this._button2, value) && this.SelectedGroup != null)
                {
                    this.SelectedGroup.Button2 = value != null ? this._button2.C9RefNum : string.Empty;
                    this.UpdateIsDirty();
                }
            }
        }

        public GroupButton Button3
        {
            get
            {
                return this._button3;
            }

            set
            {
                if (this.SetProperty(ref this._button3, value) && this.SelectedGroup != null)
                {
                    this.SelectedGroup.Button3 = value != null ? this._button3.C9RefNum : string.Empty;
                    this.UpdateIsDirty();
                }
            }
        }

        public GroupButton Button4
        {
            get
            {
                return this._button4;
            }

            set
            {
                if (this.SetProperty(ref this._button4, value) && this.SelectedGroup != null)
                {
                    this.SelectedGroup.Button4 = value != null ? this._button4.C9RefNum : string.Empty;
                    this.UpdateIsDirty();
                }
            }
        }

        public GroupButton Button5
        {
            get
            {
                return this._button5;
            }

            set
            {
                if (this.SetProperty(ref this._button5, value) && this.SelectedGroup != null)
                {
                    this.SelectedGroup.Button5 = value != null ? this._button5.C9RefNum : string.Empty;
                    this.UpdateIsDirty();
                }
            }
        }

        public GroupButton Button6
        {
            get
            {
                return this._button6;
            }

            set
            {
                if (this.SetProperty(ref this._button6, value) && this.SelectedGroup != null)
                {
                    this.SelectedGroup.Button6 = value != null ? this._button6.C9RefNum : string.Empty;
                    this.UpdateIsDirty();
                }
            }
        }

        public GroupButton Button7
        {
            get
            {
                return this._button7;
            }

            set
            {
                if (this.SetProperty(ref this._button7, value) && this.SelectedGroup != null)
                {
                    this.SelectedGroup.Button7 = value != null ? this._button7.C9RefNum : string.Empty;
                    this.UpdateIsDirty();
                }
            }
        }

        public GroupButton Button8
        {
            get
            {
                return this._button8;
            }

            set
            {
                if (this.SetProperty(ref this._button8, value) && this.SelectedGroup != null)
                {
                    this.SelectedGroup.Button8 = value != null ? this._button8.C9RefNum : string.Empty;
                    this.UpdateIsDirty();
                }
            }
        }

        public GroupButton Button9
        {
            get
            {
                return this._button9;
            }

            set
            {
                if (this.SetProperty(ref this._button9, value) && this.SelectedGroup != null)
                {
                    this.SelectedGroup.Button9 = value != null ? this._button9.C9RefNum : string.Empty;
                    this.UpdateIsDirty();
                }
            }
        }

        public GroupButton Button10
        {
            get
            {
                return this._button10;
            }

            set
            {
                if (this.SetProperty(ref this._button10, value) && this.SelectedGroup != null)
                {
                    this.SelectedGroup.Button10 = value != null ? this._button10.C9RefNum : string.Empty;
                    this.UpdateIsDirty();
                }
            }
        }

        public string GroupName
        {
            get
            {
                return this._groupName;
            }

            set
            {
                // The name is copied into the selected group and then dirtiness is recomputed.
                // Name is not among the subscribed listener properties, so a rename does not
                // trigger a recount.
                if (this.SetProperty(ref this._groupName, value) && this.SelectedGroup != null)
                {
                    this.SelectedGroup.Name = value;
                    this.UpdateIsDirty();
                }
            }
        }

        public ObservableCollection<Grp> Groups { get; set; }

        /// <summary>
        /// JSON of Groups taken at the last load or the last successful save. UpdateIsDirty
        /// compares against this baseline.
        /// </summary>
        private string LastSaveBlob { get; set; }

        #endregion

        #region Methods

        #region Event Handlers

        private void OnGroupSelectionChanged()
        {
            // Slots are rebound before the recount, so the recount sees the slot values after
            // binding.
            this.UpdateBoundButtons();
            this.OnButtonChange(this.SelectedGroup);
        }

        /// <summary>
        /// First marks every button selectable. It then marks unselectable each button that has a
        /// non-empty Name and whose reference fills one of this group's slots. With no buttons
        /// loaded it returns at once. Only the passed group's slots count, so a button used only in
        /// another group stays selectable.
        /// </summary>
        private void UpdateButtonList(Grp group)
        {
            if (this.Buttons.Count < 1)
            {
                return;
            }

            foreach (var btn in this.Buttons)
            {
                btn.IsSelectable = true;
            }

            for (var i = 1; i <= ButtonsPerGroup; i++)
            {
                // Slots are read by reflected name. If Grp lacked a ButtonN property, the
                // null-conditional would silently skip that slot.
                var property = typeof(Grp).GetProperty($"Button{i}");

                var btnLabel = property?.GetValue(group);
                if (btnLabel != null)
                {
                    // Matching is by C9RefNum alone, taking the first hit. A matched button with
                    // an empty Name is left selectable.
                    var btn = this.Buttons.FirstOrDefault(x => x.C9RefNum == btnLabel.ToString());
                    if (!string.IsNullOrEmpty(btn?.Name))
                    {
                        btn.IsSelectable = false;
                    }
                }
            }
        }

        /// <summary>
        /// Maps each stored reference of the selected group to the first GroupButton with that
        /// C9RefNum, or to null when none matches. With no selection it clears all slots and the
        /// name. Because each assignment goes through the setters, binding follows the same
        /// write-back and dirty path as a user edit.
        /// </summary>
        private void UpdateBoundButtons()
        {
            if (this.SelectedGroup != null)
            {
                this.Button1 = this.Buttons.FirstOrDefault(btn => btn.C9RefNum == this.SelectedGroup.Button1);
                this.Button2 = this.Buttons.FirstOrDefault(btn => btn.C9RefNum == this.SelectedGroup.Button2);
                this.Button3 = this.Buttons.FirstOrDefault(btn => btn.C9RefNum == this.SelectedGroup.Button3);
                this.Button4 = this.Buttons.FirstOrDefault(btn => btn.C9RefNum == this.SelectedGroup.Button4);
                this.Button5 = this.Buttons.FirstOrDefault(btn => btn.C9RefNum == this.SelectedGroup.Button5);
                this.Button6 = this.Buttons.FirstOrDefault(btn => btn.C9RefNum == this.SelectedGroup.Button6);
                this.Button7 = this.Buttons.FirstOrDefault(btn => btn.C9RefNum == this.SelectedGroup.Button7);
                this.Button8 = this.Buttons.FirstOrDefault(btn => btn.C9RefNum == this.SelectedGroup.Button8);
                this.Button9 = this.Buttons.FirstOrDefault(btn => btn.C9RefNum == this.SelectedGroup.Button9);
                this.Button10 = this.Buttons.FirstOrDefault(btn => btn.C9RefNum == this.SelectedGroup.Button10);
                this.GroupName = this.SelectedGroup.Name;
            }
            else
            {
                this.Button1 = null;
                this.Button2 = null;
                this.Button3 = null;
                this.Button4 = null;
                this.Button5 = null;
                this.Button6 = null;
                this.Button7 = null;
                this.Button8 = null;
                this.Button9 = null;
                this.Button10 = null;
                this.GroupName = string.Empty;
            }
        }

        /// <summary>
        /// Keeps only the newest object per name. Any failure is logged rather than propagated to
        /// the event's raiser. Counts are not recomputed here, so TotalCount changes only on the
        /// next slot or selection change.
        /// </summary>
        private void OnSoUpdated(object sender, SoUpdatedEventArgs ea)
        {
            try
            {
                _subscriptions[ea.SocketObject.SoName] = ea.SocketObject;
            }
            catch (Exception ex)
            {
                this._logService.Error(ex, "Error while capturing session object.");
            }
        }

        /// <summary>
        /// Returning false keeps the page open when there are unsaved edits and the user does not
        /// answer Yes. A null dialog result also counts as No. Otherwise the save status is reset
        /// and base unloading proceeds.
        /// </summary>
        public override bool OnUnloaded()
        {
            if (this.IsDirty)
            {
                if (this._dialogService.ShowDialog(
                                   "Unsaved Changes",
                                   "You have unsaved changes! Are you sure you want to leave this page?",
                                   DialogType.YesNo) != true)
                {
                    return false;
                }
            }

            this.Saved = SaveStatus.None;
            return base.OnUnloaded();
        }

        public override void OnLoaded()
        {
            base.OnLoaded();
            // Everything is rebuilt from the caches on each load, so edits that were never saved
            // are discarded.
            this.Buttons.Clear();
            this.Groups.Clear();
            this._groupsChanged.Clear();
            // Without user info the page stays empty and no baseline snapshot is recorded.
            if (this._userInfoCacheService?.Value == null)
                return;

            // Only entries whose VcType equals "sPK" exactly, with an ordinal and case-sensitive
            // comparison, become choices.
            var buttons = this._userInfoCacheService.Value.ButtonArr.Where(x => string.Equals(x.VcType, "sPK"));
            foreach (var button in buttons)
            {
                this.Buttons.Add(new GroupButton(button));
            }

            // Groups are created with ids 1 to 8. Each gets a listener that recounts the group
            // when any of its ten slots changes.
            var group1 = this.CreateGroup(1);
            this.Groups.Add(group1);
            var group1Listener = new PropertyChangeListener<Grp>(group1);
            this.Subscribe(group1Listener);
            this._groupsChanged.Add(group1Listener);
            var group2 = this.CreateGroup(2);
            this.Groups.Add(group2);
            var group2Listener = new PropertyChangeListener<Grp>(group2);
            this.Subscribe(group2Listener);
            this._groupsChanged.Add(group2Listener);
            var group3 = this.CreateGroup(3);
            this.Groups.Add(group3);
            var group3Listener = new PropertyChangeListener<Grp>(group3);
            this.Subscribe(group3Listener);
            this._groupsChanged.Add(group3Listener);
            var group4 = this.CreateGroup(4);
            this.Groups.Add(group4);
            var group4Listener = new PropertyChangeListener<Grp>(group4);
            this.Subscribe(group4Listener);
            this._groupsChanged.Add(group4Listener);
            var group5 = this.CreateGroup(5);
            this.Groups.Add(group5);
            var group5Listener = new PropertyChangeListener<Grp>(group5);
            this.Subscribe(group5Listener);
            this._groupsChanged.Add(group5Listener);
            var group6 = this.CreateGroup(6);
            this.Groups.Add(group6);
            var group6Listener = new PropertyChangeListener<Grp>(group6);
            this.Subscribe(group6Listener);
            this._groupsChanged.Add(group6Listener);
            var group7 = this.CreateGroup(7);
            this.Groups.Add(group7);
            var group7Listener = new PropertyChangeListener<Grp>(group7);
            this.Subscribe(group7Listener);
            this._groupsChanged.Add(group7Listener);
            var group8 = this.CreateGroup(8);
            this.Groups.Add(group8);
            var group8Listener = new PropertyChangeListener<Grp>(group8);
            this.Subscribe(group8Listener);
            this._groupsChanged.Add(group8Listener);

            // Assigning the first group fires OnGroupSelectionChanged, which binds its slots and
            // counts it. With no groups this would be null.
            this.SelectedGroup = this.Groups.FirstOrDefault();
            if (this._userPreferenceCacheService == null)
                return;
            this.MaxShoutDownCount = this._userPreferenceCacheService.General.MaxShoutdownCount;
            // The snapshot is taken only after binding, so any write-backs from binding become
            // part of the baseline. The final UpdateIsDirty then reports the page as clean.
            this.UpdateBoundButtons();
            this.LastSaveBlob = this.GetCurrentSaveBlob();
            this.UpdateIsDirty();
        }

        /// <summary>
        /// Hooks Button1 to Button10 of one group to OnButtonChange. The listener passes along the
        /// group whose property changed.
        /// </summary>
        private void Subscribe(PropertyChangeListener<Grp> listener)
        {
            foreach (var i in Enumerable.Range(1, ButtonsPerGroup))
            {
                listener.Subscribe($"Button{i}", this.OnButtonChange);
            }
        }

        /// <summary>
        /// Refreshes selectability for the group, then sets TotalCount to a sum over its filled
        /// slots. Each slot with a cached socket object adds that object's session count minus one.
        /// Empty slots and slots without a cached object add 0. For example, slots whose objects
        /// hold 3 and 1 sessions give 2 + 0 = 2. A null group, as on a cleared selection, returns
        /// early.
        /// </summary>
        private void OnButtonChange(Grp group)
        {
            if (group == null)
            {
                return;
            }
            this.UpdateButtonList(group);
            group.TotalCount = (!string.IsNullOrEmpty(group.Button1) && _subscriptions.ContainsKey(group.Button1) ? this._subscriptions[group.Button1].Sessions.Length - 1 : 0)
                             + (!string.IsNullOrEmpty(group.Button2) && _subscriptions.ContainsKey(group.Button2) ? this._subscriptions[group.Button2].Sessions.Length - 1 : 0)
                             + (!string.IsNullOrEmpty(group.Button3) && _subscriptions.ContainsKey(group.Button3) ? this._subscriptions[group.Button3].Sessions.Length - 1 : 0)
                             + (!string.IsNullOrEmpty(group.Button4) && _subscriptions.ContainsKey(group.Button4) ? this._subscriptions[group.Button4].Sessions.Length - 1 : 0)
                             + (!string.IsNullOrEmpty(group.Button5) && _subscriptions.ContainsKey(group.Button5) ? this._subscriptions[group.Button5].Sessions.Length - 1 : 0)
                             + (!string.IsNullOrEmpty(group.Button6) && _subscriptions.ContainsKey(group.Button6) ? this._subscriptions[group.Button6].Sessions.Length - 1 : 0)
                             + (!string.IsNullOrEmpty(group.Button7) && _subscriptions.ContainsKey(group.Button7) ? this._subscriptions[group.Button7].Sessions.Length - 1 : 0)
                             + (!string.IsNullOrEmpty(group.Button8) && _subscriptions.ContainsKey(group.Button8) ? this._subscriptions[group.Button8].Sessions.Length - 1 : 0)
                             + (!string.IsNullOrEmpty(group.Button9) && _subscriptions.ContainsKey(group.Button9) ? this._subscriptions[group.Button9].Sessions.Length - 1 : 0)
                             + (!string.IsNullOrEmpty(group.Button10) && _subscriptions.ContainsKey(group.Button10) ? this._subscriptions[group.Button10].Sessions.Length - 1 : 0);
        }

        /// <summary>
        /// Clears the groups and buttons. The listeners and the socket cache stay as they are until
        /// the next load clears the listeners.
        /// </summary>
        public void OnLogOff()
        {
            this.Groups.Clear();
            this.Buttons.Clear();
        }

        #endregion
        
        #region Methods
        
        private async Task SaveAsync()
        {
            // AllowSaving is false while a save is in flight, so a repeated command returns here
            // without doing anything.
            if (!this.AllowSaving)
                return;
            foreach (var g in this.Groups)
            {
                // Every group is copied into the Gbtn cache before the user-info check, so the
                // cache is updated even when nothing is sent.
                this.SetGroup(g);
            }

            this.Saved = SaveStatus.None;
            if (this._userInfoCacheService?.Value != null)
            {
                var success = false;
                try
                {
                    // Cleared before the await and restored in finally, so a thrown save still
                    // re-enables saving.
                    this.AllowSaving = false;
                    var diff = this._userPreferenceCacheService.Gbtn.ToJson();
                    success = await this._userPreferenceCacheService.PartialSaveAsync(diff, this._userPreferenceCacheService.Gbtn.GetReflectionPath(), null, SaveTarget.BroadcastGroups);
                }
                catch (Exception e)
                {
                    // After an exception, success stays false and the status becomes Failed.
                    this._logService.Error($"Exception while trying to save Broadcast Groups: {e}");
                }
                finally
                {
                    this.AllowSaving = true;
                }

                // The baseline moves only on success, so a failed save leaves the page dirty and
                // the edits in place.
                if (success)
                {
                    this.Saved = SaveStatus.Saved;
                    this.LastSaveBlob = this.GetCurrentSaveBlob();
                    this.UpdateIsDirty();
                }
                else
                {
                    this.Saved = SaveStatus.Failed;
                }
            }
        }

        /// <summary>
        /// Converts the numeric id with ToGroupRef, then reads the group name and the slot
        /// references at indexes 0 to 9 into Button1 to Button10.
        /// </summary>
        private Grp CreateGroup(int groupId)
        {
            var sPk = groupId.ToString().ToGroupRef();
            var groupName = this._userPreferenceCacheService.Gbtn.GetGroupName(sPk);
            return new Grp
                       {
                           Id = groupId,
                           Name = groupName,
                           Button1 = this._userPreferenceCacheService.Gbtn.GetButtonC9Ref(sPk, 0),
                           Button2 = this._userPreferenceCacheService.Gbtn.GetButtonC9Ref(sPk, 1),
                           Button3 = this._userPreferenceCacheService.Gbtn.GetButtonC9Ref(sPk, 2),
                           Button4 = this._userPreferenceCacheService.Gbtn.GetButtonC9Ref(sPk, 3),
                           Button5 = this._userPreferenceCacheService.Gbtn.GetButtonC9Ref(sPk, 4),
                           Button6 = this._userPreferenceCacheService.Gbtn.GetButtonC9Ref(sPk, 5),
                           Button7 = this._userPreferenceCacheService.Gbtn.GetButtonC9Ref(sPk, 6),
                           Button8 = this._userPreferenceCacheService.Gbtn.GetButtonC9Ref(sPk, 7),
                           Button9 = this._userPreferenceCacheService.Gbtn.GetButtonC9Ref(sPk, 8),
                           Button10 = this._userPreferenceCacheService.Gbtn.GetButtonC9Ref(sPk, 9)
                       };
        }

        /// <summary>
        /// Writes the group's name and each non-null slot into the cache under the numeric id. A
        /// slot whose reference matches no loaded button is written as an empty string, so a stale
        /// "X" becomes "". A null slot is not written at all.
        /// </summary>
        private void SetGroup(Grp group)
        {
            var id = group.Id;

            this._userPreferenceCacheService.Gbtn.SetGroupName(id, group.Name);
            for (var i = 1; i < ButtonsPerGroup + 1; i++)
            {
                var property = typeof(Grp).GetProperty($"Button{i}");
                var btnLabel = property?.GetValue(group);
                if (btnLabel != null)
                {
                    var btn = this.Buttons.FirstOrDefault(x => x.C9RefNum != null && x.C9RefNum == btnLabel.ToString());
                    var label = btn?.C9RefNum;
                    var validRef = this.Buttons.Any(x => string.Equals(x.C9RefNum, label));
                    var val = string.Empty;
                    if (validRef)
                    {
                        val = label;
                    }
                    this._userPreferenceCacheService.Gbtn.SetButtonC9Ref(id, i, val);
                }
            }
        }

        /// <summary>
        /// Serializes the whole Groups collection through NullToEmptyStringResolver. The same
        /// string serves as both the saved baseline and the current state.
        /// </summary>
        private string GetCurrentSaveBlob() => JsonConvert.SerializeObject(this.Groups, new JsonSerializerSettings { ContractResolver = new NullToEmptyStringResolver() });

        private void UpdateIsDirty()
        {
            // The comparison is an ordinal comparison of whole snapshots. Only the final state
            // matters, so undoing an edit by hand returns IsDirty to false.
            this.IsDirty = !string.Equals(this.LastSaveBlob, this.GetCurrentSaveBlob(), StringComparison.Ordinal);
        }

        #endregion

        #endregion
    }
}
