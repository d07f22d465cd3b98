using C9CloudHub.Contracts.Elements.Buttons;
using C9CloudHub.Contracts.Elements.CallWells;
using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Modes;
using C9CloudHub.Contracts.Services;
using C9CloudHub.Elements.Buttons;
using DrameNix.Common.DialPadState;
using System;
using System.Collections.Generic;

namespace C9CloudHub.Elements.Page
{
    /// <summary>
    /// Favorite-pad page for recording mode. Row 7 is the call well, so pad indexes 7 and 15 are
    /// the call well's left and right buttons, not favorite items.
    /// </summary>
    public class CloudHubRecordingOnDemandModeFavoritePage : CloudHubActivityModeFavoritePage
    {
        public CloudHubRecordingOnDemandModeFavoritePage(IFavoritePageCloudHubCache favoritePageCloudHubCache)
            : base(favoritePageCloudHubCache)
        {
            // The last row is a call-well row, so only rows 0 to 6 show favorite items.
            Rows = new List<ICloudHubPageRow>
            {
                new CloudHubRecordingOnDemandModeFavoritePageRow(favoritePageCloudHubCache, 0),
                new CloudHubRecordingOnDemandModeFavoritePageRow(favoritePageCloudHubCache, 1),
                new CloudHubRecordingOnDemandModeFavoritePageRow(favoritePageCloudHubCache, 2),
                new CloudHubRecordingOnDemandModeFavoritePageRow(favoritePageCloudHubCache, 3),
                new CloudHubRecordingOnDemandModeFavoritePageRow(favoritePageCloudHubCache, 4),
                new CloudHubRecordingOnDemandModeFavoritePageRow(favoritePageCloudHubCache, 5),
                new CloudHubRecordingOnDemandModeFavoritePageRow(favoritePageCloudHubCache, 6),
                new CloudHubActivityModeCallWellPageRow(7)
            };
        }

        public override PageMode PageMode => PageMode.CloudHubRecordingOnDemandPage;

        public override void ButtonPressed(ICloudHubService cloudHubService, int index, bool pressed)
        {
            // Was the call well pressed?
            if (index == 7 || index == 15)
            {
                base.ButtonPressed(cloudHubService, index, pressed);
            }

            // Otherwise it was a button.
            else
            {
                // We have special left/right call well buttons that cause the index to exceed the range of the button pad.
                // If that's the case, then we need to decrement the button pad index.
                var itemIndex = index > 7 ? index - 1 : index;

                // Grab the item out of the list; past its end there is none.
                var favoriteItems = cloudHubService.Storage.FavoritePageCloudHubCache.Items;
                var item = itemIndex < favoriteItems.Count ? favoriteItems[itemIndex] : null;

                // Do nothing if it's a blank button.
                if (item == BlankDialPadItem.Instance)
                {
                    // A blank button returns before the mode check below, so the mode stays
                    // unchanged.
                    return;
                }

                // Either:
                // 1 - The item is recordable. Trigger a call recording up.
                // 2 - Not recordable, do the underlying stuff.
                if (item is IRecordingOnDemandAware rod && rod.CanToggleRecordingOnDemand())
                {
                    // Recording is toggled on the dispatcher, and only on the down press.
                    cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (pressed)
                            {
                                rod.ToggleRecording(ToggleRecordingFrom.Cloudhub, true);
                            }
                        }));
                }
                else
                {
                    base.ButtonPressed(cloudHubService, index, pressed);
                }
            }

            // If we are not in the middle of a call, drop the mode.
            if (index != 7 || cloudHubService.ModeFactory.CurrentMode.Mode != CloudHubMode.SplitMode)
            {
                cloudHubService.ModeFactory.SwitchMode(CloudHubMode.InitialMode);
            }
        }
    }


    public class CloudHubRecordingOnDemandModeFavoritePageRow : CloudHubActivityModeFavoritePageRow
    {
        public CloudHubRecordingOnDemandModeFavoritePageRow(IFavoritePageCloudHubCache favoritePageCloudHubCache, int rowIndex)
            : base(favoritePageCloudHubCache, rowIndex)
        {
        }

        /// <inheritdoc />
        protected override object GetPacket(ICloudHubService cloudHubService, IDialPadItem item, int index)
        {
            // Logic is: Find out if whatever this item is can have its recording toggled and highlight it.
            if (item == null || item == BlankDialPadItem.Instance)
            {
                // A blank or null slot on the favorite pad uses the float blank packet. An item
                // missing from the lookup uses the regular blank packet.
                return BlankCloudHubButtonCache.Instance.ToFloatCloudHubPacket(cloudHubService, index);
            }
            else if (cloudHubService.Storage.ButtonLookUp.TryGetValue(item, out var cacheItem))
            {
                if (item is IRecordingOnDemandAware rod && rod.CanToggleRecordingOnDemand())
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
