/*
 * Implements the CloudHub history mode, in which the secondary screen shows a page of call history
 * while the button page on page one keeps updating. OnLoaded installs a history page built from
 * the stored history cache and page index. When a page one cache exists, it also resets the
 * unseen-call count and refreshes the float viewport and PageTwo. Call-well updates and the hold,
 * release, volume and device buttons first switch the mode factory to call mode, then run the base
 * handling. The UpdatePages overloads store the incoming caches in Storage and rebuild the pages.
 */
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Contracts;
using DrameNix.Common.DialPadState.CloudHub.Packet;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    public class CloudHubHistoryMode : CloudHubActivityMode
    {
        public CloudHubHistoryMode(ILogService logService) :
            base(logService)
        {
        }

        public override CloudHubMode Mode => CloudHubMode.History;
        
        /// <summary>
        /// Nothing happens when no history cache is stored. When a history cache exists but page
        /// one has none, the history page is set, but the unseen count is not reset and nothing is
        /// refreshed.
        /// </summary>
        public override void OnLoaded(ICloudHubService cloudHubService)
        {
            //// Load History page
            if (cloudHubService.Storage.HistoryPageCloudHubCache != null)
            {
                cloudHubService.Storage.SetPage(new CloudHubHistoryModeHistoryPage(cloudHubService.Storage.HistoryPageCloudHubCache, cloudHubService.Storage.HistoryModeCurrentPageIndex));

                if (cloudHubService.Storage.PageOneCache != null)
                {
                    cloudHubService.ResetUnseenCallHistoryCount();
                    UpdateFloatViewport(cloudHubService);
                    RefreshPage(cloudHubService, cloudHubService.Storage.PageTwo);
                }
            }
        }

        public override void OnUnloading(ICloudHubService cloudHubService)
        {
        }

        public override void UpdateCallWell(ICloudHubService cloudHubService, ICloudHubCallWell matchedCallWell)
        {
            //// When page is changed, switch to the call mode.
            //// This will close history mode if the active calls/updates causes a refresh						
            cloudHubService.ModeFactory.SwitchMode(CloudHubMode.Call);

            // The base call runs on this history-mode object after the switch, not on the call
            // mode that is now current.
            base.UpdateCallWell(cloudHubService, matchedCallWell);
        }

        public override void UpdatePages(ICloudHubService cloudHubService, IPageCloudHubCache pageOne, bool disableModeChange = false)
        {
            // This overload replaces only page one: it stores the cache, rebuilds the button page,
            // and refreshes PageOne and the float viewport, leaving the history page as it was.
            cloudHubService.Storage.PageOneCache = pageOne;
            cloudHubService.Storage.SetPage(new CloudHubActivityModeButtonPage(cloudHubService.Storage.PageOneCache));
            RefreshPage(cloudHubService, cloudHubService.Storage.PageOne);

            //// Update float screen
            UpdateFloatViewport(cloudHubService);
        }

        public override void UpdatePages(ICloudHubService cloudHubService,
            System.Collections.Generic.IList<IPageCloudHubCache> pages,
            IPageCloudHubCache pageOne,
            IPageCloudHubCache favoritePageCloudHubCache)
        {
            cloudHubService.Storage.Pages = pages;
            cloudHubService.Storage.PageOneCache = pageOne;
            // The cast throws InvalidCastException when the cache is not an
            // IFavoritePageCloudHubCache, and a null cache passes through as null.
            cloudHubService.Storage.FavoritePageCloudHubCache = (IFavoritePageCloudHubCache)favoritePageCloudHubCache;
            // The page count is the number of pages divided by 16 and rounded up. Example: 33
            // pages give Ceiling(2.0625) = 3, 32 give 2, and an empty list gives 0.
            cloudHubService.Storage.GoToPageMaxNumberOfPages = (int)System.Math.Ceiling(pages.Count / 16d);

            cloudHubService.Storage.SetPage(new CloudHubActivityModeButtonPage(cloudHubService.Storage.PageOneCache));
            RefreshPage(cloudHubService, cloudHubService.Storage.PageOne);

            //// Load History page
            cloudHubService.Storage.SetPage(new CloudHubHistoryModeHistoryPage(cloudHubService.Storage.HistoryPageCloudHubCache, cloudHubService.Storage.HistoryModeCurrentPageIndex));

            //// Update float screen
            UpdateFloatViewport(cloudHubService);
            // The history page is rebuilt from the same stored cache and page index, so updating
            // the button pages keeps the user on the same history page, which is then refreshed
            // last.
            RefreshPage(cloudHubService, cloudHubService.Storage.PageTwo);
        }

        public override void PressHoldButton(ICloudHubService cloudHubService, bool pressed)
        {
            // The mode is switched and the new current mode refreshes every screen before the base
            // handler runs on this object. The release, volume and device handlers below follow
            // the same order.
            cloudHubService.ModeFactory.SwitchMode(CloudHubMode.Call);
            cloudHubService.ModeFactory.CurrentMode.RefreshAll(cloudHubService);

            base.PressHoldButton(cloudHubService, pressed);
        }

        public override void PressReleaseButton(ICloudHubService cloudHubService, bool pressed)
        {
            cloudHubService.ModeFactory.SwitchMode(CloudHubMode.Call);
            cloudHubService.ModeFactory.CurrentMode.RefreshAll(cloudHubService);
            base.PressReleaseButton(cloudHubService, pressed);
        }

        public override void PressVolumeDownButton(ICloudHubService cloudHubService, bool pressed)
        {
            cloudHubService.ModeFactory.SwitchMode(CloudHubMode.Call);
            cloudHubService.ModeFactory.CurrentMode.RefreshAll(cloudHubService);
            base.PressVolumeDownButton(cloudHubService, pressed);
        }

        public override void PressVolumeUpButton(ICloudHubService cloudHubService, bool pressed)
        {
            cloudHubService.ModeFactory.SwitchMode(CloudHubMode.Call);
            cloudHubService.ModeFactory.CurrentMode.RefreshAll(cloudHubService);
            base.PressVolumeUpButton(cloudHubService, pressed);
        }

        public override void PressDeviceButton(ICloudHubService cloudHubService, uint index, bool pressed)
        {
            cloudHubService.ModeFactory.SwitchMode(CloudHubMode.Call);
            cloudHubService.ModeFactory.CurrentMode.RefreshAll(cloudHubService);
            base.PressDeviceButton(cloudHubService, index, pressed);
        }

        /// <summary>
        /// Only PageTwo, which holds the history page, is redrawn.
        /// </summary>
        public override void RefreshHistory(ICloudHubService cloudHubService)
        {
            RefreshPage(cloudHubService, cloudHubService.Storage.PageTwo);
        }
    }
}
