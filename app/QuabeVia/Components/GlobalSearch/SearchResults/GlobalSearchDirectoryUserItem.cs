/*
 * Builds a global-search result row for one directory user and, on its action, launches a chained
 * button-creation flow to connect the logged-in user to that person. The constructor derives the
 * display fields from the `DirectoryUser` and the login info. It then decides once whether the
 * "Add" action is enabled, using the user's group ids and the connection-count controller.
 * `ExecuteAction` closes the search, builds a fresh six-step chain, and passes the step chain a
 * parameter describing self and target. The preselected target groups passed at construction are
 * kept in a field and read only when the action runs.
 */
using DrameNix.Common.Components.GlobalSearch;
using QuabeVia.Components.GlobalSearch.ButtonCreation;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.Notifications;
using MineTra.Contracts;
using DrameNix.Common.Controls.Dialog;
using DrameNix.Common.EnhancedDirectory;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.ConnectionAmountControl;
using DrameNix.Common.Models.Groups;
using System.Collections.Generic;
using System.Linq;
using C9Logging.Contracts;

namespace QuabeVia.Components.GlobalSearch.SearchResults
{
    public class GlobalSearchDirectoryUserItem : GlobalSearchDirectoryItemBase<DirectoryUser>
    {
        readonly IChainableService _chainableService;
        readonly IClosable _closable;
        readonly IRestCallService _restCallService;
        readonly INotificationService _notificationService;
        readonly ILogService _logService;

        /// <summary>
        /// Per instance, so each item's action uses the preselected groups it was constructed
        /// with.
        /// </summary>
        readonly List<DirectoryButtonCreationGroup> _preselectedTargetGroups;

        public GlobalSearchDirectoryUserItem(List<Group> selfGroups,
                                             DirectoryUser underlying,
                                             IChainableService chainableService,
                                             IRestCallService restCallService,
                                             INotificationService notificationService,
                                             IClosable closable,
                                             IDirectoryService directoryService,
                                             LoginInfo userInfo,
                                             IConnectionCountController connectionCountController,
                                             ILogService logService,
                                             List<DirectoryButtonCreationGroup> preselectedTargetGroups = null) : base(underlying, directoryService)
        {
            _chainableService = chainableService;
            _restCallService = restCallService;
            _notificationService = notificationService;
            _closable = closable;
            _logService = logService;

            FullName = $"{underlying.FirstName} {underlying.LastName}";
            // The group ids are copied into a new list, and a null list becomes empty, so the
            // `Count` check below never meets null.
            GroupIds = underlying.GroupIds?.ToList() ?? new List<string>();
            FirmName = underlying.Org.C9FirmName;
            FirmId = underlying.Org.C9FirmId;
            SelfGroups = selfGroups;
            UserInfo = userInfo;
            // Only the locality of the first address is used; a user with no addresses gets an
            // empty location, which later drops the " · " part of the footer.
            Location = underlying.Addresses?.FirstOrDefault()?.Locality ?? string.Empty;
            // Takes the first letter of each name and uppercases it, so first name "anna" and last
            // name "berg" give "AB".
            Initials = underlying.FirstName.Substring(0, 1).ToUpper() + underlying.LastName.Substring(0, 1).ToUpper();
            // Compares as strings because `FirmId` here is the firm id string from the directory,
            // while the login info's firm id is converted with `ToString`.
            IsInternal = FirmId == UserInfo.FirmId.ToString();
            Id = underlying.C9Id;

            ActionText = "Add";

            // The action is disabled in two cases, no groups at all or no possible connection
            // type, and each case carries its own tooltip; otherwise it is enabled with no tooltip
            // set here.
            if (GroupIds.Count == 0)
            {
                CanExecuteAction = false;
                ToolTip = "This user has no group to connect with";
            }
            else if (connectionCountController
                .GetPossibleConnectionTypesForCreation(selfGroups
                    .Select(g => g.GroupId.ToString())
                    .ToList(), GroupIds, IsInternal)
                .Any() == false)
            {
                // Reached when the controller finds no connection type that could be created
                // between the caller's group ids and this user's group ids, given whether the user
                // is internal.
                CanExecuteAction = false;

                // The tooltip text comes from the controller's status message for the open-line
                // and one-to-one call types.
                ToolTip = connectionCountController
                    .GetStatusMessage(IsInternal, CallType.OpenLine,
					CallType.OneToOne);
            }
            else
            {
                CanExecuteAction = true;
            }

            // With firm "Acme" and location "Paris" the footer reads "Acme · Paris"; with an empty
            // location it is just "Acme".
            Footer = (Location != string.Empty) ? FirmName + " · " + Location : FirmName;

            // Kept for `ExecuteAction`, where a null value leaves the target's `Groups` null.
            _preselectedTargetGroups = preselectedTargetGroups;
        }

