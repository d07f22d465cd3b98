/*
 * Shows the favorites cache on display two, with seven rows of favorite pairs and a call well row
 * at index 7. Buttons 7 and 15 pass presses to the current call well's left and right ends. Every
 * other button index is shifted down by one above 7, so buttons 0 to 6 reach items 0 to 6 and
 * buttons 8 to 14 reach items 7 to 13. Presses are handled at once rather than queued on a
 * dispatcher.
 */
using DrameNix.Common.DialPadState;
using System;
using System.Collections.Generic;
using System.Linq;
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Services;
using C9CloudHub.Contracts.Elements.Pages;

namespace C9CloudHub.Elements.Page
{
    public class CloudHubActivityModeFavoritePage : CloudHubPageBase
    {
        // State
        private readonly IFavoritePageCloudHubCache _favoritePageCloudHubCache;

        public CloudHubActivityModeFavoritePage(IFavoritePageCloudHubCache favoritePageCloudHubCache)
        {
            _favoritePageCloudHubCache = favoritePageCloudHubCache;
            // The title is upper-cased once here, and Sync does not refresh it.
            Title = _favoritePageCloudHubCache.DisplayName.ToUpperInvariant();
            Items = _favoritePageCloudHubCache.Items;
            // These rows read the favorites cache directly instead of this page.
            Rows = new List<ICloudHubPageRow>()
            {
                new CloudHubActivityModeFavoritePageRow(favoritePageCloudHubCache, 0),
                new CloudHubActivityModeFavoritePageRow(favoritePageCloudHubCache, 1),
                new CloudHubActivityModeFavoritePageRow(favoritePageCloudHubCache, 2),
                new CloudHubActivityModeFavoritePageRow(favoritePageCloudHubCache, 3),
                new CloudHubActivityModeFavoritePageRow(favoritePageCloudHubCache, 4),
                new CloudHubActivityModeFavoritePageRow(favoritePageCloudHubCache, 5),
                new CloudHubActivityModeFavoritePageRow(favoritePageCloudHubCache, 6),
                new CloudHubActivityModeCallWellPageRow(7),
            };
        }
        public override PageMode PageMode
        {
            get
            {
                return PageMode.Favorites;
            }
        }
        public override VirtualDevice TargetScreen
        {
            get { return VirtualDevice.DisplayTwo; }
        }

        public override Int32 MaxItemsToDisplay
        {
            // The value is 14 because two of the sixteen buttons belong to the call well row.
            get { return 14; }
        }

        public override IDialPadItem GetItemAtIndex(Int32 index)
        {
            // For example, index 8 becomes item 7 and index 14 becomes item 13.
            if (index > 7)
            {
                index--;
            }
            // An index past the end gives null instead of throwing.
            if (index < Items.Count())
            {
                return Items.ElementAt(index);
            }
            else
            {
                return null;
            }
        }

        public override void ButtonPressed(ICloudHubService cloudHubService, Int32 index, Boolean pressed)
        {
            // With no current call well, the ?. call does nothing.
            if (index == 7)
            {
                cloudHubService.Storage.GetCurrentCallWell()?.CloudHubLeftCallWellPress(cloudHubService, pressed);
            }
            else if (index == 15)
            {
                cloudHubService.Storage.GetCurrentCallWell()?.CloudHubRightCallWellPress(cloudHubService, pressed);
            }
            else
            {
                // Same shift as GetItemAtIndex, but this reads the cache on storage, not this
                // page's Items; past its end there is no item.
                if (index > 7)
                {
                    index--;
                }
                var favoriteItems = cloudHubService.Storage.FavoritePageCloudHubCache.Items;
                IDialPadItem item = index < favoriteItems.Count ? favoriteItems[index] : null;
                if (item != null && item != BlankDialPadItem.Instance)
                {
                    if ((item is IConferencable conferencable) && cloudHubService.Storage.GetCallwellToCompleteConferenceWith() != null)
                    {
                        // The last argument is true here, while the button page passes false.
                        conferencable.CloudHubButtonJoinConference(pressed, HardwareType.CloudHub, item.IsLatching, null, true);
                    }
                    else if (item is IHardwareButtonPressAware hardwareButtonAware)
                    {
                        hardwareButtonAware.HardwarePress(pressed, HardwareType.CloudHub, item.IsLatching, null, true);
                    }
                }
            }
        }

        public override Boolean IsValidForActivity(ICloudHubService cloudHubService, IDialPadItem item)
        {
            // Validity is checked against DefinitionItems, not the displayed Items.
            return !_favoritePageCloudHubCache.DefinitionItems.Contains(item);
        }

        public override Boolean Sync(ICloudHubService cloudHubService)
        {
            // Sync does nothing and always reports success.
            return true;
        }
    }
}
