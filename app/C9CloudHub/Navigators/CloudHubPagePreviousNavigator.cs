/*
 * Handles the generic PREVIOUS key. On a press it asks the pagination service for the previous
 * page and logs a KPI event.
 */
namespace C9CloudHub.Navigators
{
    using C9CloudHub.Contracts.Elements.Pages;
    using C9CloudHub.Contracts.Services;
    using C9Logging.Contracts;
    using DrameNix.Common.Components.Logging;

    public class CloudHubPagePreviousNavigator : ICloudHubPageNavigator
    {
        private static readonly ILogService _logService;

        static CloudHubPagePreviousNavigator()
        {
            _logService = LogService.Instance;
            Instance = new CloudHubPagePreviousNavigator();
        }

        private CloudHubPagePreviousNavigator()
        {
        }

        public string Label => "PREVIOUS";

        public static ICloudHubPageNavigator Instance { get; }

        public void Invoke(
            ICloudHubService cloudHubService,
            bool pressed)
        {
            if (pressed)
            {
                // If PaginationService is null, no page change occurs, but the following KPI line
                // still runs.
                cloudHubService.PaginationService?.GoPreviousPageFromCloudHub(false);

                _logService.Kpi("Previous key used on CloudHub.");
            }
        }
    }
}
