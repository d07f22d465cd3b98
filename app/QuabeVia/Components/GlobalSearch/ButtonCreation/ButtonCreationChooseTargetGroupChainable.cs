/*
 * Three steps of the button-creation chain, each deriving from ButtonCreationChainableBase over a
 * shared ButtonCreationParameter. The choose step lets the user pick one of the target user's
 * groups and is bypassed when a target group is already set. The two load steps call the directory
 * REST service in batch. One fetches the target user's groups and stores them on
 * TargetUser.Groups; the other fetches a target group's members and stores their names on
 * TargetGroup.Users. Both load steps edit the shared parameter in place. They return false if
 * cancellation was already requested on entry, or after publishing an error notification when the
 * response is missing.
 */
using MineTra.Contracts;
using DrameNix.Common.Components.ConnectionAmountControl;
using DrameNix.Contracts.Pagination;
using System;
using System.Linq;

namespace QuabeVia.Components.GlobalSearch.ButtonCreation
{
    /// <summary>
    /// Step that picks the target group; it is bypassed whenever the parameter already names one.
    /// </summary>
    public class ButtonCreationChooseTargetGroupChainable : ButtonCreationChainableBase<ButtonCreationParameter>
    {
        public override Type View => typeof(IButtonCreationChooseTargetGroupView);

        public override Type ViewModel => typeof(IButtonCreationChooseTargetGroupViewModel);

        protected override bool ParameterSanityCheck()
        {
            // && binds tighter than ||, so this rejects a null parameter or one with neither a
            // target group nor a target user; a parameter with only a target user passes here.
            if (Parameter == null || Parameter.TargetGroup == null && Parameter.TargetUser == null)
            {
                return false;
            }

            // Only ShoutDown and RingDown calls go through this step; any other call type fails
            // the check.
            if (Parameter.CallType != CallType.ShoutDown && Parameter.CallType != CallType.RingDown)
            {
                return false;
            }

            // With no target group, the group must come from the target user, so a user with an
            // empty group list is rejected; this keeps the First() call in
            // GetParamForNextViewWhenCurrentIsSkipped from meeting an empty sequence.
            if (Parameter.TargetGroup == null && Parameter.TargetUser != null && !Parameter.TargetUser.Groups.Any())
            {
                return false;
            }

            return true;
        }

        public override bool ShouldSkip()
        {
            // Skipped exactly when a target group is already set, both going forward and, through
            // ShouldSkipWhenGoingPrevious, going back.
            return Parameter.TargetGroup != null;
        }

        public override bool ShouldSkipWhenGoingPrevious()
        {
            return ShouldSkip();
        }

        public override object GetParamForNextViewWhenCurrentIsSkipped()
        {
            // Keeps an existing target group, else takes the target user's first group; e.g. a
            // null target group with groups [G1, G2] gives G1. The sanity check above ensures at
            // least one group in the second case.
            var chosenGroup = Parameter.TargetGroup ?? Parameter.TargetUser.Groups.First();

            // A new parameter is built rather than the current one changed; every other field is
            // copied across unchanged.
            return new ButtonCreationParameter(Parameter.Self, Parameter.SelfGroup, Parameter.TargetUser, chosenGroup, Parameter.IsSameFirm, Parameter.CallType);
        }
    }

    /// <summary>
    /// Loading step that fills TargetUser.Groups from the directory before the group can be chosen.
    /// </summary>
    public class ButtonCreationLoadTargetUserGroupDetailChainable : ButtonCreationChainableBase<ButtonCreationParameter>, IChainableWithQuery
    {
        private readonly DrameNix.Common.Components.RestCall.IRestCallService _restCallService;
        private DrameNix.Common.Components.Notifications.INotificationService _notificationService;

        public override Type View => typeof(ButtonCreationLoadDataView);

        public override Type ViewModel => typeof(ButtonCreationLoadDataViewModel);

        public ButtonCreationLoadTargetUserGroupDetailChainable(DrameNix.Common.Components.RestCall.IRestCallService restCallService,
                                                                DrameNix.Common.Components.Notifications.INotificationService notificationService)
        {
            _restCallService = restCallService;
            _notificationService = notificationService;
        }

        protected override bool ParameterSanityCheck()
        {
            if (Parameter == null || Parameter.TargetUser == null || Parameter.TargetUser.User == null)
            {
                return false;
            }

            return true;
        }

        public override bool ShouldSkip()
        {
            // group detail already fetched by gss, skip
            if (Parameter.TargetUser.GroupLoaded)
            {
                return true;
            }

            return false;
        }

        public override bool ShouldSkipWhenGoingPrevious()
        {
            // never go back to loading view
            return true;
        }

        public override object GetParamForNextViewWhenCurrentIsSkipped()
        {
            // Skipping changes nothing, so the parameter is handed on as is.
            return Parameter;
        }

