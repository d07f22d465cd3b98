/*
 * Shows the list of pages as buttons on the Cd screen so the user can jump to one, sixteen pages
 * per screen across eight two-button rows. The current screen of that list is kept in the
 * service's storage as GoToPageCurrentIndex, and both the title and the button press read it.
 * Previous and next navigators are offered only when there are more pages than fit on one screen.
 * A back navigator always returns to activity mode.
 */
namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    using System.Collections.Generic;
    using DrameNix.Common.DialPadState;
    using DrameNix.Common.DialPadState.CloudHub;
    using QuabeVia.Components.ButtonBoard.CloudHub.Navigators;

    using CloudHubPageNavigators = QuabeVia.Components.ButtonBoard.CloudHub.Navigators.CloudHubPageNavigators;

    public class CloudHubActivityModeGoToPage : CloudHubPageBase, ICloudHubNavigatorAware
    {
        private bool _needNavigators;
        public CloudHubActivityModeGoToPage(ICloudHubService cloudHubService)
        {
            // Decided once at construction, so a later change in the page count does not add or
            // remove the previous and next navigators. Example: 17 pages exceed 16 and enable
            // them; 16 pages do not.
            this._needNavigators = cloudHubService.Storage.Pages.Count > this.MaxItemsToDisplay;
            this.Rows = new List<ICloudHubPageRow>
                           {
                               new CloudHubActivityGoToPageRow(0),
                               new CloudHubActivityGoToPageRow(1),
                               new CloudHubActivityGoToPageRow(2),
                               new CloudHubActivityGoToPageRow(3),
                               new CloudHubActivityGoToPageRow(4),
                               new CloudHubActivityGoToPageRow(5),
                               new CloudHubActivityGoToPageRow(6),
                               new CloudHubActivityGoToPageRow(7)
                           };
            this.RefreshTitle(cloudHubService);
            // The page holds no dial-pad items of its own, because its buttons map to pages rather
            // than items; GetItemAtIndex accordingly returns null.
            this.Items = new List<IDialPadItem>();
        }

        public override bool Sync(ICloudHubService cloudHubService)
        {
            return true;
        }

        public override PageMode PageMode
        {
            get
            {
                return PageMode.GoToPage;
            }
        }

        public override VirtualDevice TargetScreen
        {
            get
            {
                return VirtualDevice.Cd;
            }
        }

        public override int MaxItemsToDisplay
        {
            get
            {
                // Two buttons per row across eight rows.
                return 8 * 2;
            }
        }

        public override IDialPadItem GetItemAtIndex(int index)
        {
            return null;
        }

        public override void ButtonPressed(ICloudHubService cloudHubService, int index, bool pressed)
        {
            if (pressed)
            {
                // Example: on the second screen (GoToPageCurrentIndex 1), button 3 maps to page 3
                // + 1 × 16 = 19. Buttons past the last page do nothing, and releases are ignored.
                var pageIndex = index + (cloudHubService.Storage.GoToPageCurrentIndex * this.MaxItemsToDisplay);
                if (pageIndex < cloudHubService.Storage.Pages.Count)
                {
                    var pageCache = cloudHubService.Storage.Pages[pageIndex];
                    cloudHubService.PaginationService.SetPageFromCloudHub(pageCache, false);
                }
            }
        }

        public ICloudHubPageNavigators GenerateNavigators()
        {
            // Previous and next become blank navigators when all pages fit on one screen; back is
            // present in every case.
            return new CloudHubPageNavigators(
                this._needNavigators ? CloudHubGoToPagePreviousNavigator.Instance : CloudHubBlankNavigator.Instance,
                this._needNavigators ? CloudHubGoToPageNextNavigator.Instance : CloudHubBlankNavigator.Instance,
                CloudHubBackToActivityModeNavigator.Instance);
        }

        public override bool IsValidForActivity(ICloudHubService cloudHubService, IDialPadItem item)
        {
            return true;
        }

        public void RefreshTitle(ICloudHubService cloudHubService)
        {
            this.Title = "GO TO PAGE";
            if (cloudHubService.Storage.GoToPageMaxNumberOfPages > 1)
            {
                // GoToPageCurrentIndex is zero-based, so the first of three screens reads "GO TO
                // PAGE (1 of 3)". With one screen or fewer, no suffix is added.
                this.Title += $" ({cloudHubService.Storage.GoToPageCurrentIndex+1} of {cloudHubService.Storage.GoToPageMaxNumberOfPages})";
            }

        }
    }
}
