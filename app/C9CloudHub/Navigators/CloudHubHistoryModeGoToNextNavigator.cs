/*
 * Handles NEXT in History mode. When a history cache exists and a further page is allowed, it
 * increments the history page index, stores a new history page built for that index, redraws
 * PageTwo and logs a KPI event. There is no wraparound, so the last page ignores further presses.
 */
namespace C9CloudHub.Navigators
{
    using C9CloudHub.Contracts.Elements.Pages;
    using C9CloudHub.Contracts.Services;
    using C9CloudHub.Elements.Page;
    using C9Logging.Contracts;
    using DrameNix.Common.Components.Logging;

    public class CloudHubHistoryModeGoToNextNavigator : ICloudHubPageNavigator
    {
        private static readonly ILogService _logService;

        static CloudHubHistoryModeGoToNextNavigator()
        {
            _logService = LogService.Instance;
            Instance = new CloudHubHistoryModeGoToNextNavigator();
        }

        private CloudHubHistoryModeGoToNextNavigator()
        {
        }

        public string Label => "NEXT";

        public static ICloudHubPageNavigator Instance { get; }

        public void Invoke(
            ICloudHubService cloudHubService,
            bool pressed)
        {
            if (pressed && cloudHubService.Storage.HistoryPageCloudHubCache != null)
            {
                // The limit uses integer division by 16 entries per page. With 40 entries the
                // limit is 40 / 16 = 2, so the index can reach 2 (pages 0, 1 and 2).
                if (cloudHubService.Storage.HistoryModeCurrentPageIndex < cloudHubService.Storage.HistoryPageCloudHubCache.CallHistoryEntries.Count / 16)
                {
                    cloudHubService.Storage.HistoryModeCurrentPageIndex++;

                    // A fresh CloudHubHistoryModeHistoryPage is built from the same cache and the
                    // new index each time. It must be stored via SetPage before PageTwo is
                    // refreshed so the redraw sees it.
                    cloudHubService.Storage.SetPage(
                        new CloudHubHistoryModeHistoryPage(
                            cloudHubService.Storage.HistoryPageCloudHubCache,
                            cloudHubService.Storage.HistoryModeCurrentPageIndex));

                    cloudHubService.ModeFactory.CurrentMode.RefreshPage(cloudHubService, cloudHubService.Storage.PageTwo);

                    _logService.Kpi(
                    "History mode next key used on CloudHub.");
                }
            }
        }
    }
}
