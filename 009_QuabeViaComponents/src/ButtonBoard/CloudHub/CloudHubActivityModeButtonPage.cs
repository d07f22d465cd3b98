/*
 * Shows one cached item page on the left screen in activity mode as eight two-item rows, taking
 * the title and items from the page cache. Physical button indexes 0–15 index straight into Items.
 * Each press is queued on the dispatcher, where it either joins a pending conference or presses
 * the item as hardware, leaving adjust-volume mode if that mode was active. Sync keeps the title
 * in step with the cache's display name, and any item the page does not hold counts as valid for
 * activity.
 */
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using QuabeVia.Components.ButtonBoard.CloudHub.Navigators;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    public class CloudHubActivityModeButtonPage : CloudHubPageBase, ICloudHubNavigatorAware
    {
        #region Variables

        private static readonly ICloudHubPageNavigators StaticNavigators;
        private readonly IPageCloudHubCache _page;

        #endregion

        #region Constructor

        static CloudHubActivityModeButtonPage()
        {
            StaticNavigators = new CloudHubPageNavigators(
                CloudHubPagePreviousNavigator.Instance,
                CloudHubPageNextNavigator.Instance,
                CloudHubGoToNavigator.Instance);
        }

        public CloudHubActivityModeButtonPage(IPageCloudHubCache pageCache)
        {
            _page = pageCache;
            // Upper-cased here and again in Sync, so a later name change shows on the next sync.
            Title = _page.DisplayName.ToUpperInvariant();
            Items = pageCache.Items;
            Rows = new List<ICloudHubPageRow>
            {
                new CloudHubActivityModeButtonPageRow(0, this),
                new CloudHubActivityModeButtonPageRow(1, this),
                new CloudHubActivityModeButtonPageRow(2, this),
                new CloudHubActivityModeButtonPageRow(3, this),
                new CloudHubActivityModeButtonPageRow(4, this),
                new CloudHubActivityModeButtonPageRow(5, this),
                new CloudHubActivityModeButtonPageRow(6, this),
                new CloudHubActivityModeButtonPageRow(7, this)
            };
        }

        #endregion

        #region Properties

        public override PageMode PageMode
        {
            get { return PageMode.DynamicPage; }
        }

        public override VirtualDevice TargetScreen
        {
            get { return VirtualDevice.LeftScreen; }
        }

        public override int MaxItemsToDisplay
        {
            get { return 16; }
        }

        /// <summary>
        /// Unlike the favourite page, this throws rather than returning null for an index past the
        /// end.
        /// </summary>
        public override IDialPadItem GetItemAtIndex(int index)
        {
            return Items.ElementAt(index);
        }

        public override void ButtonPressed(ICloudHubService cloudHubService, int index, bool pressed)
        {
            var item = Items.ElementAt(index);

            // Blank slots ignore both press and release.
            if (item == BlankDialPadItem.Instance)
                return;

            // BeginInvoke queues the work and returns at once. The press is handled later on the
            // dispatcher's thread with the captured item and pressed value.
            cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                // While a callwell is waiting to complete a conference, the press becomes a join
                // request instead of a normal press.
                if (item is IConferencable conferencable && cloudHubService.Storage.GetCallwellToCompleteConferenceWith() != null)
                {
                    conferencable.CloudHubButtonJoinConference(pressed, HardwareType.CloudHub, item.IsLatching, null, false);
                }
                else if (item is IHardwareButtonPressAware hardwareItem)
                {
                    hardwareItem.HardwarePress(pressed, HardwareType.CloudHub, item.IsLatching, null, false);

                    // Pressing an item while adjusting volumes drops back to Wait mode and redraws
                    // PageTwo.
                    if (cloudHubService.ModeFactory.CurrentMode.Mode == CloudHubMode.AdjustVolumes)
                    {
                        cloudHubService.ModeFactory.SwitchMode(CloudHubMode.Wait);
                        cloudHubService.ModeFactory.CurrentMode.RefreshPage(cloudHubService, cloudHubService.Storage.PageTwo);
                    }
                }
            }));
        }

        #endregion

        #region Methods

        public ICloudHubPageNavigators GenerateNavigators()
        {
            return StaticNavigators;
        }

        public override bool Sync(ICloudHubService cloudHubService)
        {
            Title = _page.DisplayName.ToUpperInvariant();
            return true;
        }

        public override bool IsValidForActivity(ICloudHubService cloudHubService, IDialPadItem item)
        {
            return !Items.Contains(item);
        }
        #endregion
    }
}
