using System;
using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Modes;
using C9CloudHub.Contracts.Services;
using C9CloudHub.Elements.Page;
using C9Logging.Contracts;
using DrameNix.Common.FunctionKeys;

namespace C9CloudHub.Modes
{
    /// <summary>
    /// Recording on Demand mode for CloudHub.
    /// This mode extends the standard Activity Mode with recording-specific pages
    /// and turns the RecordingOnDemand function key on while active.
    /// </summary>
    public class CloudHubRecordingOnDemandMode : CloudHubActivityMode
    {
        /// <summary>
        /// Initializes a new instance of the CloudHubRecordingOnDemandMode.
        /// </summary>
        /// <param name="logService">The logging service for diagnostic output.</param>
        public CloudHubRecordingOnDemandMode(ILogService logService) : base(logService)
        {
        }

        /// <summary>
        /// Gets the mode identifier for this CloudHub mode.
        /// </summary>
        public override CloudHubMode Mode => CloudHubMode.RecordingOnDemand;

        /// <summary>
        /// Called when this mode is loaded/activated.
        /// Sets up the Recording on Demand button page and refreshes the displays.
        /// Also sets the RecordingOnDemand function key state to On.
        /// </summary>
        /// <param name="cloudHubService">The CloudHub service instance.</param>
        public override void OnLoaded(ICloudHubService cloudHubService)
        {
            // This is an override of Activity Mode
            if (cloudHubService.Storage.PageOneCache != null)
            {
                // Page one is rebuilt only when a cache exists; with no cache the mode still
                // lights its function key but draws nothing.
                cloudHubService.Storage.SetPage(new CloudHubRecordingOnDemandModeButtonPage(cloudHubService.Storage.PageOneCache));
                RefreshPage(cloudHubService, cloudHubService.Storage.PageOne);
            }
            
            // The favorite page is always set when cached, but its viewport and refresh run only
            // when page one is cached as well.
            if(cloudHubService.Storage.FavoritePageCloudHubCache != null)
            {
                cloudHubService.Storage.SetPage(new CloudHubRecordingOnDemandModeFavoritePage(cloudHubService.Storage.FavoritePageCloudHubCache));
                if (cloudHubService.Storage.PageOneCache != null)
                {
                    UpdateFloatViewport(cloudHubService);
                    RefreshPage(cloudHubService, cloudHubService.Storage.PageTwo);
                }
            }

            // Set the Recording on Demand mode function key state to On
            cloudHubService.FunctionKeyService.UpdateFunctionKeyState(MappedFunctionKey.RecordingOnDemand, FunctionState.On);
        }
        
        /// <summary>
        /// Called when this mode is being unloaded/deactivated.
        /// Sets the RecordingOnDemand function key state to Off.
        /// </summary>
        /// <param name="cloudHubService">The CloudHub service instance.</param>
        public override void OnUnloading(ICloudHubService cloudHubService)
        {
            // Set the Recording on Demand mode function key state to Off
            cloudHubService.FunctionKeyService.UpdateFunctionKeyState(MappedFunctionKey.RecordingOnDemand, FunctionState.Off);
        }

        /// <summary>
        /// Updates pages for Recording on Demand mode (single page scenario).
        /// </summary>
        /// <param name="cloudHubService">The CloudHub service instance.</param>
        /// <param name="pageOne">The first page cache to display.</param> 
        /// <param name="disableModeChange">Whether to disable mode changes.</param>
        public override void UpdatePages(ICloudHubService cloudHubService, IPageCloudHubCache pageOne, bool disableModeChange = false)
        {
            // The cache is stored first, so the new button page and any later OnLoaded are built
            // from this page.
            cloudHubService.Storage.PageOneCache = pageOne;   
             
            cloudHubService.Storage.SetPage(new CloudHubRecordingOnDemandModeButtonPage(cloudHubService.Storage.PageOneCache));
            RefreshPage(cloudHubService, cloudHubService.Storage.PageOne);
            // The float viewport is updated here even though no favorite page is set in this
            // overload.
            UpdateFloatViewport(cloudHubService);
        }

        /// <summary>
        /// Updates pages for Recording on Demand mode (multi-page with favorites scenario).
        /// </summary>
        /// <param name="cloudHubService">The CloudHub service instance.</param>
        /// <param name="pages">The collection of page caches.</param>
        /// <param name="pageOne">The first page cache to display.</param>
        /// <param name="favoritePageCloudHubCache">The favorite page cache to display.</param>
        public override void UpdatePages(ICloudHubService cloudHubService, System.Collections.Generic.IList<IPageCloudHubCache> pages, IPageCloudHubCache pageOne, IPageCloudHubCache favoritePageCloudHubCache)
        {
            // Pages, page one and favorites are stored together so later mode loads rebuild from
            // the same set.
            cloudHubService.Storage.Pages = pages;
            cloudHubService.Storage.PageOneCache = pageOne;
            // The cast throws InvalidCastException if the favorite cache does not implement
            // IFavoritePageCloudHubCache.
            cloudHubService.Storage.FavoritePageCloudHubCache = (IFavoritePageCloudHubCache) favoritePageCloudHubCache;  
            
            // Sixteen entries per go-to page, rounded up: 33 pages give 3, 32 give 2, and an empty
            // list gives 0.
            cloudHubService.Storage.GoToPageMaxNumberOfPages = (int)System.Math.Ceiling(pages.Count / 16.0);
            
            cloudHubService.Storage.SetPage(new CloudHubRecordingOnDemandModeButtonPage(cloudHubService.Storage.PageOneCache));
            RefreshPage(cloudHubService, cloudHubService.Storage.PageOne);

            // The favorite page is set before the viewport update and the refresh of PageTwo,
            // which are meant to use it.
            cloudHubService.Storage.SetPage(new CloudHubRecordingOnDemandModeFavoritePage(cloudHubService.Storage.FavoritePageCloudHubCache));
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
            // For an unsigned index this holds only for index 4; only that context button leaves
            // the mode before the base handler runs.
            if(index > 3 && index < 5)
                cloudHubService.ModeFactory.SwitchMode(CloudHubMode.Activity);
            
            // The base handler runs for every index, after any switch has already unloaded this
            // mode.
            base.PressContextButton(cloudHubService, index, pressed);
        }

        /// <summary>
        /// Handles hold button presses with mode switching.
        /// </summary>
        /// <param name="cloudHubService">The CloudHub service instance.</param>
        /// <param name="pressed">Whether the button is pressed.</param>
        public override void PressHoldButton(ICloudHubService cloudHubService, bool pressed)
        {   
            // Any hold press leaves this mode first, so the key is turned off before Activity mode
            // handles the press.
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
            // Release, volume and device presses leave the mode in the same way before the base
            // handler runs.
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