        public async System.Threading.Tasks.Task<bool> StartQueryAsync(System.Threading.CancellationTokenSource cancellationTokenSource)
        {
            // Cancellation is checked only here, on entry; after that the token is only passed to
            // GetFromDirectory.
            if (cancellationTokenSource.IsCancellationRequested)
            {
                return false;
            }

            // ParseQueryString on an empty string yields an empty URL-encoding name/value
            // collection whose ToString renders the query; adding "id" once per group repeats the
            // key, so GroupIds ["g1","g2"] gives "groups:batch-get?id=g1&id=g2".
            var collection = System.Web.HttpUtility.ParseQueryString(string.Empty);
            var groupIds = Parameter.TargetUser.User.GroupIds;
            // A null GroupIds list is treated as empty, which leaves the URL as
            // "groups:batch-get?" with no ids.
            foreach (var groupId in groupIds ?? Enumerable.Empty<string>())
            {
                collection.Add("id", groupId);
            }
            var requestUrl = $"groups:batch-get?{collection}";
            var groupGetResponse = await _restCallService.GetFromDirectory<DrameNix.Common.Models.DirectoryGetResponse<DrameNix.Common.Models.Directory.DirectoryButtonCreationGroupGetDto>>(requestUrl, cancellationTokenSource.Token);

            // A null response or null Resources counts as failure: the user is notified and false
            // is returned, leaving TargetUser.Groups unchanged.
            if (groupGetResponse?.Resources == null)
            {
                _notificationService.Publish("Failed to get target group details.", DrameNix.Common.Components.Notifications.NotificationLevel.Error);
                return false;
            }

            // The current user's firm id is read from the first of their own groups; with no
            // groups it is the empty string.
            var currentUserFirmId = Parameter.Self.Groups.FirstOrDefault()?.FirmId ?? string.Empty;
            // Every loaded group takes the firm name and id from the target user's organisation.
            // IsInternal compares the target user's firm id with the current user's firm id.
            var groups = groupGetResponse.Resources.Select(g => new ButtonCreationFirmGroup(g.GroupId,
                g.GroupName,
                g.Addresses?.FirstOrDefault()?.Locality ?? string.Empty,
                SearchResults.GlobalSearchDirectoryGroupItem.GetInitials(g.GroupName),
                Parameter.TargetUser.User.Org.C9FirmName,
                Parameter.TargetUser.User.Org.C9FirmId,
                g.PeopleIds,
                Parameter.TargetUser.User.Org.C9FirmId == currentUserFirmId))
            .ToList();

            // The loaded list replaces the target user's groups on the shared parameter; the
            // choose step and its view model read this list next.
            Parameter.TargetUser.Groups = groups;

            return true;
        }
        /// <summary>
        /// Text shown by the loading view while the query runs.
        /// </summary>
        public string Description => "Loading group details...";
    }

    /// <summary>
    /// Loading step that fills TargetGroup.Users with member names; it runs every time going
    /// forward.
    /// </summary>
    public class ButtonCreationLoadTargetGroupUserDetailChainable : ButtonCreationChainableBase<ButtonCreationParameter>, IChainableWithQuery
    {
        private readonly DrameNix.Common.Components.RestCall.IRestCallService _restCallService;
        private readonly DrameNix.Common.Components.Notifications.INotificationService _notificationService;

        public override Type View => typeof(ButtonCreationLoadDataView);

        public override Type ViewModel => typeof(ButtonCreationLoadDataViewModel);

        public ButtonCreationLoadTargetGroupUserDetailChainable(DrameNix.Common.Components.RestCall.IRestCallService restCallService,
                                                                DrameNix.Common.Components.Notifications.INotificationService notificationService)
        {
            _restCallService = restCallService;
            _notificationService = notificationService;
        }

        protected override bool ParameterSanityCheck()
        {
            if (Parameter == null || Parameter.TargetGroup == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// never skip, because the group detail API does not return member details.
        /// </summary>
        public override bool ShouldSkip()
        {
            return false;
        }

        public override bool ShouldSkipWhenGoingPrevious()
        {
            // never go back to loading view
            return true;
        }

        public override object GetParamForNextViewWhenCurrentIsSkipped()
        {
            return Parameter;
        }

        public async System.Threading.Tasks.Task<bool> StartQueryAsync(System.Threading.CancellationTokenSource cancellationTokenSource)
        {
            if (cancellationTokenSource.IsCancellationRequested) return false;
            // A null or empty PeopleIds list counts as success without a request, leaving Users as
            // the empty list set by the ButtonCreationFirmGroup constructor.
            if (Parameter.TargetGroup.PeopleIds == null || !Parameter.TargetGroup.PeopleIds.Any()) return true;    // empty group

            // Same repeated-key query building as the group load, e.g. PeopleIds ["p1","p2"] gives
            // "people:batch-get?id=p1&id=p2".
            var collection = System.Web.HttpUtility.ParseQueryString(string.Empty);
            foreach (var user in Parameter.TargetGroup.PeopleIds)
            {
                collection.Add("id", user);
            }
            var requestUrl = $"people:batch-get?{collection}";
            var peopleGetResponse = await _restCallService.GetFromDirectory<DrameNix.Common.Models.DirectoryGetResponse<DrameNix.Common.Models.Directory.DirectoryButtonCreationGroupMemberGetDto>>(requestUrl, cancellationTokenSource.Token);

            // On failure TargetGroup.Users stays as it was and false is returned after the error
            // notification.
            if (peopleGetResponse?.Resources == null)
            {
                _notificationService.Publish("Failed to get target group member details.", DrameNix.Common.Components.Notifications.NotificationLevel.Error);
                return false;
            }

            // Each member becomes first and last name joined by one space, e.g. "Ann" and "Lee"
            // give "Ann Lee"; only names are kept, not ids.
            var usernames = peopleGetResponse.Resources.Select(m => $"{m.FirstName} {m.LastName}").ToList();

            Parameter.TargetGroup.Users = usernames;

            return true;
        }
        public string Description => "Loading Group Member Details...";
    }
}
