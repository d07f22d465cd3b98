/*
 * Passes a CloudHub next key press to the pagination service and records a KPI entry; a release
 * does nothing.
 */
using DrameNix.Common.Components.Logging;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Contracts;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.CloudHub.Navigators
{
    public class CloudHubPageNextNavigator : ICloudHubPageNavigator
    {
        private static readonly ILogService _logService;

        public string Label { get; } = "NEXT";

        public static ICloudHubPageNavigator Instance { get; }

        static CloudHubPageNextNavigator()
        {
            _logService = LogService.Instance;

            Instance = new CloudHubPageNextNavigator();
        }

        private CloudHubPageNextNavigator()
        {
        }

        public void Invoke(ICloudHubService cloudHubService, bool pressed)
        {
            if (pressed)
            {
                // The null-conditional call makes the press a no-op when there is no
                // PaginationService. The KPI entry below is still logged in that case.
                cloudHubService.PaginationService?.GoNextPageFromCloudHub(false);
                _logService.Kpi("Next key used on CloudHub.");
            }
        }
    }
}
