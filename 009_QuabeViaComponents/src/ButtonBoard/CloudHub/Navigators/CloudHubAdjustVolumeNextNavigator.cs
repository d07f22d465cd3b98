/*
 * Handles the NEXT key on the volume adjustment screen, and only on press. It stops any volume
 * change in progress and asks the service which page cache to show and whether the right column
 * applies. If that is the current page, it redraws only when the column flag changed; otherwise
 * the pagination service switches pages. Each press then flips the favorite column flag and
 * redraws the second page.
 */
using MineTra.Contracts;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Contracts;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.CloudHub.Navigators
{
    public class CloudHubAdjustVolumeNextNavigator : ICloudHubPageNavigator
    {
        private static readonly ILogService _logService = LogService.Instance;
        public string Label
        {
            get
            {
                return "NEXT";
            }
        }

        public static ICloudHubPageNavigator Instance { get; } = new CloudHubAdjustVolumeNextNavigator();

        private CloudHubAdjustVolumeNextNavigator()
        {
        }

        public void Invoke
        (ICloudHubService cloudHubService, bool pressed)
        {
            if (pressed)
            {
                (cloudHubService.Storage.PageOne as CloudHubActivityModeAdjustVolumePage)?.StopChangingVolume(null);

                bool isRightColumn = cloudHubService.Storage.IsAdjustVolumeRightColumnButtons;
                // isRightColumn starts from the stored flag and is passed by ref, so
                // GetValidPageCache can change it. Comparing it with the stored flag afterwards
                // shows whether the column changed.
                IPageCloudHubCache adjustPage = cloudHubService.GetValidPageCache(cloudHubService, cloudHubService.Storage.PageOneCache, true, true, ref isRightColumn);
                // object.Equals also returns true when both sides are null, so a null cache with a
                // null PageOneCache takes this branch.
                if (object.Equals(adjustPage, cloudHubService.Storage.PageOneCache))
                {
                    // Same page and same column means nothing is redrawn here. RefreshPage runs
                    // before UpdateFloatViewport.
                    if (cloudHubService.Storage.IsAdjustVolumeRightColumnButtons != isRightColumn)
                    {
                        cloudHubService.Storage.IsAdjustVolumeRightColumnButtons = isRightColumn;
                        cloudHubService.ModeFactory.CurrentMode.RefreshPage(cloudHubService, cloudHubService.Storage.PageOne);
                        cloudHubService.ModeFactory.CurrentMode.UpdateFloatViewport(cloudHubService);
                    }
                }
                else
                {
                    cloudHubService.Storage.IsAdjustVolumeRightColumnButtons = isRightColumn;
                    cloudHubService.PaginationService.SetPageFromCloudHub(adjustPage, true);
                }
                _logService.Kpi("Adjust volume next key used on CloudHub.");

                // This runs after either branch, so every press flips the flag once; two presses
                // bring it back to where it started.
                cloudHubService.Storage.IsFavoriteAdjustVolumeRightColumnButtons = !cloudHubService.Storage.IsFavoriteAdjustVolumeRightColumnButtons;
                cloudHubService.ModeFactory.CurrentMode.RefreshPage(cloudHubService, cloudHubService.Storage.PageTwo);
            }
        }
    }
}
