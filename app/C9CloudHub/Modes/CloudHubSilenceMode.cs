using System;
using C9CloudHub.Contracts.Services;
using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Modes;
using C9CloudHub.Elements.Page;
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Contracts;

using C9Logging.Contracts;
using C9CloudHub.Contracts.Elements.Buttons;
using MineTra.Contracts;
using DrameNix.Common.FunctionKeys;

namespace C9CloudHub.Modes
{
    /// <summary>
    /// Silence mode for CloudHub.
    /// Extends Activity Mode with silence-specific pages.
    /// Integrates with function key service to indicate silence state.
    /// </summary>
    public class CloudHubSilenceMode : CloudHubActivityMode
    {
        /// <summary>
        /// Initializes a new instance of the CloudHubSilenceMode.
        /// </summary>
        /// <param name="logService">The logging service for diagnostic output.</param>
        public CloudHubSilenceMode(ILogService logService) : base(logService)
        {
        }

        /// <summary>
        /// Gets the mode identifier for this CloudHub mode.
        /// </summary>
        public override CloudHubMode Mode => CloudHubMode.Silence;

        /// <summary>
        /// Called when this mode is loaded/activated.
        /// Sets up the Silence button page and refreshes the displays.
        /// Also sets the Silence function key state to On.
        /// </summary>
        /// <param name="cloudHubService">The CloudHub service instance.</param>
        public override void OnLoaded(ICloudHubService cloudHubService)
        {
            // This is an override of Activity Mode
            if (cloudHubService.Storage.PageOneCache != null)
            {
                // Page one is rebuilt only when a cache exists; with no cache the mode still
                // lights the Silence key but draws nothing.
                cloudHubService.Storage.SetPage(new CloudHubSilenceModeButtonPage(cloudHubService.Storage.PageOneCache));
                RefreshPage(cloudHubService, cloudHubService.Storage.PageOne);
            }
            
            // The favorite page is set whenever it is cached, but the viewport and PageTwo refresh
            // also need page one cached.
            if(cloudHubService.Storage.FavoritePageCloudHubCache != null)
            {
                cloudHubService.Storage.SetPage(new CloudHubSilenceModeFavoritePage(cloudHubService.Storage.FavoritePageCloudHubCache));
                if (cloudHubService.Storage.PageOneCache != null)
                {
                    UpdateFloatViewport(cloudHubService);
                    RefreshPage(cloudHubService, cloudHubService.Storage.PageTwo);
                }
            }

            // Set the Silence mode function key state to On
            cloudHubService.FunctionKeyService.UpdateFunctionKeyState(MappedFunctionKey.SilenceMode, FunctionState.On);
        }
        
        /// <summary>
        /// Called when this mode is being unloaded/deactivated.
        /// Sets the Silence function key state to Off.
        /// </summary>
        /// <param name="cloudHubService">The CloudHub service instance.</param>
        public override void OnUnloading(ICloudHubService cloudHubService)
        {
            // Set the Silence mode function key state to Off
            cloudHubService.FunctionKeyService.UpdateFunctionKeyState(MappedFunctionKey.SilenceMode, FunctionState.Off);
        }

        /// <summary>
        /// Updates pages for Silence mode (single page scenario).
        /// </summary>
        /// <param name="cloudHubService">The CloudHub service instance.</param>
        /// <param name="pageOne">The first page cache to display.</param>
        /// <param name="disableModeChange">Whether to disable mode changes.</param>
        public override void UpdatePages(ICloudHubService cloudHubService, IPageCloudHubCache pageOne, bool disableModeChange = false)
        {
            // The cache is stored before the page is built, so later loads of any mode use this
            // page.
            cloudHubService.Storage.PageOneCache = pageOne;   
             
            cloudHubService.Storage.SetPage(new CloudHubSilenceModeButtonPage(cloudHubService.Storage.PageOneCache));
            RefreshPage(cloudHubService, cloudHubService.Storage.PageOne);
            UpdateFloatViewport(cloudHubService);
        }

