/*
 * Represents a community group returned by search as an item whose Add action starts a multi-step
 * button creation flow. The constructor copies identity, firm and location from the DTO and
 * derives initials from the group name. It marks the group internal when its firm id matches the
 * logged-in user's firm, and enables the action only when the group lists at least one person.
 * Executing closes the search, then resets the shared chainable service. It then queues four steps
 * (choose own group, choose call type, load the target group's users, confirm) and launches them
 * with the user, the user's own groups and this target group.
 */
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Controls.Dialog;
using DrameNix.Common.Models.Groups;
using Group = DrameNix.Common.Models.Groups.Group;
using DrameNix.Contracts;
using QuabeVia.Components.GlobalSearch.ButtonCreation;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using C9Logging.Contracts;

namespace QuabeVia.Components.GlobalSearch
{
    public class GlobalSearchCommunityGroupItem : GlobalSearchCommunityItemBase<CommunitySearchModels.CommunityGroupDto>
    {
        /// <summary>
        /// The logger comes from a static instance rather than the constructor, and all items of
        /// this class share it.
        /// </summary>
        private static ILogService _logService = LogService.Instance;

        private readonly IChainableService _chainableService;
        private readonly DrameNix.Common.Controls.Dialog.IClosable _closable;
        private readonly DrameNix.Common.Components.RestCall.IRestCallService _restCallService;

        private INotificationService _notificationService;

        public GlobalSearchCommunityGroupItem(LoginInfo userInfo, IClosable closable, List<Group> selfGroups, CommunitySearchModels.CommunityGroupDto underlying, IChainableService chainableService, IRestCallService restCallService, INotificationService notificationService):base(underlying)
        {
            Id = underlying.GroupId;
            GroupName = underlying.GroupName;
            FirmName = underlying.Firmname;
            FirmId = underlying.FirmId;
            UserInfo = userInfo;
            SelfGroups = selfGroups;
            _closable = closable;
            _chainableService = chainableService;
            _notificationService = notificationService;
            _restCallService = restCallService;

            // Uses the locality of the first address. A null address list gives an empty string,
            // while an empty list or a null first address gives null; the footer treats both the
            // same.
            Location = underlying.Addresses != null ? underlying.Addresses.FirstOrDefault()?.Locality : string.Empty;
            Initials = GetInitials(GroupName);
            IsInternal = underlying.FirmId == UserInfo.FirmId.ToString();

            // A missing people list becomes an empty list, so MemberIds is never null and
            // CanExecuteAction is then false.
            MemberIds = underlying.PeopleIds ?? new List<string>();

            ActionText = "Add";
            CanExecuteAction = MemberIds.Count > 0;

            // Example: firm "Firm A" and location "Town B" give "Firm A · Town B". With no
            // location, the footer is just the firm name.
            Footer = !string.IsNullOrEmpty(Location) ? $"{FirmName} · {Location}" : FirmName;
        }

        public static string GetInitials(string name)
        {
            // Removes every character that is not an ASCII letter or whitespace, then splits on
            // spaces, dropping empty entries. Example: "north-east desk 2" becomes "northeast desk
            // " and returns "ND". A name with no letters returns an empty string.
            var words = Regex.Replace(name, @"[^a-zA-Z\s]", "").Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 1)
            {
                return words[0].Substring(0, 1).ToUpper();
            }
            else if (words.Length > 1)
            {
                return words[0].Substring(0, 1).ToUpper() + words[1].Substring(0, 1).ToUpper();
            }

            return string.Empty;
        }

        public override bool Selectable => true;
        public override GlobalSearchItemType ItemType => GlobalSearchItemType.CommunityUser;
        public string GroupName { get; }
        public List<string> MemberIds { get; }

        protected override void ExecuteAction()
        {
            _logService.Kpi($"Community group {GroupName} clicked to create a connection.");
            // The search dialog is closed before the flow is built and launched.
            _closable.CloseCommand.Execute(CloseSource.GlobalSearch);

            _chainableService.Reset();
            _chainableService
                .AddStep(new ButtonCreationChooseSelfGroupChainable())
                .AddStep(new ButtonCreationChooseCallTypeChainable())
                .AddStep(new ButtonCreationLoadTargetGroupUserDetailChainable(_restCallService, _notificationService))
                .AddStep(new ButtonCreationConfirmationChainable());

            // Each of the user's own groups is offered with isSelected true. Its initial is the
            // first character of the group name, taken as is.
            var selfGroupList = SelfGroups.Select(g => new ButtonCreationFirmGroup(g.GroupId.ToString(),
                g.GroupName,
                g.City,
                g.GroupName.Substring(0, 1),
                g.FirmName,
                g.FirmId.ToString(), isSelected: true)).ToList();

            var self = new ButtonCreationUser(UserInfo.UserId.ToString(),
                UserInfo.FirmName,
                UserInfo.FirstName + " " + UserInfo.LastName,
                UserInfo.FirstName.Substring(0, 1) + UserInfo.LastName.Substring(0, 1),
                string.Empty,
                selfGroupList);

            // The target group is built from this item's fields, including MemberIds and
            // IsInternal.
            var targetGroup = new ButtonCreationFirmGroup(Id, GroupName, Location, GroupName.Substring(0, 1), FirmName, FirmId, MemberIds, IsInternal);

            // The target fills the fourth parameter position here; the user item passes its target
            // in the third position instead.
            _chainableService.Launch(new ButtonCreationParameter(self, null, null, targetGroup));
        }
    }
}
