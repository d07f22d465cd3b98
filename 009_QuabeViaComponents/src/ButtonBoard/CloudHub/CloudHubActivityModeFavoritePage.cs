/*
 * Shows the favourites cache on the right screen in activity mode as seven rows of favourite items
 * plus a callwell row at index 7. Physical buttons 7 and 15 are the callwell's left and right
 * presses. The other fourteen buttons map onto the 14 item list indexes by closing the gap after
 * button 7. A press either joins a pending conference or presses the item as hardware, and a
 * dynamic item whose press succeeds is recorded once in ForcedActivities. Items outside the
 * favourite definitions count as valid for activity.
 */
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    public class CloudHubActivityModeFavoritePage : CloudHubPageBase
    {
        #region Variables

        private readonly IFavoritePageCloudHubCache _favoritePageCloudHubCache;

        #endregion

        #region Constructor
        public CloudHubActivityModeFavoritePage(IFavoritePageCloudHubCache favoritePageCloudHubCache)
        {
            _favoritePageCloudHubCache = favoritePageCloudHubCache;
            // Base
            Title = ((IPageCloudHubCache)_favoritePageCloudHubCache).DisplayName.ToUpperInvariant();
            Items = ((IPageCloudHubCache)_favoritePageCloudHubCache).Items;
            // Rows
            Rows = new List<ICloudHubPageRow>()

            {
            new CloudHubActivityModeFavoritePageRow(favoritePageCloudHubCache, 0),
            new CloudHubActivityModeFavoritePageRow(favoritePageCloudHubCache, 1),
            new CloudHubActivityModeFavoritePageRow(favoritePageCloudHubCache, 2),
            new CloudHubActivityModeFavoritePageRow(favoritePageCloudHubCache, 3),
            new CloudHubActivityModeFavoritePageRow(favoritePageCloudHubCache, 4),
            new CloudHubActivityModeFavoritePageRow(favoritePageCloudHubCache, 5),
            new CloudHubActivityModeFavoritePageRow(favoritePageCloudHubCache, 6),
            new CloudHubActivityModeCallWellPageRow(7)
            };
        }
        #endregion

        #region Properties
        public override PageMode PageMode
        {
            get { return PageMode.FavoritesActivityMode; }
        }

        public override VirtualDevice TargetScreen
        {
            get { return VirtualDevice.RightScreen; }
        }

        public override int MaxItemsToDisplay
        {
            // 14 buttons + 2 callwells
            get { return 14; }
        }

        public override IDialPadItem GetItemAtIndex(int index)
        {
            // Indexes above 7 shift down by one, so index 8 reads item 7 and index 14 reads item
            // 13. An index past the end gives null rather than throwing.
            if (index > 7)
            {
                index--;
            }
            if (index < Items.Count())
            {
                return Items.ElementAt(index);
            }
            return null;
        }

        public override void ButtonPressed(ICloudHubService cloudHubService, int index, bool pressed)
        {
            // Buttons 7 and 15 never reach the item list; both go to the current callwell.
            if (index == 7)
            {
                cloudHubService.Storage.GetCurrentCallWell().CloudHubLeftCallWellPress(cloudHubService, pressed);
                return;
            }

            if (index == 15)
            {
                cloudHubService.Storage.GetCurrentCallWell().CloudHubRightCallWellPress(cloudHubService, pressed);
                return;
            }

            // Same shift as GetItemAtIndex: button 8 reads item 7, and button 14 reads item 13.
            if (index > 7)
                index--;

            var dialPadItem = cloudHubService.Storage.FavoritePageCloudHubCache.Items[index];

            // Null and blank slots ignore both press and release.
            if (dialPadItem == null || dialPadItem == BlankDialPadItem.Instance)
                return;

            if (dialPadItem is IConferencable conferencable && cloudHubService.Storage.GetCallwellToCompleteConferenceWith() != null)
            {
                conferencable.CloudHubButtonJoinConference(pressed, HardwareType.CloudHub, dialPadItem.IsLatching, null, true);
            }
            else if (dialPadItem is IHardwareButtonPressAware dialPadItemAware)
            {
                // An item is dynamic when it is in the storage's favourites items but absent from
                // that cache's definition items.
                bool isDynamic = !cloudHubService.Storage.FavoritePageCloudHubCache.DefinitionItems.Contains(dialPadItem);
                bool refresh = dialPadItemAware.HardwarePress(pressed, HardwareType.CloudHub, dialPadItem.IsLatching, null, true) && isDynamic;
                if (refresh)
                {
                    // The Contains check keeps ForcedActivities free of duplicates across repeated
                    // presses.
                    if (!cloudHubService.Storage.ForcedActivities.Contains(dialPadItem))
                    {
                        cloudHubService.Storage.ForcedActivities.Add((IActivityDialPadItem)dialPadItem);
                    }
                }
            }
        }

        public override bool IsValidForActivity(ICloudHubService cloudHubService, IDialPadItem item)
        {
            return _favoritePageCloudHubCache.DefinitionItems.Contains(item) == false;
        }

        /// <summary>
        /// Always reports success and, unlike the button page, does not refresh the title.
        /// </summary>
        public override bool Sync(ICloudHubService cloudHubService)
        {
            return true;
        }

        #endregion
    }
}
