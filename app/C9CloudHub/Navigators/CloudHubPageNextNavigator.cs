/*
 * Handles the generic NEXT key. On a press it asks the pagination service to go to the next page
 * and logs a KPI event.
 */
namespace C9CloudHub.Navigators
{
    using C9CloudHub.Contracts.Elements.Pages;
    using C9CloudHub.Contracts.Services;
    using C9Logging.Contracts;
    using DrameNix.Common.Components.Logging;

    public class CloudHubPageNextNavigator : ICloudHubPageNavigator
    {
        private static readonly ILogService _logService;

        static CloudHubPageNextNavigator()
        {
            _logService = LogService.Instance;
            Instance = new CloudHubPageNextNavigator();
        }

        private CloudHubPageNextNavigator()
        {
        }

        public string Label => "NEXT";

        public static ICloudHubPageNavigator Instance { get; }

        public void Invoke(
            ICloudHubService cloudHubService,
            bool pressed)
        {
            if (pressed)
            {
                // The null-conditional call skips paging when PaginationService is null. The KPI
                // event below is still logged in that case.
                cloudHubService.PaginationService?.GoNextPageFromCloudHub(false);

                _logService.Kpi("Next key used on CloudHub.");
            }
        }
    }
}
