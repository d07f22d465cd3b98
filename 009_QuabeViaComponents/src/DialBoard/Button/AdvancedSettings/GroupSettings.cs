/*
 * Edits a group broadcast button: its label, its latching flag and the list of shout-down buttons
 * it includes. Setup copies the group's label and latching state, lists every ShoutDownViewModel
 * in the button store as an available button, and marks those already in Group.Members as
 * included. The add and remove commands move buttons between the two lists, set a dirty flag and
 * recompute CanSave. When CanSave holds, Save rebuilds the member list and PUTs the matching
 * broadcast group built from the cached Gbtn preferences. Only after a successful response does it
 * write the result back to the cache, the button board and the Group.
 */
using MineTra.Contracts.Gateway.Models;
using DrariRia.Dto;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.Models;
using C9ButtonBoard;
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Services;
using QuabeVia.Components.DialBoard.Button;
using QuabeVia.Components.Settings.Groups;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;
using System.Windows.Input;
using Application = System.Windows.Application;
using Microsoft.Toolkit.Uwp.Notifications;
using Newtonsoft.Json;
using DrameNix.Contracts;
using Newtonsoft.Json.Linq;
using QuabeVia.Components.Settings;
using QuabeVia.Components.DialBoard.Button.AdvancedSettings;
using C9Logging.Contracts;
using Label = System.Windows.Controls.Label;

namespace QuabeVia.Components.DialBoard.Button.AdvancedSettings
{
    public class GroupSettings : Settings
    {
        private readonly ILogService _logService;
		private readonly IUserPreferenceCacheService _userPreferenceCacheService;
		private readonly IButtonStore _buttonStore;
		private readonly IButtonBoardService _buttonBoardService;
		private readonly IProtobufService _protobufService;
		private readonly ICloudHubService _cloudHubService;
		private string _label;
		/// <summary>
		/// Set by any add or remove of a connection and not cleared in this class. It lets CanSave
		/// become true when only membership changed, even though the label and latching still match
		/// the group.
		/// </summary>
		private bool _isDirty;
		private bool _isLatching;
		private GroupButton _selectedButton;
		private string _description;
		private string _boxOnDescription;

        public GroupSettings(Group group, ILogService logService, IUserPreferenceCacheService userPreferenceCacheService,
            IButtonStore buttonStore, IButtonBoardService buttonBoardService, INotificationService notificationService, IProtobufService protobufService,
            ICloudHubService cloudHubService)
        {
            NotificationService = notificationService;
            Group = group;
            _logService = logService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _buttonStore = buttonStore;
            _buttonBoardService = buttonBoardService;
            _protobufService = protobufService;
            _cloudHubService = cloudHubService;

            // The latching option is offered only when the cloud hub reports at least one device.
            ShowLatchingOption = _cloudHubService.GetDevices().Any();
			Setup();
		}

		public bool ShowLatchingOption { get; set; }

		public string Description
		{
			get
			{
				return _description;
			}
			set
			{
				SetProperty(ref _description, value);
			}
		}

        public string BoxOnDescription
		{
			get
			{
				return _boxOnDescription;
			}
			set
			{
				SetProperty(ref _boxOnDescription, value);
			}
		}

		public ICommand RemoveConnectionFromGroupCommand { get; set; }

		public ICommand AddConnectionToGroupCommand { get; set; }

		public ObservableCollection<GroupButton> IncludedConnections { get; set; }

		public ObservableCollection<GroupButton> AvailableButtons { get; set; }

		public GroupButton SelectedButton
		{
			get
			{
				return _selectedButton;
			}
			set
			{
				if (SetProperty(ref _selectedButton, value))
				{
					RaisePropertyChanged("CanAdd");
				}
			}
		}

		/// <summary>
		/// Adding needs a selection, room under the cap and a group that is not push-to-talk.
		/// Box-on (Temp) members use up part of the 16-slot limit: with 3 of them at most 13
		/// connections fit, so CanAdd turns false once IncludedConnections.Count reaches 13. CanAdd
		/// is re-raised only when SelectedButton changes.
		/// </summary>
		public bool CanAdd => SelectedButton != null && IncludedConnections.Count < 16 - BoxOnConnections && !Group.PushToTalk;

		public string Label
		{
			get
			{
				return _label;
			}
			set
			{
				if (SetProperty(ref _label, value))
				{
                    UpdateCanSave();
				}
			}
		}

		public bool IsLatching
		{
			get
			{
				return _isLatching;
			}
			set
			{
				if (SetProperty(ref _isLatching, value))
				{
                    UpdateCanSave();
				}
			}
		}

		public Group Group { get; }
        public int BoxOnConnections { get; set; }

