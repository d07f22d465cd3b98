/*
 * Shows one page of call history on the secondary screen as eight rows and redials an entry when
 * its button is pressed. Items are read from the shared history cache at the button index plus 16
 * entries for each page index, and a successful redial switches the board to call mode. One
 * navigator set of previous, next and close is built once in the static constructor and shared by
 * every instance.
 */
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using CloudHubCallHistoryEntry = C9CloudHub.Elements.CloudHubCallHistoryEntry;
using System.Collections.Generic;
using System.Linq;
using QuabeVia.Components.ButtonBoard.CloudHub.Navigators;

namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    public class CloudHubHistoryModeHistoryPage : CloudHubPageBase, ICloudHubNavigatorAware
    {
        private readonly IHistoryPageCloudHubCache _historyPageCloudHubCache;
        private readonly int _pageIndex;
        /// <summary>
        /// This is built once per type and returned by GenerateNavigators for every history page.
        /// </summary>
        private static readonly ICloudHubPageNavigators StaticNavigators;

        static CloudHubHistoryModeHistoryPage()
        {
            StaticNavigators = new CloudHubPageNavigators(CloudHubHistoryModeGoToPreviousNavigator.Instance,
                CloudHubHistoryModeGoToNextNavigator.Instance,
                CloudHubHistoryModeCloseNavigator.Instance);
        }

        public CloudHubHistoryModeHistoryPage(IHistoryPageCloudHubCache historyPageCloudHubCache, int pageIndex)
        {
            _historyPageCloudHubCache = historyPageCloudHubCache;
            _pageIndex = pageIndex;
            // The title counts from one, so page index 0 shows "1 HISTORY".
            Title = $"{pageIndex + 1} HISTORY";
            Rows = new List<ICloudHubPageRow>
            {
                new CloudHubHistoryModeHistoryPageRow(historyPageCloudHubCache,0, pageIndex),
                new CloudHubHistoryModeHistoryPageRow(historyPageCloudHubCache,1, pageIndex),
                new CloudHubHistoryModeHistoryPageRow(historyPageCloudHubCache,2, pageIndex),
                new CloudHubHistoryModeHistoryPageRow(historyPageCloudHubCache,3, pageIndex),
                new CloudHubHistoryModeHistoryPageRow(historyPageCloudHubCache,4, pageIndex),
                new CloudHubHistoryModeHistoryPageRow(historyPageCloudHubCache,5, pageIndex),
                new CloudHubHistoryModeHistoryPageRow(historyPageCloudHubCache,6, pageIndex),
                new CloudHubHistoryModeHistoryPageRow(historyPageCloudHubCache,7, pageIndex)
            };
        }

        public override PageMode PageMode => PageMode.History;

        public override VirtualDevice TargetScreen => VirtualDevice.Secondary;

        public override int MaxItemsToDisplay => 14;

        public ICloudHubPageNavigators GenerateNavigators()
        {
            return StaticNavigators;
        }

        public override IDialPadItem GetItemAtIndex(int index)
        {
            // Example: page index 2 and button index 5 read entry 37. An index at or past the
            // entry count yields null.
            var itemIndex = index + _pageIndex * 16;
            if (_historyPageCloudHubCache.CallHistoryEntries.Count > itemIndex)
            {
                return _historyPageCloudHubCache.CallHistoryEntries.ElementAt(itemIndex);
            }
            return null;
        }

        //// Need to use _historyPageCloudHubCache and not the entry passed in,
        //// because if another call comes in, the redial fails, because
        //// the entry is a different object
        public override void ButtonPressed(ICloudHubService cloudHubService, int index, bool pressed)
        {
            // Empty slots, where no entry exists at that index, are ignored.
            var item = GetItemAtIndex(index);
            if (item == null)
            {
                return;
            }

            // An item that is not a CloudHubCallHistoryEntry passes null to OnRedial, and the
            // redial is tagged as coming from the button board.
            var redial = cloudHubService.CallHistoryService.OnRedial(
                (item as CloudHubCallHistoryEntry)?.originalEntry, InvokeSource.ButtonBoard);

            // The mode switches to call mode only when OnRedial returns true, so a failed redial
            // leaves the history page showing.
            if (redial)
            {
                cloudHubService.ModeFactory.SwitchMode(CloudHubMode.Call);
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
