/*
 * Handles the PREVIOUS key on the adjust-volume page, mirroring the NEXT navigator with the
 * opposite direction. A press stops any running volume change and asks for a valid page cache
 * going backward. It then either updates the button column on the current page or hands pagination
 * the other page. Last, it logs a KPI event, toggles the favorite column flag and redraws PageTwo.
 * Releases do nothing.
 */
namespace C9CloudHub.Navigators
{
    using C9CloudHub.Contracts;
    using C9CloudHub.Contracts.Elements.Pages;
    using C9CloudHub.Contracts.Services;
    using C9CloudHub.Elements.Page;
    using C9Logging.Contracts;
    using DrameNix.Common.Components.Logging;

    public class CloudHubAdjustVolumePreviousNavigator : ICloudHubPageNavigator
    {
        private static readonly ILogService _logService;

        static CloudHubAdjustVolumePreviousNavigator()
        {
            _logService = LogService.Instance;
            Instance = new CloudHubAdjustVolumePreviousNavigator();
        }

        private CloudHubAdjustVolumePreviousNavigator()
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
                (cloudHubService.Storage.PageOne as CloudHubActivityModeAdjustVolumePage)?.StopChangingVolume(null);

                // GetValidPageCache may change isRightColumn through ref. The stored flag is only
                // overwritten afterward, in the branches below.
                var isRightColumn = cloudHubService.Storage.IsAdjustVolumeRightColumnButtons;

                // Here the fourth argument is false, which is the only difference from the NEXT
                // navigator's call.
                var updatedPageCache = cloudHubService.GetValidPageCache(
                    cloudHubService,
                    cloudHubService.Storage.PageOneCache,
                    true,
                    false,
                    ref isRightColumn);

                // An unchanged cache means no page switch. A redraw of PageOne and a float
                // viewport update happen only if the column flag differs from what is stored.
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
                    // On a page change the new column flag is stored first, then the underlying
                    // page is passed to pagination.
                    cloudHubService.Storage.IsAdjustVolumeRightColumnButtons = isRightColumn;
                    cloudHubService.PaginationService.SetPageFromCloudHub(updatedPageCache.Underlying, true);
                }

                _logService.Kpi(
                    "Adjust volume previous key used on CloudHub.");

                // The favorite column flag is toggled on each press, not just when the column or
                // page changed.
                cloudHubService.Storage.IsFavoriteAdjustVolumeRightColumnButtons =
                    !cloudHubService.Storage.IsFavoriteAdjustVolumeRightColumnButtons;

                cloudHubService.ModeFactory.CurrentMode.RefreshPage(cloudHubService, cloudHubService.Storage.PageTwo);
            }
        }
    }
}
