/*
 * Favorite-page view for silence mode on the call-well screen: rows 0 to 6 show favorite items and
 * row 7 is the call well. Presses on slots 7 and 15 go to the current call well's left and right
 * handlers. Other slots map to favorite items and toggle silence on volume-controllable ones, and
 * every press then switches the board back to Ready.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MineTra.Contracts;
using DrariRia.Dto;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Contracts;

namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    public class CloudHubSilenceModeFavoritePage : CloudHubPageBase
    {
        private readonly IFavoritePageCloudHubCache _favoritePageCloudHubCache;

        public CloudHubSilenceModeFavoritePage(IFavoritePageCloudHubCache favoritePageCloudHubCache)
        {
            _favoritePageCloudHubCache = favoritePageCloudHubCache;
            Title = _favoritePageCloudHubCache.DisplayName.ToUpperInvariant();
            Items = _favoritePageCloudHubCache.Items;
            // Seven favorite rows, then a call-well row at row index 7.
            Rows = new List<ICloudHubPageRow>
			{ 
				new CloudHubSilenceModeFavoritePageRow(favoritePageCloudHubCache, 0), 
				new CloudHubSilenceModeFavoritePageRow(favoritePageCloudHubCache, 1), 
				new CloudHubSilenceModeFavoritePageRow(favoritePageCloudHubCache, 2), 
				new CloudHubSilenceModeFavoritePageRow(favoritePageCloudHubCache, 3), 
				new CloudHubSilenceModeFavoritePageRow(favoritePageCloudHubCache, 4),
				new CloudHubSilenceModeFavoritePageRow(favoritePageCloudHubCache, 5), 
				new CloudHubSilenceModeFavoritePageRow(favoritePageCloudHubCache, 6), 
				new CloudHubActivityModeCallWellPageRow(7)
			};
        }

        public override PageMode PageMode
        {
            get { return PageMode.SilenceMode; }
        }

        public override VirtualDevice TargetScreen
        {
            get { return VirtualDevice.CallWell; }
        }
        public override int MaxItemsToDisplay
        {
            // 14 item slots, which matches 16 buttons minus the two call-well slots 7 and 15
            // handled in ButtonPressed.
            get { return 14; }
        }
        public override IDialPadItem GetItemAtIndex(int index)
        {
            // Indices above 7 shift down by one: index 8 reads item 7 and index 14 reads item 13.
            // Indices at or past the item count return null instead of throwing.
            if (index > 7)
            {
                index--;
            }
            if (index < Items.Count())
            {
                return Items.ElementAt(index);
            }
            else
            {
                return null;
            }
        }

        public override void ButtonPressed(ICloudHubService cloudHubService, int index, bool pressed)
        {
            if (index == 7)
            {
                var currentCallWell = cloudHubService.Storage.GetCurrentCallWell();
                currentCallWell.CloudHubLeftCallWellPress(cloudHubService, pressed);
            }
            else if (index == 15)
            {
                var currentCallWell = cloudHubService.Storage.GetCurrentCallWell();
                currentCallWell.CloudHubRightCallWellPress(cloudHubService, pressed);
            }
            else
            {
                // Same shift as GetItemAtIndex, so button 9 reads favorite item 8; index 15 never
                // gets here because it is handled above.
                if (index > 7)
                {
                    index--;
                }
                // Favorites are read from storage rather than from the cache passed to the
                // constructor; an index past their count gives null, so nothing is toggled.
                var favoriteItems = cloudHubService.Storage.FavoritePageCloudHubCache.Items;
                var item = index < favoriteItems.Count() ? favoriteItems[index] : null;
                var volumeControl = item as IVolumeControl;
                if (volumeControl != null)
                {
                    cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (pressed)
                        {
                            volumeControl.ToggleSilence();
                        }
                    }));
                }
            }
            // Runs after call-well presses too, so any press on this page leaves silence mode.
            cloudHubService.ModeFactory.SwitchMode(CloudHubMode.Ready);
        }

        public override bool IsValidForActivity(ICloudHubService cloudHubService, IDialPadItem item)
        {
            // Checks against the cache's definition items, not the displayed Items list.
            return !_favoritePageCloudHubCache.DefinitionItems.Contains(item);
        }

        /// <summary>
        /// Nothing to refresh; always reports success.
        /// </summary>
        public override bool Sync(ICloudHubService cloudHubService)
        {
            return true;
        }
    }
}
