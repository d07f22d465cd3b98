/*
 * Handles PREVIOUS in History mode. It steps the history page index down by one while it is above
 * 0, builds and stores the matching history page, redraws PageTwo and logs a KPI event. It does
 * nothing without a history cache or at page 0.
 */
namespace C9CloudHub.Navigators
{
    using C9CloudHub.Contracts.Elements.Pages;
    using C9CloudHub.Contracts.Services;
    using C9CloudHub.Elements.Page;
    using C9Logging.Contracts;
    using DrameNix.Common.Components.Logging;

    public class CloudHubHistoryModeGoToPreviousNavigator : ICloudHubPageNavigator
    {
        private static readonly ILogService _logService;

        static CloudHubHistoryModeGoToPreviousNavigator()
        {
            _logService = LogService.Instance;
            Instance = new CloudHubHistoryModeGoToPreviousNavigator();
        }

        private CloudHubHistoryModeGoToPreviousNavigator()
        {
        }

        public string Label => "PREVIOUS";

        public static ICloudHubPageNavigator Instance { get; }

        public void Invoke(
            ICloudHubService cloudHubService,
            bool pressed)
        {
            // The cache null check guards the page construction below, which takes the cache as
            // input.
            if (pressed && cloudHubService.Storage.HistoryPageCloudHubCache != null)
            {
                // Page 0 is the floor and there is no wrap to the last page. For example, index 1
                // becomes 0, and a further press is ignored.
                if (cloudHubService.Storage.HistoryModeCurrentPageIndex > 0)
                {
                    cloudHubService.Storage.HistoryModeCurrentPageIndex--;

                    // A new page object is created for the lower index and stored before PageTwo
                    // is refreshed.
                    cloudHubService.Storage.SetPage(
                        new CloudHubHistoryModeHistoryPage(
                            cloudHubService.Storage.HistoryPageCloudHubCache,
                            cloudHubService.Storage.HistoryModeCurrentPageIndex));

                    cloudHubService.ModeFactory.CurrentMode.RefreshPage(cloudHubService, cloudHubService.Storage.PageTwo);

                    _logService.Kpi(
                    "History mode previous key used on CloudHub.");
                }
            }
        }
    }
}
