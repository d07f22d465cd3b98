/*
 * Builds a silence-mode page of up to sixteen buttons. Items that expose volume control are
 * highlighted, and pressing one toggles its silence on the UI dispatcher. The page takes its title
 * and items from the page cache it is given. One set of previous, next and go-to navigators is
 * shared by every instance, and eight rows draw the buttons through GetPacket. Every press or
 * release, whatever the item, ends by switching the hub back to the initial mode, and Sync only
 * refreshes the title.
 */
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Elements;
using C9CloudHub.Contracts.Elements.Buttons;
using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Modes;
using C9CloudHub.Contracts.Services;
using C9CloudHub.Elements.Buttons;
using C9CloudHub.Navigators;
using DrameNix.Common.DialPadState;
using System;
using System.Collections.Generic;
using System.Linq;

namespace C9CloudHub.Elements.Page
{
    public class CloudHubSilenceModeButtonPage : CloudHubPageBase, ICloudHubNavigatorAware
    {
        /// <summary>
        /// Created once in the static constructor and returned by GenerateNavigators for every
        /// instance.
        /// </summary>
        private static readonly ICloudHubPageNavigators StaticNavigators;
        private readonly IPageCloudHubCache _page;

        static CloudHubSilenceModeButtonPage()
        {
            StaticNavigators = new CloudHubPageNavigators(
                CloudHubPagePreviousNavigator.Instance,
                CloudHubPageNextNavigator.Instance,
                CloudHubGoToNavigator.Instance);
        }

        public CloudHubSilenceModeButtonPage(IPageCloudHubCache pageCache)
        {
            _page = pageCache;
            // Upper-casing uses the invariant culture, so the title does not change with the
            // current locale.
            Title = _page.DisplayName.ToUpperInvariant();
            Items = pageCache.Items;
            Rows = new List<ICloudHubPageRow>
            {
                new CloudHubSilenceModeButtonPageRow(0, this),
                new CloudHubSilenceModeButtonPageRow(1, this),
                new CloudHubSilenceModeButtonPageRow(2, this),
                new CloudHubSilenceModeButtonPageRow(3, this),
                new CloudHubSilenceModeButtonPageRow(4, this),
                new CloudHubSilenceModeButtonPageRow(5, this),
                new CloudHubSilenceModeButtonPageRow(6, this),
                new CloudHubSilenceModeButtonPageRow(7, this)
            };
        }

        public override PageMode PageMode => PageMode.CloudHubSilencePage;

        public override VirtualDevice TargetScreen => VirtualDevice.DisplayOne;

        public override int MaxItemsToDisplay => 16;

        /// <inheritdoc />
        public override IDialPadItem GetItemAtIndex(int index)
        {
            // The index maps straight into Items, with no shift for call well buttons.
            return Items.ElementAt(index);
        }

        public override void ButtonPressed(ICloudHubService cloudHubService, int index, bool pressed)
        {
            var item = Items.ElementAt(index);

            if (item is IVolumeControl volumeControl)
            {
                // The silence toggle is queued on the dispatcher and runs only for a press; items
                // without volume control get no action.
                cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (pressed)
                        {
                            volumeControl.ToggleSilence();
                        }
                    }));
            }

            // This runs for both press and release and for every item, so any button event leaves
            // silence mode.
            cloudHubService.ModeFactory.SwitchMode(CloudHubMode.InitialMode);
        }

        public ICloudHubPageNavigators GenerateNavigators()
        {
            return StaticNavigators;
        }

        public override bool Sync(ICloudHubService cloudHubService)
        {
            // The title is re-read from the cache on each sync, picking up a renamed page; sync
            // always reports true.
            Title = _page.DisplayName.ToUpperInvariant();
            return true;
        }

        public override bool IsValidForActivity(ICloudHubService cloudHubService, IDialPadItem item)
        {
            // An item already shown on this page is not valid for the activity; any other item is.
            return !Items.Contains(item);
        }
    }


    public class CloudHubSilenceModeButtonPageRow : CloudHubActivityModeButtonPageRow
    {
        public CloudHubSilenceModeButtonPageRow(int rowIndex, ICloudHubPage cloudHubPage)
            : base(rowIndex, cloudHubPage)
        {
        }

        /// <inheritdoc />
        protected override object GetPacket(ICloudHubService cloudHubService, IDialPadItem item, int index)
        {
            // Logic is: Find out if whatever this item is has a volume control and highlight it.
            if (item == null || item == BlankDialPadItem.Instance)
            {
                return BlankCloudHubButtonCache.Instance.ToCloudHubPacket(cloudHubService, index);
            }
            else if (cloudHubService.Storage.ButtonLookUp.TryGetValue(item, out var cacheItem))
            {
                // Any item with volume control is highlighted, with no further check.
                if (item is IVolumeControl)
                {
                    return cacheItem.ToHighlightedPacket(cloudHubService, index);
                }

                return cacheItem.ToCloudHubPacket(cloudHubService, index);
            }
            else
            {
                // An item missing from ButtonLookUp is drawn blank, the same as a null or blank
                // item.
                return BlankCloudHubButtonCache.Instance.ToCloudHubPacket(cloudHubService, index);
            }
        }
    }
}
