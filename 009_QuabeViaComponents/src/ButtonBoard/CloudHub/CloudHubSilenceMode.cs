/*
 * Silence mode of the button board, built on the activity mode: on load it rebuilds page one and
 * the favorite page from their caches using the silence-mode page classes and sets the Hold
 * function key active until the mode unloads. Hold, release, volume and device presses, and
 * context button 4, first ask the mode factory to switch back to Ready and then run the base
 * activity-mode handling. Presses on page-one and favorite buttons are handled by the silence-mode
 * page classes, which toggle silence on volume-controllable items and also return to Ready.
 */
using MineTra.Contracts;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.FunctionKeys;
using DrameNix.Contracts;
using System;
using System.Collections.Generic;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    public class CloudHubSilenceMode : CloudHubActivityMode
    {
        public CloudHubSilenceMode(ILogService logService)
            : base(logService)
        {
        }

        public override CloudHubMode Mode
        {
            get { return CloudHubMode.SilenceMode; }
        }


        /// <summary>
        /// Each page is rebuilt only if its cache exists; the float viewport update and the
        /// page-two refresh also need page one's cache to be present.
        /// </summary>
        public override void OnLoaded(ICloudHubService cloudHubService)
        {
            if (cloudHubService.Storage.PageOneCache != null)
            {
                cloudHubService.Storage.SetPage(new CloudHubSilenceModeButtonPage(cloudHubService.Storage.PageOneCache));
                this.RefreshPage(cloudHubService, cloudHubService.Storage.PageOne);
            }
            if (cloudHubService.Storage.FavoritePageCloudHubCache != null)
            {
                cloudHubService.Storage.SetPage(new CloudHubSilenceModeFavoritePage(cloudHubService.Storage.FavoritePageCloudHubCache));
                if (cloudHubService.Storage.PageOneCache != null)
                {
                    UpdateFloatViewport(cloudHubService);
                    this.RefreshPage(cloudHubService, cloudHubService.Storage.PageTwo);
                }
            }
            // Hold stays active while this mode is loaded and is set inactive in OnUnloading.
            cloudHubService.FunctionKeyService.UpdateFunctionKeyState(MappedFunctionKey.Hold, FunctionState.Active);
        }

        public override void OnUnloading(ICloudHubService cloudHubService)
        {
            cloudHubService.FunctionKeyService.UpdateFunctionKeyState(MappedFunctionKey.Hold, FunctionState.Inactive);
        }

        /// <summary>
        /// Replaces only page one's cache and page, then redraws it and updates the float viewport;
        /// disableModeChange is not read here.
        /// </summary>
        public override void UpdatePages(ICloudHubService cloudHubService, IPageCloudHubCache pageOne, bool disableModeChange = false)
        {
            cloudHubService.Storage.PageOneCache = pageOne;
            cloudHubService.Storage.SetPage(new CloudHubSilenceModeButtonPage(cloudHubService.Storage.PageOneCache));
            this.RefreshPage(cloudHubService, cloudHubService.Storage.PageOne);
            this.UpdateFloatViewport(cloudHubService);
        }

        public override void UpdatePages(ICloudHubService cloudHubService, IList<IPageCloudHubCache> pages, IPageCloudHubCache pageOne, IPageCloudHubCache favoritePageCloudHubCache)
        {
            cloudHubService.Storage.Pages = pages;
            cloudHubService.Storage.PageOneCache = pageOne;
            // The cast requires the given cache to be an IFavoritePageCloudHubCache; any other
            // type throws InvalidCastException.
            cloudHubService.Storage.FavoritePageCloudHubCache = (IFavoritePageCloudHubCache)favoritePageCloudHubCache;
            // Go-to page count at 16 pages per screen, rounded up: 17 pages gives ceil(17/16) = 2,
            // an empty list gives 0.
            cloudHubService.Storage.GoToPageMaxNumberOfPages = (int)(Math.Ceiling(pages.Count / (double)16));
            // Page one is set and refreshed first, then the favorite page is set, and the float
            // viewport is updated before page two is refreshed, the same order OnLoaded uses.
            cloudHubService.Storage.SetPage(new CloudHubSilenceModeButtonPage(cloudHubService.Storage.PageOneCache));
            this.RefreshPage(cloudHubService, cloudHubService.Storage.PageOne);
            cloudHubService.Storage.SetPage(new CloudHubSilenceModeFavoritePage(cloudHubService.Storage.FavoritePageCloudHubCache));
            this.UpdateFloatViewport(cloudHubService);
            this.RefreshPage(cloudHubService, cloudHubService.Storage.PageTwo);
        }

        public override void PressContextButton(ICloudHubService cloudHubService, uint index, bool pressed)
        {
            // For an unsigned index only 4 satisfies 3 < index < 5, so only context button 4
            // leaves silence mode; every context press still reaches the base handler.
            if (index > 3 && index < 5)
            {
                cloudHubService.ModeFactory.SwitchMode(CloudHubMode.Ready);                
            }
            base.PressContextButton(cloudHubService, index, pressed);
        }

        public override void PressHoldButton(ICloudHubService cloudHubService, bool pressed)
        {
            // The switch to Ready is requested before the base handler runs; the release, volume
            // and device handlers below follow the same order.
            cloudHubService.ModeFactory.SwitchMode(CloudHubMode.Ready);
            base.PressHoldButton(cloudHubService, pressed);
        }

        public override void PressReleaseButton(ICloudHubService cloudHubService, bool pressed)
        {
            cloudHubService.ModeFactory.SwitchMode(CloudHubMode.Ready);
            base.PressReleaseButton(cloudHubService, pressed);
        }

        public override void PressVolumeDownButton(ICloudHubService cloudHubService, bool pressed)
        {
            cloudHubService.ModeFactory.SwitchMode(CloudHubMode.Ready);
            base.PressVolumeDownButton(cloudHubService, pressed);
        }

        public override void PressVolumeUpButton(ICloudHubService cloudHubService, bool pressed)
        {
            cloudHubService.ModeFactory.SwitchMode(CloudHubMode.Ready);
            base.PressVolumeUpButton(cloudHubService, pressed);
        }

        public override void PressDeviceButton(ICloudHubService cloudHubService, uint index, bool pressed)
        {
            cloudHubService.ModeFactory.SwitchMode(CloudHubMode.Ready);
            base.PressDeviceButton(cloudHubService, index, pressed);
        }
    }
}
