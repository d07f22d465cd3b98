/*
 * Moves the GoTo page index back on a key press, wrapping from the first page to the last, then
 * redraws the title and contents of PageOne and records a KPI entry. It mirrors the next-page key
 * and works on the same index and page count in the shared Storage, so the two keys stay in step.
 */
using DrameNix.Common.Components.Logging;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Contracts;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.CloudHub.Navigators
{
    public class CloudHubGoToPagePreviousNavigator : ICloudHubPageNavigator
    {
        private static readonly ILogService _logService;

        public string Label { get; } = "PREVIOUS";

        public static ICloudHubPageNavigator Instance { get; }

        static CloudHubGoToPagePreviousNavigator()
        {
            _logService = LogService.Instance;

            Instance = new CloudHubGoToPagePreviousNavigator();
        }

        private CloudHubGoToPagePreviousNavigator()
        {
        }

        public void Invoke(ICloudHubService cloudHubService, bool pressed)
        {
            if (pressed)
            {
                // Steps back while the index is above 0: with 3 pages, index 2 becomes 1 and index
                // 1 becomes 0, while index 0 falls through to the wrap below.
                if (cloudHubService.Storage.GoToPageCurrentIndex > 0)
                {
                    // The index changes before the redraw, so the title and page show the new
                    // position. The cast needs PageOne to be the GoTo page type.
                    cloudHubService.Storage.GoToPageCurrentIndex--;
                    ((CloudHubActivityModeGoToPage)cloudHubService.Storage.PageOne).RefreshTitle(cloudHubService);
                    cloudHubService.ModeFactory.CurrentMode.RefreshPage(cloudHubService, cloudHubService.Storage.PageOne);
                    _logService.Kpi("Go to mode previous key used on CloudHub.");
                    
                    return;
                }

                // Wraps to the last page: with 3 pages, index 0 becomes 2. With a count of 1 or
                // less, the index stays put and there is no redraw or KPI entry.
                if (cloudHubService.Storage.GoToPageMaxNumberOfPages > 1)
                {
                    cloudHubService.Storage.GoToPageCurrentIndex = cloudHubService.Storage.GoToPageMaxNumberOfPages - 1;
                    ((CloudHubActivityModeGoToPage)cloudHubService.Storage.PageOne).RefreshTitle(cloudHubService);
                    cloudHubService.ModeFactory.CurrentMode.RefreshPage(cloudHubService, cloudHubService.Storage.PageOne);
                    _logService.Kpi("Go to mode previous key used on CloudHub.");
                }
            }
        }
    }
}
