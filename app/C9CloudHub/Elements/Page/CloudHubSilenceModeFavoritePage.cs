using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Elements;
using C9CloudHub.Contracts.Elements.Buttons;
using C9CloudHub.Contracts.Elements.CallWells;
using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Modes;
using C9CloudHub.Contracts.Services;
using C9CloudHub.Elements.Buttons;
using DrameNix.Common.DialPadState;
using System;
using System.Collections.Generic;
using System.Linq;

namespace C9CloudHub.Elements.Page
{
    /// <summary>
    /// Favorite-pad page for silence mode. Row 7 is the call well, whose left and right buttons are
    /// indexes 7 and 15.
    /// </summary>
    public class CloudHubSilenceModeFavoritePage : CloudHubPageBase
    {
        private readonly IFavoritePageCloudHubCache _favoritePageCloudHubCache;

        public CloudHubSilenceModeFavoritePage(IFavoritePageCloudHubCache favoritePageCloudHubCache)
        {
            _favoritePageCloudHubCache = favoritePageCloudHubCache;
            Title = _favoritePageCloudHubCache.DisplayName.ToUpperInvariant();
            Items = _favoritePageCloudHubCache.Items;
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

        public override PageMode PageMode => PageMode.CloudHubSilencePage;

        public override VirtualDevice TargetScreen => VirtualDevice.DisplayTwo;

        /// <summary>
        /// 14 item slots: 16 pad buttons minus the two call-well buttons.
        /// </summary>
        public override int MaxItemsToDisplay => 14;

        /// <inheritdoc />
        public override IDialPadItem GetItemAtIndex(int index)
        {
            // We have special left/right call well buttons that cause the index to exceed the range of the button pad.
            // If that's the case, then we need to decrement the button pad index.
            if (index > 7)
            {
                index--;
            }

            // Past the end of Items this returns null, which rows render as blank.
            return index < Items.Count() ? Items.ElementAt(index) : null;
        }

        /// <inheritdoc />
        public override void ButtonPressed(ICloudHubService cloudHubService, int index, bool pressed)
        {
            // Was the call well pressed?
            if (index == 7)
            {
                // Call-well presses pass both the down and up states through to the current call
                // well.
                cloudHubService.Storage.GetCurrentCallWell().CloudHubLeftCallWellPress(cloudHubService, pressed);
            }
            else if (index == 15)
            {
                cloudHubService.Storage.GetCurrentCallWell().CloudHubRightCallWellPress(cloudHubService, pressed);
            }

            // Otherwise it was a button.
            else
            {
                // We have special left/right call well buttons that cause the index to exceed the range of the button pad.
                // If that's the case, then we need to decrement the button pad index.
                if (index > 7)
                {
                    // Same shift as GetItemAtIndex, so the pressed slot matches the rendered item.
                    index--;
                }

                // Grab the item out of the list; past its end there is none.
                var favoriteItems = cloudHubService.Storage.FavoritePageCloudHubCache.Items;
                var item = index < favoriteItems.Count ? favoriteItems[index] : null;

                if (item is IVolumeControl volumeControl)
                {
                    // Silence is toggled on the dispatcher, and only on the down press.
                    cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (pressed)
                            {
                                volumeControl.ToggleSilence();
                            }
                        }));
                }
            }

            // Every press, including call-well presses, returns to the initial mode.
            cloudHubService.ModeFactory.SwitchMode(CloudHubMode.InitialMode);
        }

        /// <inheritdoc />
        public override bool IsValidForActivity(ICloudHubService cloudHubService, IDialPadItem item)
        {
            // The check uses the definition items, in which float slots are blank. So items that
            // are only floated on the page are still valid for the activity.
            return !_favoritePageCloudHubCache.DefinitionItems.Contains(item);
        }

        /// <inheritdoc />
        public override bool Sync(ICloudHubService cloudHubService)
        {
            // Title is set once in the constructor and never refreshed here.
            return true;
        }
    }


    public class CloudHubSilenceModeFavoritePageRow : CloudHubActivityModeFavoritePageRow
    {
        public CloudHubSilenceModeFavoritePageRow(IFavoritePageCloudHubCache favoritePageCloudHubCache, int rowIndex)
            : base(favoritePageCloudHubCache, rowIndex)
        {
        }

        /// <inheritdoc />
        protected override object GetPacket(ICloudHubService cloudHubService, IDialPadItem item, int index)
        {
            // Logic is: Find out if whatever this item is has a volume control and highlight it.
            if (item == null || item == BlankDialPadItem.Instance)
            {
                return BlankCloudHubButtonCache.Instance.ToFloatCloudHubPacket(cloudHubService, index);
            }
            else if (cloudHubService.Storage.ButtonLookUp.TryGetValue(item, out var cacheItem))
            {
                if (item is IVolumeControl)
                {
                    return cacheItem.ToHighlightedPacket(cloudHubService, index);
                }

                return cacheItem.ToCloudHubPacket(cloudHubService, index);
            }
            else
            {
                return BlankCloudHubButtonCache.Instance.ToCloudHubPacket(cloudHubService, index);
            }
        }
    }
}
