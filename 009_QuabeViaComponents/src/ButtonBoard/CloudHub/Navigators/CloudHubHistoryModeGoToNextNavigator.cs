/*
 * Moves history mode to the next page of cached call history on a key press. It builds a new
 * history page for the raised index, stores it through SetPage, redraws PageTwo and records a KPI
 * entry.
 */
using DrameNix.Common.Components.Logging;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Contracts;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.CloudHub.Navigators
{
    public class CloudHubHistoryModeGoToNextNavigator : ICloudHubPageNavigator
    {
        private static readonly ILogService _logService;

        public string Label { get; } = "NEXT";

        public static ICloudHubPageNavigator Instance { get; }

        static CloudHubHistoryModeGoToNextNavigator()
        {
            _logService = LogService.Instance;

            Instance = new CloudHubHistoryModeGoToNextNavigator();
        }

        private CloudHubHistoryModeGoToNextNavigator()
        {
        }

        public void Invoke(ICloudHubService cloudHubService, bool pressed)
        {
            // Pages hold 16 entries, and integer division gives the highest index allowed. With 40
            // entries, 40 / 16 = 2, so presses step 0 to 1 to 2 and then stop; once the limit is
            // reached, a press changes nothing and logs nothing.
            if (pressed && cloudHubService.Storage.HistoryModeCurrentPageIndex < cloudHubService.Storage.HistoryPageCloudHubCache.CallHistoryEntries.Count / 16)
            {                
                cloudHubService.Storage.HistoryModeCurrentPageIndex++;
                // A fresh page is built from the same cache for the new index. It is not reused,
                // so it reflects the cache contents at the time of the press.
                cloudHubService.Storage.SetPage(new CloudHubHistoryModeHistoryPage(cloudHubService.Storage.HistoryPageCloudHubCache, cloudHubService.Storage.HistoryModeCurrentPageIndex));
                cloudHubService.ModeFactory.CurrentMode.RefreshPage(cloudHubService, cloudHubService.Storage.PageTwo);
                _logService.Kpi("History mode next key used on CloudHub.");
            }
        }
    }
}
