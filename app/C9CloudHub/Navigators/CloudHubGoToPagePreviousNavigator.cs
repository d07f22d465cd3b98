/*
 * Handles PREVIOUS inside GoTo mode. It decrements the stored GoTo page index and wraps from the
 * first page to the last. Each change refreshes the GoTo page title, redraws PageOne and logs a
 * KPI event. Presses that change nothing are silent.
 */
namespace C9CloudHub.Navigators
{
    using C9CloudHub.Contracts.Elements.Pages;
    using C9CloudHub.Contracts.Services;
    using C9CloudHub.Elements.Page;
    using C9Logging.Contracts;
    using DrameNix.Common.Components.Logging;

    public class CloudHubGoToPagePreviousNavigator : ICloudHubPageNavigator
    {
        private static readonly ILogService _logService;

        static CloudHubGoToPagePreviousNavigator()
        {
            _logService = LogService.Instance;
            Instance = new CloudHubGoToPagePreviousNavigator();
        }

        private CloudHubGoToPagePreviousNavigator()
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
                // Above 0 the index simply steps down by one, for example from 2 to 1.
                if (cloudHubService.Storage.GoToPageCurrentIndex > 0)
                {
                    // The cast below requires PageOne to be a CloudHubActivityModeGoToPage and
                    // throws for any other page type.
                    cloudHubService.Storage.GoToPageCurrentIndex--;
                    ((CloudHubActivityModeGoToPage)cloudHubService.Storage.PageOne).RefreshTitle(cloudHubService);
                    cloudHubService.ModeFactory.CurrentMode.RefreshPage(cloudHubService, cloudHubService.Storage.PageOne);

                    _logService.Kpi(
                        "Go to mode previous key used on CloudHub.");
                }
                else
                {
                    // At index 0 the key wraps to the last page only when more than one page
                    // exists. With 3 pages, index 0 becomes 2. With one page nothing happens.
                    if (cloudHubService.Storage.GoToPageMaxNumberOfPages > 1)
                    {
                        cloudHubService.Storage.GoToPageCurrentIndex = cloudHubService.Storage.GoToPageMaxNumberOfPages - 1;
                        ((CloudHubActivityModeGoToPage)cloudHubService.Storage.PageOne).RefreshTitle(cloudHubService);
                        cloudHubService.ModeFactory.CurrentMode.RefreshPage(cloudHubService, cloudHubService.Storage.PageOne);

                        _logService.Kpi(
                        "Go to mode previous key used on CloudHub.");
                    }
                }
            }
        }
    }
}
