/*
 * Chain step that fetches the groups of a target user found through search, shown through the
 * shared loading view. It requires the user's search record, is skipped when the user's Groups are
 * already set, and passes its parameter on unchanged. Its query requests all the user's group ids
 * in one batch call and turns each returned group into a firm group attached to the user.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.RestCall;

namespace QuabeVia.Components.GlobalSearch.ButtonCreation
{
    public class ButtonCreationLoadTargetUserGroupDetailChainable : ButtonCreationChainableBase<ButtonCreationParameter>, IChainableWithQuery
    {
        private readonly IRestCallService _restCallService;
        private INotificationService _notificationService;

        public override System.Type View { get { return typeof(ButtonCreationLoadDataView); } }
        public override System.Type ViewModel { get { return typeof(ButtonCreationLoadDataViewModel); } }

        public ButtonCreationLoadTargetUserGroupDetailChainable(IRestCallService restCallService, INotificationService notificationService)
        {
            _restCallService = restCallService;
            _notificationService = notificationService;
        }

        protected override bool ParameterSanityCheck()
        {
            if (Parameter == null || Parameter.TargetUser == null || Parameter.TargetUser.UserDto == null) return false;
            return true;
        }

        public override bool ShouldSkip()
        {
            if (Parameter.TargetUser.GroupLoaded) return true;
            return false;
        }

        public override object GetParamForNextViewWhenCurrentIsSkipped()
        {
            return Parameter;
        }

        public async Task<bool> StartQueryAsync(CancellationTokenSource cancellationTokenSource)
        {
            // A source that is already cancelled returns false without calling the service.
            if (cancellationTokenSource.IsCancellationRequested) return false;

            var queryStringParams = HttpUtility.ParseQueryString(string.Empty);
            // Group ids become repeated id keys, e.g. "groups:batch-get?id=3&id=5"; a null list
            // adds no keys.
            foreach (var groupId in Parameter.TargetUser.UserDto.GroupIds ?? Enumerable.Empty<string>())
            {
                queryStringParams.Add("id", groupId);
            }

            var relativePath = $"groups:batch-get?{queryStringParams}";
            var apiResponse = await _restCallService.GetFromD3Async<CommunitySearchModels.CommunityButtonCreationGroupDto>(relativePath, cancellationTokenSource.Token);

            if (!apiResponse.IsSuccessStatusCode)
            {
                _notificationService.Publish("Failed to get target group details.", NotificationLevel.Error, true, false, false, null);
                return false;
            }

            // The caller's firm id comes from their first group; with no groups it is an empty
            // string, so a target counts as internal only if its own firm id is also empty.
            var currentUserFirmId = Parameter.Self.Groups.FirstOrDefault()?.FirmId ?? string.Empty;

            var firmGroup = apiResponse
                .Resources
                .Select(
                    g =>
                    {
                        return new ButtonCreationFirmGroup(
                            g.GroupId,
                            g.GroupName,
                            g.Addresses != null && g.Addresses.Any()
                                ? g.Addresses.First().Locality
                                : string.Empty,
                            GlobalSearchCommunityGroupItem.GetInitials(
                                g.GroupName),
                            Parameter.TargetUser.UserDto.FirmName,
                            Parameter.TargetUser.UserDto.FirmId,
                            g.PeopleIds,
                            Parameter.TargetUser.UserDto.FirmId == currentUserFirmId);
                    })
                .ToList();

            // Assigning Groups marks the user as loaded, so this step is skipped if the flow
            // reaches it again.
            Parameter.TargetUser.Groups = firmGroup;
            return true;
        }

        public string Description
        {
            get { return "Loading group details..."; }
        }
    }
}
