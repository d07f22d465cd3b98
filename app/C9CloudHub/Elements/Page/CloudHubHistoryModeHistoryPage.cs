/*
 * Shows one page of call history on display two, using eight rows built over a shared history
 * cache and one fixed set of previous, next and close navigators. The title numbers the page from
 * one. GetItemAtIndex maps a button index into the cache as index + pageIndex * 16 and returns
 * null past the end. Pressing a button redials the underlying history entry and, if the redial
 * reports success, switches to favorites mode.
 */
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Elements;
using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Modes;
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Contracts.Services;
using C9CloudHub.Elements.Buttons;
using C9CloudHub.Navigators;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using System.Collections.Generic;
using System.Linq;
using static C9CloudHub.Contracts.CloudHubSettings;

namespace C9CloudHub.Elements.Page
{
    public class CloudHubHistoryModeHistoryPage : CloudHubPageBase, ICloudHubNavigatorAware
    {
        private readonly IHistoryPageCloudHubCache _historyPageCloudHubCache;
        private readonly int _pageIndex;
        /// <summary>
        /// Built once in the static constructor and shared by every history page instance.
        /// </summary>
        private static readonly ICloudHubPageNavigators StaticNavigators;
        static CloudHubHistoryModeHistoryPage()
        {
            StaticNavigators = new CloudHubPageNavigators(CloudHubHistoryModeGoToPreviousNavigator.Instance, CloudHubHistoryModeGoToNextNavigator.Instance, CloudHubHistoryModeCloseNavigator.Instance);
        }
        public CloudHubHistoryModeHistoryPage(IHistoryPageCloudHubCache historyPageCloudHubCache, int pageIndex)
        {
            _historyPageCloudHubCache = historyPageCloudHubCache;
            _pageIndex = pageIndex;
            // pageIndex 0 gives the title "1 HISTORY".
            Title = $"{pageIndex + 1} HISTORY";
            // Each row receives the same cache and page index along with its own row number.
            Rows = new List<ICloudHubPageRow>() {
                new CloudHubHistoryModeHistoryPageRow(historyPageCloudHubCache, 0, pageIndex),
                new CloudHubHistoryModeHistoryPageRow(historyPageCloudHubCache, 1, pageIndex),
                new CloudHubHistoryModeHistoryPageRow(historyPageCloudHubCache, 2, pageIndex),
                new CloudHubHistoryModeHistoryPageRow(historyPageCloudHubCache, 3, pageIndex),
                new CloudHubHistoryModeHistoryPageRow(historyPageCloudHubCache, 4, pageIndex),
                new CloudHubHistoryModeHistoryPageRow(historyPageCloudHubCache, 5, pageIndex),
                new CloudHubHistoryModeHistoryPageRow(historyPageCloudHubCache, 6, pageIndex),
                new CloudHubHistoryModeHistoryPageRow(historyPageCloudHubCache, 7, pageIndex),
            };
        }
        public override PageMode PageMode => PageMode.HistoryPages;
        public override VirtualDevice TargetScreen => VirtualDevice.DisplayTwo;
        public override int MaxItemsToDisplay => 14;
        public ICloudHubPageNavigators GenerateNavigators()
        {
            return StaticNavigators;
        }
        public override IDialPadItem GetItemAtIndex(int index)
        {
            // On page 2, button 5 maps to entry 5 + 2 * 16 = 37. If the cache holds 37 or fewer
            // entries, null is returned and ButtonPressed does nothing.
            var itemIndex = index + _pageIndex * 16;            
            if (_historyPageCloudHubCache.CallHistoryEntries.Count > itemIndex)
            {
                return _historyPageCloudHubCache.CallHistoryEntries.ElementAt(itemIndex);
            }
            return null;
        }
        public override void ButtonPressed(ICloudHubService cloudHubService, int index, bool pressed)
        {
            var item = GetItemAtIndex(index);
            if (item != null)
            {
                // An item that is not a CloudHubCallHistoryEntry passes null to Redial. The mode
                // changes to favorites only when Redial returns true.
                if (cloudHubService.Redial((item as CloudHubCallHistoryEntry)?.originalEntry, InvokeSource.Local))
                {
                    cloudHubService.ModeFactory.SwitchMode(CloudHubMode.Favorites);
                }
            }
        }
        public override bool IsValidForActivity(ICloudHubService cloudHubService, IDialPadItem item)
        {
            return true;
        }
        public override bool Sync(ICloudHubService cloudHubService)
        {
            return true;
        }
    }
}
