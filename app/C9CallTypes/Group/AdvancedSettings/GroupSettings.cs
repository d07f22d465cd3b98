// Stands in for the group broadcast settings that GroupModel creates (nine arguments) and saves its
// member selection through; written from GroupModel and 009's older GroupSettings of the Group button.
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using C9ButtonBoard.Contracts.Services;
using C9CallTypes.Group.Contracts;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrariRia.Dto;
using QuabeVia.Components.DialBoard.Button.AdvancedSettings;

namespace C9CallTypes.Group.AdvancedSettings
{
    /// <summary>
    /// Settings panel of a group broadcast button: its label and latching. Changes go to the server
    /// as one broadcast group, and local state is only updated after the server accepts it.
    /// </summary>
    public class GroupSettings : Settings
    {
        private readonly ILogService _logService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IButtonBoardService _buttonBoardService;
        private readonly IProtobufService _protobufService;
        private string _label;
        private bool _isLatching;

        public GroupSettings(GroupModel group, ILogService logService, IUserPreferenceCacheService userPreferenceCacheService,
            IButtonStore buttonStore, IGroupStore groupStore, IButtonBoardService buttonBoardService, INotificationService notificationService,
            IProtobufService protobufService, ICloudHubService cloudHubService)
        {
            Group = group;
            NotificationService = notificationService;
            _logService = logService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _buttonBoardService = buttonBoardService;
            _protobufService = protobufService;

            // The latching choice is offered only when the CloudHub service reports at least one
            // device.
            ShowLatchingOption = cloudHubService.GetDevices().Any();
            // Both values start as the group's own, so UpdateCanSave, wherever these setters run
            // it, finds no change and CanSave stays false until the user edits one.
            Label = group.ButtonLabel;
            IsLatching = group.IsLatching;
        }

        public GroupModel Group { get; }
        public INotificationService NotificationService { get; }
        public bool ShowLatchingOption { get; set; }

        public string Label
        {
            get => _label;
            set
            {
                // SetProperty returns true only when the value actually changed, so CanSave is
                // recomputed only on real edits.
                if (SetProperty(ref _label, value))
                {
                    UpdateCanSave();
                }
            }
        }

        public bool IsLatching
        {
            get => _isLatching;
            set
            {
                if (SetProperty(ref _isLatching, value))
                {
                    UpdateCanSave();
                }
            }
        }

        /// <summary>
        /// If no cached group matches the group's ref, nothing is sent.
        /// </summary>
        public override async Task Save()
        {
            // Returning here also covers a panel whose label is blank, holds disallowed characters
            // or matches the group's current settings.
            if (!CanSave)
            {
                return;
            }

            // The group is looked up by GroupRef in a BroadcastGroups built from the cached Gbtn
            // preferences. The edits land on that object, and the whole set becomes the cache only
            // after the server accepts it.
            var broadcastGroups = new BroadcastGroups(_userPreferenceCacheService.Gbtn);
            var broadcastGroup = broadcastGroups.Groups.FirstOrDefault(g => g.GroupRef == Group.GroupRef);
            if (broadcastGroup == null)
            {
                return;
            }

            broadcastGroup.Label = Label;
            broadcastGroup.IsLatching = IsLatching;

            // Group.SetName, SetLatching and the board update run only on a successful save. On
            // failure SaveBroadcastGroup has already notified the user, and the group model keeps
            // its old values.
            if (await SaveBroadcastGroup(broadcastGroup, broadcastGroups))
            {
                Group.SetName();
                Group.SetLatching();
                _buttonBoardService.UpdateGroup(Group.GroupRef, Label, Group.PushToTalk);
            }
        }

        public override void RevertLabel()
        {
            // Assigning through the property runs UpdateCanSave again, so CanSave returns to false
            // once the old label is back and latching is unchanged.
            Label = Group.ButtonLabel;
        }

        public async Task<bool> SaveBroadcastGroup(BroadcastGroup broadcastGroup, BroadcastGroups broadcastGroups)
        {
            // These headers name the server command. Only the single edited group is sent, not the
            // whole broadcastGroups set.
            var headers = new Dictionary<string, string>
            {
                { "action", "user" },
                { "cmd", "trader_broadcastGroup" }
            };
            var statusResponse = await _protobufService.PutAsync<BroadcastGroup>(headers, broadcastGroup, (string)null, true, (string)null, false, (CancellationTokenSource)null);

            // A failed status is logged and shown to the user, the cached Gbtn is left alone and
            // false is returned.
            if (!statusResponse.IsSuccessStatusCode)
            {
                _logService.Error("Updating broadcast groups failed.");
                NotificationService.Publish("The settings failed to apply. Please try again.", NotificationLevel.Error);
            }
            else
            {
                // The cache is replaced first, and only then is the board service asked to sync
                // its context.
                _userPreferenceCacheService.Gbtn = broadcastGroups;
                _buttonBoardService.SyncContext(true);
            }
            return statusResponse.IsSuccessStatusCode;
        }

        /// <summary>
        /// Saving needs a non-blank label of allowed characters and a change of label or latching.
        /// </summary>
        private void UpdateCanSave()
        {
            // For example, label "Desk A" unchanged with latching flipped from false to true gives
            // true. Label "   " gives false whatever the latching, and the label checks come
            // before the character check.
            CanSave = !string.IsNullOrWhiteSpace(_label)
                      && (!_label.Equals(Group.ButtonLabel) || _isLatching != Group.IsLatching)
                      && _label.IsAlphaNumericWhiteSpaceSpecialChars();
        }
    }
}
