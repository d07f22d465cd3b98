/*
 * Chain step that fetches the names of the target group's members before the flow continues, shown
 * through the shared loading view. It requires a target group, is skipped when that group's Users
 * are already set, and passes its parameter on unchanged. Its query asks the REST service for all
 * the group's people ids in one batch request and stores their full names on the group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.RestCall;

namespace QuabeVia.Components.GlobalSearch.ButtonCreation
{
    public class ButtonCreationLoadTargetGroupUserDetailChainable : ButtonCreationChainableBase<ButtonCreationParameter>, IChainableWithQuery
    {
        private readonly IRestCallService _restCallService;
        private readonly INotificationService _notificationService;
        public override Type View { get { return typeof(ButtonCreationLoadDataView); } }
        public override Type ViewModel { get { return typeof(ButtonCreationLoadDataViewModel); } }

        public ButtonCreationLoadTargetGroupUserDetailChainable(IRestCallService restCallService, INotificationService notificationService)
        {
            _restCallService = restCallService;
            _notificationService = notificationService;
        }

        protected override bool ParameterSanityCheck()
        {
            if (Parameter == null || Parameter.TargetGroup == null) return false;
            return true;
        }

        public override bool ShouldSkip()
        {
            if (Parameter.TargetGroup.UserLoaded) return true;
            return false;
        }

        public override object GetParamForNextViewWhenCurrentIsSkipped()
        {
            return Parameter;
        }

        public async Task<bool> StartQueryAsync(CancellationTokenSource cancellationTokenSource)
        {
            // A source that is already cancelled returns false, which the loading view model
            // treats as a failure.
            if (cancellationTokenSource.IsCancellationRequested)
                return false;

            var queryStringParams = HttpUtility.ParseQueryString(string.Empty);
            // Each id becomes a repeated id key, e.g. ids 7 and 9 give
            // "people:batch-get?id=7&id=9"; a null id list adds no keys.
            foreach (var userId in Parameter.TargetGroup.PeopleIds ?? new List<string>())
            {
                queryStringParams.Add("id", userId);
            }

            var relativePath = $"people:batch-get?{queryStringParams}";
            var apiResponse = await _restCallService.GetFromD3Async<CommunitySearchModels.CommunityButtonCreationGroupMemberDto>(relativePath, cancellationTokenSource.Token);

            if (!apiResponse.IsSuccessStatusCode)
            {
                // On a failed status the user is notified and false is returned, leaving the
                // group's members unset.
                _notificationService.Publish("Failed to get target group member details.", NotificationLevel.Error, true, false, false, null);
                return false;
            }

            // Names are first and last name joined by a space, in response order; assigning them
            // to Users marks the group as loaded.
            var firmGroups = apiResponse
                .Resources
                .Select(m => m.FirstName + " " + m.LastName)
                .ToList();

            Parameter.TargetGroup.Users = firmGroups;
            return true;
        }

        public string Description
        {
            get { return "Loading Group Member Details..."; }
        }
    }
}