        public bool HasBoxOnConnections => BoxOnConnections > 0;
        public INotificationService NotificationService { get; }

        private void Setup()
		{
			// Setting Label and IsLatching through their setters runs UpdateCanSave. It stays
			// false here because both values still equal the group's and nothing is dirty.
			Label = Group.ButtonLabel;
			IsLatching = Group.IsLatching;
            
            IncludedConnections = new ObservableCollection<GroupButton>();
			RemoveConnectionFromGroupCommand = new DelegateCommand<GroupButton>(RemoveConnectionFromGroup);
			AddConnectionToGroupCommand = new DelegateCommand(AddConnectionToGroup);
			AvailableButtons = new ObservableCollection<GroupButton>();

			// Only ShoutDownViewModel buttons can join a group, and each one is wrapped in a new
			// GroupButton. AvailableButtons must be filled before GetInitialConnections, which
			// reads it.
			foreach (ButtonArr button in from b in _buttonStore.Buttons.OfType<ShoutDownViewModel>() select b.Button)
			{
				AvailableButtons.Add(new GroupButton(button));
			}
			GetInitialConnections();

            // Members flagged Temp are the box-on connections. They reduce the 16-slot limit, as
            // both description texts report: 4 box-ons give a maximum of 12 connections.
            BoxOnConnections = Group.Members.Count(m => m.Temp);

            if (BoxOnConnections > 0)
            {
                Description = $"(Maximum of {16-BoxOnConnections} connections and {BoxOnConnections} BOX-ON(s))";
            }
            else
            {
                Description = $"(Maximum of {16} connections)";
            }

            BoxOnDescription =
                $"One or more Box-On buttons have been added to this Group Broadcast. This Group Broadcast button can now support {16-BoxOnConnections} buttons.";
        }

		/// <summary>
		/// Removing a connection makes its button selectable again through
		/// UpdateSelectableConnections and marks the settings dirty so that CanSave can turn true.
		/// </summary>
		private void RemoveConnectionFromGroup(GroupButton connectionToRemove)
		{
			IncludedConnections.Remove(connectionToRemove);
			_isDirty = true;
			UpdateSelectableConnections();
			UpdateCanSave();
		}

		/// <summary>
		/// Clearing SelectedButton afterwards raises CanAdd again, and UpdateSelectableConnections
		/// then marks the added button unselectable.
		/// </summary>
		private void AddConnectionToGroup()
		{
			IncludedConnections.Add(SelectedButton);
			_isDirty = true;
			SelectedButton = null;
			UpdateSelectableConnections();
			UpdateCanSave();
		}

		/// <summary>
		/// Does nothing unless CanSave holds. Otherwise every group change goes through
		/// UpdateSettingsMembers.
		/// </summary>
		public override async Task Save()
		{
			if (!CanSave)
			{
				return;
			}

            await UpdateSettingsMembers();
        }

        /// <summary>
        /// Builds the new member list. Each included connection becomes a BroadcastGroupMember for
        /// the store button with the same C9RefNum. It keeps its saved IsSelected value if it was
        /// already a member and starts selected if it is new. Temp (box-on) members are appended
        /// unchanged.
        /// </summary>
        private async Task UpdateSettingsMembers()
        {
            var groupMembers = new ObservableCollection<BroadcastGroupMember>();
            var tempMembers = Group.Members.Where(m => m.Temp);
            foreach (var connection in IncludedConnections)
            {
                var member = new BroadcastGroupMember(_buttonStore.Buttons.FirstOrDefault(b => b.C9RefNum == connection.C9RefNum), false);
                var savedMember = Group.Members.FirstOrDefault(gm => gm.C9ref == connection.C9RefNum);
                member.IsSelected = savedMember == null || savedMember.IsSelected;

                groupMembers.Add(member);
            }

            foreach (var tempMember in tempMembers)
            {
                groupMembers.Add(tempMember);
            }

            // The PUT body comes from a BroadcastGroups built from the cached Gbtn. If no group
            // there has this GroupRef, nothing is sent and nothing changes.
            var broadcastGroups = new BroadcastGroups(_userPreferenceCacheService.Gbtn);
            var broadcastGroup = broadcastGroups.Groups.FirstOrDefault(gb => gb.GroupRef == Group.GroupRef);
            if (broadcastGroup != null)
            {
                // The button list is replaced as a whole with one ButtonInfo per included
                // connection, and only IncludedConnections feed it. Selected is true only when the
                // matching new member is selected.
                broadcastGroup.Buttons.Clear();
                broadcastGroup.Buttons.AddRange(IncludedConnections.Select(groupButton => new ButtonInfo
                {
                    ButtonId = groupButton.Id,
                    C9RefNum = groupButton.C9RefNum,
                    Selected = groupMembers.Any(gm => gm.C9ref == groupButton.C9RefNum && gm.IsSelected)
                }).ToList());

                broadcastGroup.Label = Label;
                broadcastGroup.IsLatching = IsLatching;

                // The Group and the button board are updated only after the server accepts the
                // PUT. On failure they keep their old values, and SaveBroadcastGroup has already
                // published an error notification.
                if (await SaveBroadcastGroup(broadcastGroup, broadcastGroups))
                {
                    _userPreferenceCacheService.Gbtn.Groups.First(g => g.GroupRef == Group.GroupRef).Label = Label;
                    Group.SetName(false);
                    Group.SetLatching();
                    _buttonBoardService.UpdateGroup(Group.GroupRef, Label, Group.PushToTalk);
                    Group.Members = groupMembers;
                    Group.IsLatching = IsLatching;
                    _userPreferenceCacheService.Gbtn = broadcastGroups;
                    Group.RefreshSubscribers();
                }
            }
        }

