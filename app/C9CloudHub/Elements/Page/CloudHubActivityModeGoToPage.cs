/*
 * Presents the stored pages as a "go to page" grid on display one, where pressing a button
 * switches pagination to the chosen page. The storage's GoToPageCurrentIndex selects which block
 * of 16 pages the buttons cover. Items stays empty, so presses are resolved through storage rather
 * than GetItemAtIndex. Previous and next navigators appear only when more pages exist than fit on
 * one screen, and the back navigator is always present.
 */
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Elements;
using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Services;
using C9CloudHub.Navigators;
using DrameNix.Common.DialPadState;
using System.Collections.Generic;
namespace C9CloudHub.Elements.Page
{
    public class CloudHubActivityModeGoToPage : CloudHubPageBase, ICloudHubNavigatorAware
    {
        /// <summary>
        /// Computed once in the constructor, so pages added to storage later do not change whether
        /// navigators are shown.
        /// </summary>
        private bool _needNavigators;
        public CloudHubActivityModeGoToPage(ICloudHubService cloudHubService)
        {
            _needNavigators = cloudHubService.Storage.Pages.Count > MaxItemsToDisplay;
            Rows = new List<ICloudHubPageRow>() { new CloudHubActivityGoToPageRow(0), new CloudHubActivityGoToPageRow(1), new CloudHubActivityGoToPageRow(2), new CloudHubActivityGoToPageRow(3), new CloudHubActivityGoToPageRow(4), new CloudHubActivityGoToPageRow(5), new CloudHubActivityGoToPageRow(6), new CloudHubActivityGoToPageRow(7) };
            // The title depends on storage paging values, so it only reflects a new current index
            // after RefreshTitle is called again.
            RefreshTitle(cloudHubService);
            Items = new List<IDialPadItem>();
        }
        public override bool Sync(ICloudHubService cloudHubService)
        {
            return true;
        }
        public override PageMode PageMode => PageMode.PbxModeAdditional;
        public override VirtualDevice TargetScreen => VirtualDevice.DisplayOne;
        public override int MaxItemsToDisplay => 16;
        public override IDialPadItem GetItemAtIndex(int index)
        {
            return null;
        }
        public override void ButtonPressed(ICloudHubService cloudHubService, int index, bool pressed)
        {
            if (pressed)
            {
                // Converts a button index to a storage page index: with current index 1, button 3
                // selects page 3 + 1 * 16 = 19. Presses past the last page are ignored, and
                // releases do nothing.
                var pageIndex = index + cloudHubService.Storage.GoToPageCurrentIndex * MaxItemsToDisplay;
                if (pageIndex < cloudHubService.Storage.Pages.Count)
                {
                    var page = cloudHubService.Storage.Pages[pageIndex];
                    cloudHubService.PaginationService.SetPageFromCloudHub(page.Underlying, false);
                }
            }
        }
        public ICloudHubPageNavigators GenerateNavigators()
        {
            return new CloudHubPageNavigators(
                _needNavigators ? CloudHubGoToPagePreviousNavigator.Instance : CloudHubBlankNavigator.Instance,
                _needNavigators ? CloudHubGoToPageNextNavigator.Instance : CloudHubBlankNavigator.Instance, 
                CloudHubBackToActivityModeNavigator.Instance);
        }
        public override bool IsValidForActivity(ICloudHubService cloudHubService, IDialPadItem item)
        {
            return true;
        }
        public void RefreshTitle(ICloudHubService cloudHubService)
        {
            Title = $"GO TO PAGE";
            // The position suffix is added only when there is more than one screen of pages. For
            // example, current index 1 of 3 gives "GO TO PAGE (2 of 3)".
            if (cloudHubService.Storage.GoToPageMaxNumberOfPages > 1)
            {
                Title += $" ({cloudHubService.Storage.GoToPageCurrentIndex + 1} of {cloudHubService.Storage.GoToPageMaxNumberOfPages})";
            }
        }
    }
}
