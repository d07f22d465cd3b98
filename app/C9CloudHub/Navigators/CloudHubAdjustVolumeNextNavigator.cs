/*
 * Handles the NEXT key on the adjust-volume page. A press first stops any volume change in
 * progress. It then asks the service for a valid page cache in the forward direction, and either
 * switches the column of volume buttons on the same page or moves pagination to a new page. After
 * that it logs a KPI event, flips the favorite column flag and redraws PageTwo. One shared
 * instance comes from the static constructor, and every step reads or writes
 * cloudHubService.Storage.
 */
namespace C9CloudHub.Navigators
{
    using C9CloudHub.Contracts;
    using C9CloudHub.Contracts.Elements.Pages;
    using C9CloudHub.Contracts.Services;
    using C9CloudHub.Elements.Page;
    using C9Logging.Contracts;
    using DrameNix.Common.Components.Logging;

    public class CloudHubAdjustVolumeNextNavigator : ICloudHubPageNavigator
    {
        private static readonly ILogService _logService;

        static CloudHubAdjustVolumeNextNavigator()
        {
            _logService = LogService.Instance;
            Instance = new CloudHubAdjustVolumeNextNavigator();
        }

        private CloudHubAdjustVolumeNextNavigator()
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
                (cloudHubService.Storage.PageOne as CloudHubActivityModeAdjustVolumePage)?.StopChangingVolume(null);

                // A copy of the stored column flag is passed by ref, so GetValidPageCache can
                // report a new column choice alongside the cache it returns.
                var isRightColumn = cloudHubService.Storage.IsAdjustVolumeRightColumnButtons;

                // This call matches the PREVIOUS navigator's call except for the fourth argument,
                // which is true here.
                var updatedPageCache = cloudHubService.GetValidPageCache(
                    cloudHubService,
                    cloudHubService.Storage.PageOneCache,
                    true,
                    true,
                    ref isRightColumn);

                // The same cache means the move stays on this page. The page is redrawn and the
                // float viewport updated only when the column flag actually changed, so a press
                // with no change leaves the display alone.
                if (Equals(updatedPageCache, cloudHubService.Storage.PageOneCache))
                {
                    if (cloudHubService.Storage.IsAdjustVolumeRightColumnButtons != isRightColumn)
                    {
                        cloudHubService.Storage.IsAdjustVolumeRightColumnButtons = isRightColumn;
                        cloudHubService.ModeFactory.CurrentMode.RefreshPage(cloudHubService, cloudHubService.Storage.PageOne);
                        cloudHubService.ModeFactory.CurrentMode.UpdateFloatViewport(cloudHubService);
                    }
                }
                else
                {
                    // A different cache means the move crosses to another page. The column choice
                    // is saved, and pagination is pointed at that cache's underlying page.
                    cloudHubService.Storage.IsAdjustVolumeRightColumnButtons = isRightColumn;
                    cloudHubService.PaginationService.SetPageFromCloudHub(updatedPageCache.Underlying, true);
                }

                _logService.Kpi(
                    "Adjust volume next key used on CloudHub.");

                // This flag flips on every press, whichever branch ran above, and PageTwo is
                // refreshed afterward so it reflects the new value.
                cloudHubService.Storage.IsFavoriteAdjustVolumeRightColumnButtons =
                    !cloudHubService.Storage.IsFavoriteAdjustVolumeRightColumnButtons;

                cloudHubService.ModeFactory.CurrentMode.RefreshPage(cloudHubService, cloudHubService.Storage.PageTwo);
            }
        }
    }
}