        /// <summary>
        /// Returns whether the PUT succeeded. On success it replaces the cached Gbtn and calls
        /// SyncContext on the button board with the store. On failure it logs the error and
        /// publishes an error notification for the user.
        /// </summary>
        internal async Task<bool> SaveBroadcastGroup(BroadcastGroup broadcastGroup, BroadcastGroups broadcastGroups)
		{
			var statusResponse = await PutSingleBroadcastGroupAsync(broadcastGroup);

            if (!statusResponse.IsSuccessStatusCode)
			{
                _logService.Error("Updating broadcast groups failed.");
                NotificationService.Publish("The settings failed to apply. Please try again.", NotificationLevel.Error);
			}
			else
			{
				_userPreferenceCacheService.Gbtn = broadcastGroups;
                _buttonBoardService.SyncContext(_buttonStore, true);
			}
            return statusResponse.IsSuccessStatusCode;
		}

		/// <summary>
		/// Only this one group is PUT, not the whole BroadcastGroups set. The action and cmd
		/// headers are sent with the request.
		/// </summary>
		private async Task<StatusResponse<BroadcastGroup>> PutSingleBroadcastGroupAsync(BroadcastGroup broadcastGroup)
		{
			var headers = new Dictionary<string, string>
			{
				{"action", "user"},
				{"cmd", "trader_broadcastGroup"}
			};

			return await _protobufService.PutAsync<BroadcastGroup>(headers, broadcastGroup);
		}

		/// <summary>
		/// Restores the group's label, and the Label setter then recomputes CanSave.
		/// </summary>
		public override void RevertLabel()
		{
			Label = Group.ButtonLabel;
		}

		/// <summary>
		/// CanSave needs a non-empty label plus some change: a new label, a different latching
		/// value or a membership edit. Example: label and latching unchanged but one connection
		/// removed, so _isDirty makes it true. When true, it is further limited by the label
		/// character check, so a label with disallowed characters still blocks saving.
		/// </summary>
		private void UpdateCanSave()
		{
			var canSave = !string.IsNullOrEmpty(_label)
				&& (!_label.Equals(Group.ButtonLabel) || !_isLatching.Equals(Group.IsLatching) || _isDirty);
			if (canSave != CanSave)
			{
				CanSave = canSave;
			}

			if (CanSave)
			{
                CanSave = Label.IsAlphaNumericWhiteSpaceSpecialChars();
            }
        }

        /// <summary>
        /// Includes, and marks unselectable, each available button whose C9RefNum matches a group
        /// member. A member with no matching shout-down button in the store is not shown. Returns
        /// early if either collection is null.
        /// </summary>
        private void GetInitialConnections()
        {
            if (IncludedConnections == null || AvailableButtons == null) return;
            foreach (var button in this.AvailableButtons)
            {
                button.IsSelectable = true;
                foreach (var member in Group.Members)
                {
                    if (member.Item.C9RefNum.Equals(button.C9RefNum))
                    {
                        button.IsSelectable = false;
                        IncludedConnections.Add(button);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes selectability after an add or remove: a button is selectable only if no
        /// included connection has the same C9RefNum.
        /// </summary>
        private void UpdateSelectableConnections()
        {
            if (IncludedConnections == null || AvailableButtons == null) return;
            foreach (var button in this.AvailableButtons)
            {
                button.IsSelectable = true;
                foreach (var connection in IncludedConnections)
                {
                    if (connection.C9RefNum.Equals(button.C9RefNum))
                    {
                        button.IsSelectable = false;
                        break;
                    }
                }
            }
        }
    }
}
