/*
 * Recording-on-demand variant of the activity mode. Loading it swaps the stored button page and
 * favourite page for versions whose buttons can toggle recording, then refreshes them. It marks
 * the matching function key as active while loaded and as not in use when unloaded. Any hold,
 * release, volume or device press first switches the factory back to Activity mode and then runs
 * the inherited handling. Context button 4 does the same.
 */
namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    using System.Collections.Generic;
    using static System.Math;
    using MineTra.Contracts;
    using DrameNix.Common.DialPadState;
    using DrameNix.Common.DialPadState.CloudHub;
    using DrameNix.Contracts;
    using C9Logging.Contracts;

    public class CloudHubRecordingOnDemandMode : CloudHubActivityMode
    {
        public CloudHubRecordingOnDemandMode(ILogService logService) : base(logService)
        {
        }

        public override CloudHubMode Mode => CloudHubMode.RecordingOnDemand;

        public override void OnLoaded(ICloudHubService cloudHubService)
        {
            // The button page is rebuilt only when a page-one cache exists.
            if (cloudHubService.Storage.PageOneCache != null)
            {
                cloudHubService.Storage.SetPage(new CloudHubRecordingOnDemandModeButtonPage(cloudHubService.Storage.PageOneCache));
                RefreshPage(cloudHubService, cloudHubService.Storage.PageOne);
            }

            if (cloudHubService.Storage.FavoritePageCloudHubCache != null)
            {
                cloudHubService.Storage.SetPage(new CloudHubRecordingOnDemandModeFavoritePage(cloudHubService.Storage.FavoritePageCloudHubCache));

                // Page two is refreshed only when page one also exists, and the float viewport is
                // updated before that refresh.
                if (cloudHubService.Storage.PageOneCache != null)
                {
                    UpdateFloatViewport(cloudHubService);

                    RefreshPage(cloudHubService, cloudHubService.Storage.PageTwo);
                }
            }

            cloudHubService.FunctionKeyService.UpdateFunctionKeyState(DrameNix.Common.FunctionKeys.MappedFunctionKey.SwitchToRecordingOnDemandMode, DrameNix.Common.FunctionKeys.FunctionState.Active);
        }

        public override void OnUnloading(ICloudHubService cloudHubService)
        {
            cloudHubService.FunctionKeyService.UpdateFunctionKeyState(DrameNix.Common.FunctionKeys.MappedFunctionKey.SwitchToRecordingOnDemandMode, DrameNix.Common.FunctionKeys.FunctionState.NotInUse);
        }

        /// <summary>
        /// Replaces only the page-one cache. The favourite page is not rebuilt, but the viewport is
        /// recalculated after page one is refreshed.
        /// </summary>
        public override void UpdatePages(ICloudHubService cloudHubService, IPageCloudHubCache pageOne, bool disableModeChange = false)
        {
            cloudHubService.Storage.PageOneCache = pageOne;
            cloudHubService.Storage.SetPage(new CloudHubRecordingOnDemandModeButtonPage(cloudHubService.Storage.PageOneCache));
            RefreshPage(cloudHubService, cloudHubService.Storage.PageOne);
            UpdateFloatViewport(cloudHubService);
        }

        public override void UpdatePages(ICloudHubService cloudHubService, IList<IPageCloudHubCache> pages, IPageCloudHubCache pageOne, IPageCloudHubCache favoritePageCloudHubCache)
        {
            cloudHubService.Storage.Pages = pages;
            cloudHubService.Storage.PageOneCache = pageOne;
            cloudHubService.Storage.FavoritePageCloudHubCache = (IFavoritePageCloudHubCache)favoritePageCloudHubCache;
            // Sixteen pages per go-to-page step, rounded up. For example, 33 pages give
            // Ceiling(2.0625) = 3, and an empty list gives 0.
            cloudHubService.Storage.GoToPageMaxNumberOfPages = (int)Ceiling(pages.Count / 16d);
            // Page one is set and refreshed before the favourite page, and the viewport is updated
            // before page two is refreshed.
            cloudHubService.Storage.SetPage(new CloudHubRecordingOnDemandModeButtonPage(cloudHubService.Storage.PageOneCache));
            RefreshPage(cloudHubService, cloudHubService.Storage.PageOne);
            cloudHubService.Storage.SetPage(new CloudHubRecordingOnDemandModeFavoritePage(cloudHubService.Storage.FavoritePageCloudHubCache));
            UpdateFloatViewport(cloudHubService);
            RefreshPage(cloudHubService, cloudHubService.Storage.PageTwo);
        }

        public override void PressContextButton(ICloudHubService cloudHubService, uint index, bool pressed)
        {
            // True only for index 4. That button first returns to Activity mode, and then the base
            // handler runs for every index.
            if (index > 3 && index < 5)
            {
                cloudHubService.ModeFactory.SwitchMode(CloudHubMode.Activity);
            }

            base.PressContextButton(cloudHubService, index, pressed);
        }

        /// <summary>
        /// Switching triggers this mode's OnUnloading and Activity's OnLoaded before the base
        /// handler runs on this instance.
        /// </summary>
        public override void PressHoldButton(ICloudHubService cloudHubService, bool pressed)
        {
            cloudHubService.ModeFactory.SwitchMode(CloudHubMode.Activity);
            base.PressHoldButton(cloudHubService, pressed);
        }

        public override void PressReleaseButton(ICloudHubService cloudHubService, bool pressed)
        {
            cloudHubService.ModeFactory.SwitchMode(CloudHubMode.Activity);
            base.PressReleaseButton(cloudHubService, pressed);
        }

        public override void PressVolumeDownButton(ICloudHubService cloudHubService, bool pressed)
        {
            cloudHubService.ModeFactory.SwitchMode(CloudHubMode.Activity);
            base.PressVolumeDownButton(cloudHubService, pressed);
        }

        public override void PressVolumeUpButton(ICloudHubService cloudHubService, bool pressed)
        {
            cloudHubService.ModeFactory.SwitchMode(CloudHubMode.Activity);
            base.PressVolumeUpButton(cloudHubService, pressed);
        }

        public override void PressDeviceButton(ICloudHubService cloudHubService, uint index, bool pressed)
        {
            cloudHubService.ModeFactory.SwitchMode(CloudHubMode.Activity);
            base.PressDeviceButton(cloudHubService, index, pressed);
        }
    }
}
