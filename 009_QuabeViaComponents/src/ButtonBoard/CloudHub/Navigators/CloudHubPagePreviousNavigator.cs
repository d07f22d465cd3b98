/*
 * Passes a CloudHub previous key press to the pagination service and records a KPI entry; a
 * release does nothing.
 */
using DrameNix.Common.Components.Logging;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Contracts;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.CloudHub.Navigators
{
    public class CloudHubPagePreviousNavigator : ICloudHubPageNavigator
    {
        private static readonly ILogService _logService;

        public string Label { get; } = "PREVIOUS";

        public static ICloudHubPageNavigator Instance { get; }

        static CloudHubPagePreviousNavigator()
        {
            _logService = LogService.Instance;

            Instance = new CloudHubPagePreviousNavigator();
        }

        private CloudHubPagePreviousNavigator()
        {
        }

        public void Invoke(ICloudHubService cloudHubService, bool pressed)
        {
            if (pressed)
            {
                // With no PaginationService the call is skipped through the null-conditional
                // operator, but the KPI entry is still written.
                cloudHubService.PaginationService?.GoPreviousPageFromCloudHub(false);
                _logService.Kpi("Previous key used on CloudHub.");
            }
        }
    }
}