        /// <summary>
        /// Updates pages for Silence mode (multi-page with favorites scenario).
        /// </summary>
        /// <param name="cloudHubService">The CloudHub service instance.</param>
        /// <param name="pages">The collection of page caches.</param>
        /// <param name="pageOne">The first page cache to display.</param>
        /// <param name="favoritePageCloudHubCache">The favorite page cache to display.</param>
        public override void UpdatePages(ICloudHubService cloudHubService, System.Collections.Generic.IList<IPageCloudHubCache> pages, IPageCloudHubCache pageOne, IPageCloudHubCache favoritePageCloudHubCache)
        {
            cloudHubService.Storage.Pages = pages;
            cloudHubService.Storage.PageOneCache = pageOne;
            // This cast throws if the favorite cache passed in is not an
            // IFavoritePageCloudHubCache.
            cloudHubService.Storage.FavoritePageCloudHubCache = (IFavoritePageCloudHubCache) favoritePageCloudHubCache;   
            
            // Sixteen entries per go-to page, rounded up: 17 pages give 2, an empty list gives 0.
            cloudHubService.Storage.GoToPageMaxNumberOfPages = (int)System.Math.Ceiling(pages.Count / 16.0);
            
            cloudHubService.Storage.SetPage(new CloudHubSilenceModeButtonPage(cloudHubService.Storage.PageOneCache));
            RefreshPage(cloudHubService, cloudHubService.Storage.PageOne);

            // The favorite page must be set before the viewport update and the PageTwo refresh.
            cloudHubService.Storage.SetPage(new CloudHubSilenceModeFavoritePage(cloudHubService.Storage.FavoritePageCloudHubCache));
            UpdateFloatViewport(cloudHubService);
            RefreshPage(cloudHubService, cloudHubService.Storage.PageTwo); 
        }

        /// <summary>
        /// Handles context button presses with mode switching for certain indices.
        /// </summary>
        /// <param name="cloudHubService">The CloudHub service instance.</param>
        /// <param name="index">The button index.</param>
        /// <param name="pressed">Whether the button is pressed.</param>
        public override void PressContextButton(ICloudHubService cloudHubService, uint index, bool pressed)
        {
            // Since index is unsigned, only index 4 switches back to Activity mode; every index
            // still reaches the base handler.
            if(index > 3 && index < 5)
                cloudHubService.ModeFactory.SwitchMode(CloudHubMode.Activity);
            
            base.PressContextButton(cloudHubService, index, pressed);
        }

        /// <summary>
        /// Handles hold button presses with mode switching.
        /// </summary>
        /// <param name="cloudHubService">The CloudHub service instance.</param>
        /// <param name="pressed">Whether the button is pressed.</param>
        public override void PressHoldButton(ICloudHubService cloudHubService, bool pressed)
        {   
            // Hold, release, volume and device presses all switch back to Activity first, turning
            // the Silence key off, then run the base handler.
            cloudHubService.ModeFactory.SwitchMode(CloudHubMode.Activity);
            base.PressHoldButton(cloudHubService, pressed);
        } 
        
        /// <summary>
        /// Handles release button presses with mode switching.
        /// </summary>
        /// <param name="cloudHubService">The CloudHub service instance.</param> 
        /// <param name="pressed">Whether the button is pressed.</param>
        public override void PressReleaseButton(ICloudHubService cloudHubService, bool pressed)
        {   
            cloudHubService.ModeFactory.SwitchMode(CloudHubMode.Activity);
            base.PressReleaseButton(cloudHubService, pressed);
        }

        /// <summary>
        /// Handles volume down button presses with mode switching.
        /// </summary>
        /// <param name="cloudHubService">The CloudHub service instance.</param> 
        /// <param name="pressed">Whether the button is pressed.</param>
        public override void PressVolumeDownButton(ICloudHubService cloudHubService, bool pressed)
        {   
            cloudHubService.ModeFactory.SwitchMode(CloudHubMode.Activity);
            base.PressVolumeDownButton(cloudHubService, pressed);
        }

        /// <summary>
        /// Handles volume up button presses with mode switching.
        /// </summary>
        /// <param name="cloudHubService">The CloudHub service instance.</param>
        /// <param name="pressed">Whether the button is pressed.</param>
        public override void PressVolumeUpButton(ICloudHubService cloudHubService, bool pressed)
        {   
            cloudHubService.ModeFactory.SwitchMode(CloudHubMode.Activity);
            base.PressVolumeUpButton(cloudHubService, pressed);
        }

        /// <summary>
        /// Handles device button presses with mode switching.
        /// </summary>
        /// <param name="cloudHubService">The CloudHub service instance.</param>
        /// <param name="index">The button index.</param>
        /// <param name="pressed">Whether the button is pressed.</param>
        public override void PressDeviceButton(ICloudHubService cloudHubService, uint index, bool pressed)
        {
            cloudHubService.ModeFactory.SwitchMode(CloudHubMode.Activity);
            base.PressDeviceButton(cloudHubService, index, pressed);
        }
    }
}
