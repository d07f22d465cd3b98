/*
 * Moves the GoTo page index forward on a key press, wrapping from the last page back to the first,
 * then redraws the title and contents of PageOne and records a KPI entry. The index and the page
 * count live in the shared Storage, so this class keeps no state of its own beyond the singleton
 * Instance.
 */
using DrameNix.Common.Components.Logging;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Contracts;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.CloudHub.Navigators
{
    public class CloudHubGoToPageNextNavigator : ICloudHubPageNavigator
    {
        private static readonly ILogService _logService;

        public string Label { get; } = "NEXT";

        public static ICloudHubPageNavigator Instance { get; }

        static CloudHubGoToPageNextNavigator()
        {
            _logService = LogService.Instance;

            Instance = new CloudHubGoToPageNextNavigator();
        }

        private CloudHubGoToPageNextNavigator()
        {
        }

        public void Invoke(ICloudHubService cloudHubService, bool pressed)
        {
            if (pressed)
            {
                // Steps forward only while a later page exists: with 3 pages, index 0 becomes 1
                // and index 1 becomes 2, while index 2 falls through to the wrap below.
                if (cloudHubService.Storage.GoToPageCurrentIndex < cloudHubService.Storage.GoToPageMaxNumberOfPages - 1)
                {
                    // The index changes before RefreshTitle and RefreshPage, so both draw from the
                    // new value. PageOne must be a CloudHubActivityModeGoToPage here, or the cast
                    // throws InvalidCastException.
                    cloudHubService.Storage.GoToPageCurrentIndex++;
                    ((CloudHubActivityModeGoToPage)cloudHubService.Storage.PageOne).RefreshTitle(cloudHubService);
                    cloudHubService.ModeFactory.CurrentMode.RefreshPage(cloudHubService, cloudHubService.Storage.PageOne);
                    _logService.Kpi("Go to mode next key used on CloudHub.");

                    return;
                }
                
                // Wraps to the first page. If the index is already 0, as with a single page,
                // nothing is redrawn or logged.
                if (cloudHubService.Storage.GoToPageCurrentIndex != 0)
                {
                    cloudHubService.Storage.GoToPageCurrentIndex = 0;
                    ((CloudHubActivityModeGoToPage)cloudHubService.Storage.PageOne).RefreshTitle(cloudHubService);
                    cloudHubService.ModeFactory.CurrentMode.RefreshPage(cloudHubService, cloudHubService.Storage.PageOne);
                    _logService.Kpi("Go to mode next key used on CloudHub.");
                }
            }
        }
    }
}
