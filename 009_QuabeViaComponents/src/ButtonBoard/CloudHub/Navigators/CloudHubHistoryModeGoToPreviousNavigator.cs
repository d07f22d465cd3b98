/*
 * Moves history mode back one page of cached call history on a key press. It rebuilds the history
 * page for the lowered index, stores it through SetPage, redraws PageTwo and records a KPI entry.
 */
using DrameNix.Common.Components.Logging;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Contracts;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.CloudHub.Navigators
{
    public class CloudHubHistoryModeGoToPreviousNavigator : ICloudHubPageNavigator
    {
        private static readonly ILogService _logService;

        public string Label { get; } = "PREVIOUS";

        public static ICloudHubPageNavigator Instance { get; }

        static CloudHubHistoryModeGoToPreviousNavigator()
        {
            _logService = LogService.Instance;

            Instance = new CloudHubHistoryModeGoToPreviousNavigator();
        }

        private CloudHubHistoryModeGoToPreviousNavigator()
        {
        }

        public void Invoke(ICloudHubService cloudHubService, bool pressed)
        {
            // At index 0 a press does nothing and logs nothing; there is no wrap to the last page.
            if (pressed && cloudHubService.Storage.HistoryModeCurrentPageIndex > 0)
            {                
                cloudHubService.Storage.HistoryModeCurrentPageIndex--;
                // The page is rebuilt after the decrement, so the new page holds the entries for
                // the lowered index.
                cloudHubService.Storage.SetPage(new CloudHubHistoryModeHistoryPage(cloudHubService.Storage.HistoryPageCloudHubCache, cloudHubService.Storage.HistoryModeCurrentPageIndex));
                cloudHubService.ModeFactory.CurrentMode.RefreshPage(cloudHubService, cloudHubService.Storage.PageTwo);
                _logService.Kpi("History mode previous key used on CloudHub.");
            }
        }
    }
}