        public override bool Selectable => true;
        public override GlobalSearchItemType ItemType => GlobalSearchItemType.CommunityUser;

        public string FullName { get; }
        public List<string> GroupIds { get; }

        protected override void ViewInDirectory()
        {
            // Logs a KPI event and closes the search with the default close source before the base
            // class opens the profile.
            _logService.Kpi("User clicked to view a user's Directory profile.");

            _closable?.CloseCommand.Execute(CloseSource.Default);

            base.ViewInDirectory();
        }

        /// <summary>
        /// Runs only when the constructor left the action enabled; it closes the search with the
        /// answer-button source before the creation flow starts.
        /// </summary>
        protected override void ExecuteAction()
        {
            _logService.Kpi("Directory user clicked to create a connection.");

            _closable?.CloseCommand.Execute(CloseSource.AnswerButton);

            // The chain is reset before new steps are added, so the steps below are the only ones
            // appended by this call.
            _chainableService.Reset();

            // Step order matters: target user group details are loaded, then the call type, target
            // group and self group are chosen. Target group user details are then loaded, and the
            // flow ends with confirmation.
            _chainableService
                .AddStep(new ButtonCreationLoadTargetUserGroupDetailChainable(_restCallService, _notificationService))
                .AddStep(new ButtonCreationChooseCallTypeChainable())
                .AddStep(new ButtonCreationChooseTargetGroupChainable())
                .AddStep(new ButtonCreationChooseSelfGroupChainable())
                .AddStep(new ButtonCreationLoadTargetGroupUserDetailChainable(_restCallService, _notificationService))
                .AddStep(new ButtonCreationConfirmationChainable());

            // Each of the caller's groups becomes a creation group: a null city becomes empty, the
            // initial is the group name's first character, people ids are null and the final flag
            // is true.
            var fromGroups = SelfGroups.Select(g =>
                    new ButtonCreationFirmGroup(g.GroupId.ToString(),
                                                g.GroupName,
                                                g.City != null ? g.City : string.Empty,
                                                g.GroupName.Substring(0, 1),
                                                g.FirmName,
                                                g.FirmId.ToString(),
                                                null,
                                                true))
                .ToList();

            // The caller's initials are the first characters of first and last name without
            // uppercasing, and the location is left empty.
            var self = new ButtonCreationUser(UserInfo.UserId.ToString(),
                                              UserInfo.FirmName,
                                              $"{UserInfo.FirstName} {UserInfo.LastName}",
                                              UserInfo.FirstName.Substring(0, 1) + UserInfo.LastName.Substring(0, 1),
                                              string.Empty,
                                              fromGroups);

            // The target's groups come from the preselected list. The final flag is true only for
            // the group whose id equals the user's firm id, and initials come from the directory
            // group item's helper.
            var target = new ButtonCreationUser(Id,
                                                FirmName,
                                                FullName,
                                                Initials,
                                                Location,
                                                Underlying)
            { Groups = _preselectedTargetGroups?.Select(group =>
                new ButtonCreationFirmGroup(group.GroupId,
                                            group.GroupName,
                                            group.Addresses?.FirstOrDefault()?.Locality ?? string.Empty,
                                            GlobalSearchDirectoryGroupItem.GetInitials(group.GroupName),
                                            Underlying.Org.C9FirmName,
                                            Underlying.Org.C9FirmId,
                                            group.PeopleIds,
                                            group.GroupId == Underlying.Org.C9FirmId)
                )
                .ToList() };

            // The second and fourth parameter slots are passed as null; the internal flag computed
            // in the constructor is passed through.
            _chainableService
                .Launch(new ButtonCreationParameter(self,
                                                    null,
                                                    target,
                                                    null,
                                                    IsInternal));
        }
    }
}
