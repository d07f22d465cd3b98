/*
 * Page-one view for silence mode on the desktop screen: it shows the cached page's items in eight
 * rows, up to 16 items, and turns a press on a volume-controllable item into a silence toggle
 * before sending the board back to Ready. Its rows draw items through
 * CloudHubSilenceModeButtonPageRow, which highlights volume-controllable items. All instances
 * share one navigator set for previous, next and go-to paging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MineTra.Contracts;
using DrariRia.Dto;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Contracts;
using QuabeVia.Components.ButtonBoard.CloudHub.Navigators;

namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    public class CloudHubSilenceModeButtonPage : CloudHubPageBase, ICloudHubNavigatorAware
    {
        /// <summary>
        /// Created once in the static constructor and returned by GenerateNavigators on every
        /// instance.
        /// </summary>
        private static readonly ICloudHubPageNavigators StaticNavigators;
        private readonly IPageCloudHubCache _page;

        static CloudHubSilenceModeButtonPage()
        {
            StaticNavigators =
                new CloudHubPageNavigators(CloudHubPagePreviousNavigator.Instance,
                                           CloudHubPageNextNavigator.Instance,
                                           CloudHubGoToNavigator.Instance);
        }

        public CloudHubSilenceModeButtonPage(IPageCloudHubCache pageCache)  
        {
            _page = pageCache;
            // Title is the upper-cased display name; Sync reads it again so a renamed page shows
            // its new name.
            Title = _page.DisplayName.ToUpperInvariant();
            Items = pageCache.Items;
            // One row for each row index 0 to 7, each holding a reference back to this page.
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

        public override PageMode PageMode
        {
            get { return PageMode.SilenceMode; }
        }

        public override VirtualDevice TargetScreen
        {
            get { return VirtualDevice.Desktop; }
        }
        public override int MaxItemsToDisplay
        {
            get { return 16; }
        }
        public override IDialPadItem GetItemAtIndex(int index)
        {
            // ElementAt throws ArgumentOutOfRangeException for an index at or past the item count;
            // unlike the favorite page, there is no bounds check here.
            return Items.ElementAt(index);
        }

        /// <summary>
        /// The toggle is queued on the dispatcher and runs only for a press, not a release; the
        /// switch to Ready happens on every call, for items of any kind.
        /// </summary>
        public override void ButtonPressed(ICloudHubService cloudHubService, int index, bool pressed)
        {
            var item = Items.ElementAt(index);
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
            cloudHubService.ModeFactory.SwitchMode(CloudHubMode.Ready);
        }

        public ICloudHubPageNavigators GenerateNavigators()
        {
            return StaticNavigators;
        }

        public override bool Sync(ICloudHubService cloudHubService)
        {
            Title = _page.DisplayName.ToUpperInvariant();
            return true;
        }

        /// <summary>
        /// An item is valid for activity only when it is not already on this page.
        /// </summary>
        public override bool IsValidForActivity(ICloudHubService cloudHubService, IDialPadItem item)
        {
            return !Items.Contains(item);
        }
    }
}
