/*
 * Represents a community user found by search as an item whose Add action starts a button creation
 * flow aimed at that user. The constructor builds the full name and two-letter initials, and
 * copies firm, location and group ids. It marks the user internal when the firm id matches the
 * logged-in user's firm, and enables the action only when the user belongs to at least one group.
 * Executing closes the search, then resets the shared chainable service. It queues six steps: load
 * the target user's groups and choose one, then the same own-group, call-type, load-users and
 * confirm steps as the group item. Finally it launches with this user as the target.
 */
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Controls.Dialog;
using DrameNix.Common.Models.Groups;
using DrameNix.Contracts;
using QuabeVia.Components.GlobalSearch.ButtonCreation;
using System.Collections.Generic;
using System.Linq;
using C9Logging.Contracts;

namespace QuabeVia.Components.GlobalSearch
{
    public class GlobalSearchCommunityUserItem : GlobalSearchCommunityItemBase<CommunitySearchModels.CommunityUserDto>
    {
        private static ILogService _logService = LogService.Instance;

        private readonly IChainableService _chainableService;
        private readonly DrameNix.Common.Controls.Dialog.IClosable _closable;
        private readonly DrameNix.Common.Components.RestCall.IRestCallService _restCallService;

        private INotificationService _notificationService;

        public GlobalSearchCommunityUserItem(List<Group> selfGroups, CommunitySearchModels.CommunityUserDto underlying, IChainableService chainableService, IRestCallService restCallService, INotificationService notificationService, IClosable closable, LoginInfo userInfo) : base(underlying)
        {
            this._chainableService = chainableService;
            this._restCallService = restCallService;
            this._notificationService = notificationService;
            this._closable = closable;
            FullName = underlying.FirstName + " " + underlying.LastName;
            // A null group list becomes empty, so GroupIds is never null and such a user cannot
            // execute the action.
            GroupIds = underlying.GroupIds ?? new List<string>();
            FirmName = underlying.FirmName;
            FirmId = underlying.FirmId;
            SelfGroups = selfGroups;
            UserInfo = userInfo;
            Location = underlying.Addresses != null ? underlying.Addresses.FirstOrDefault()?.Locality : string.Empty;
            // Example: first name "alpha" and last name "beta" give "AB".
            Initials = string.Concat(underlying.FirstName.Substring(0, 1).ToUpper(), underlying.LastName.Substring(0, 1).ToUpper());
            // The DTO firm id is compared with the logged-in user's firm id converted to a string.
            IsInternal = FirmId == UserInfo.FirmId.ToString();
            Id = underlying.UserId;

            ActionText = "Add";
            CanExecuteAction = GroupIds.Count > 0;

            Footer = !string.IsNullOrEmpty(Location) ? $"{FirmName} · {Location}" : FirmName;
        }

        public override bool Selectable => true;
        public override GlobalSearchItemType ItemType => GlobalSearchItemType.CommunityUser;
        public string FullName { get; }
        public List<string> GroupIds { get; }

        protected override void ExecuteAction()
        {
            // The KPI entry is written before the search closes and the flow starts.
            _logService.Kpi($"Community user {FullName} clicked to create a connection.");
            _closable.CloseCommand.Execute(CloseSource.GlobalSearch);

            _chainableService.Reset();
            _chainableService
                .AddStep(new ButtonCreationLoadTargetUserGroupDetailChainable(_restCallService, _notificationService))
                .AddStep(new ButtonCreationChooseTargetGroupChainable())
                .AddStep(new ButtonCreationChooseSelfGroupChainable())
                .AddStep(new ButtonCreationChooseCallTypeChainable())
                .AddStep(new ButtonCreationLoadTargetGroupUserDetailChainable(_restCallService, _notificationService))
                .AddStep(new ButtonCreationConfirmationChainable());

                var selfGroupList = SelfGroups.Select(g => new ButtonCreationFirmGroup(g.GroupId.ToString(),
                    g.GroupName,
                    g.City != null ? g.City : string.Empty,
                    g.GroupName.Substring(0, 1),
                    g.FirmName,
                    g.FirmId.ToString(), isSelected: true)).ToList();

                var self = new ButtonCreationUser(UserInfo.UserId.ToString(),
                    UserInfo.FirmName,
                    UserInfo.FirstName + " " + UserInfo.LastName,
                    UserInfo.FirstName.Substring(0, 1) + UserInfo.LastName.Substring(0, 1),
                    string.Empty,
                    selfGroupList);

                // The target is a ButtonCreationUser holding this user's id, firm, name, initials,
                // location and the original DTO.
                var targetGroup = new ButtonCreationUser(Id, FirmName, FullName, Initials, Location, Underlying);

            // The target goes in the third parameter position, unlike the group item, which fills
            // the fourth.
            _chainableService.Launch(new ButtonCreationParameter(self, null, targetGroup));
        }
    }
}
