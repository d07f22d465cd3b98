/*
 * Handles NEXT inside GoTo mode. It advances the stored GoTo page index and wraps from the last
 * page back to the first. After any index change it refreshes the GoTo page title, redraws PageOne
 * and logs a KPI event. A press that leaves the index unchanged does nothing.
 */
namespace C9CloudHub.Navigators
{
    using C9CloudHub.Contracts.Elements.Pages;
    using C9CloudHub.Contracts.Services;
    using C9CloudHub.Elements.Page;
    using C9Logging.Contracts;
    using DrameNix.Common.Components.Logging;

    public class CloudHubGoToPageNextNavigator : ICloudHubPageNavigator
    {
        private static readonly ILogService _logService;

        static CloudHubGoToPageNextNavigator()
        {
            _logService = LogService.Instance;
            Instance = new CloudHubGoToPageNextNavigator();
        }

        private CloudHubGoToPageNextNavigator()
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
                // The valid indexes are 0 to GoToPageMaxNumberOfPages - 1. With 3 pages, presses
                // move the index 0, 1, 2, then wrap to 0.
                if (cloudHubService.Storage.GoToPageCurrentIndex < cloudHubService.Storage.GoToPageMaxNumberOfPages - 1)
                {
                    // PageOne must be a CloudHubActivityModeGoToPage, since the direct cast throws
                    // otherwise. The title is refreshed before the page is redrawn.
                    cloudHubService.Storage.GoToPageCurrentIndex++;
                    ((CloudHubActivityModeGoToPage)cloudHubService.Storage.PageOne).RefreshTitle(cloudHubService);
                    cloudHubService.ModeFactory.CurrentMode.RefreshPage(cloudHubService, cloudHubService.Storage.PageOne);

                    _logService.Kpi(
                        "Go to mode next key used on CloudHub.");
                }
                else
                {
                    // At the last index, wrapping to 0 happens only if the index is not already 0.
                    // With a single page the press changes nothing and logs nothing.
                    if (cloudHubService.Storage.GoToPageCurrentIndex != 0)
                    {
                        cloudHubService.Storage.GoToPageCurrentIndex = 0;
                        ((CloudHubActivityModeGoToPage)cloudHubService.Storage.PageOne).RefreshTitle(cloudHubService);
                        cloudHubService.ModeFactory.CurrentMode.RefreshPage(cloudHubService, cloudHubService.Storage.PageOne);

                        _logService.Kpi(
                        "Go to mode next key used on CloudHub.");
                    }
                }
            }
        }
    }
}
