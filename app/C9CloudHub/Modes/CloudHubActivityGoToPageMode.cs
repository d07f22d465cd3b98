using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Modes;
using C9CloudHub.Contracts.Services;
using C9CloudHub.Elements.Page;
using C9Logging.Contracts;
using System.Collections.Generic;

namespace C9CloudHub.Modes
{
    /// <summary>
    /// Represents the cloud hub activity go to page mode.
    /// </summary>
    /// <seealso cref="C9CloudHub.Modes.CloudHubActivityMode" />
    public class CloudHubActivityGoToPageMode : CloudHubActivityMode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CloudHubActivityGoToPageMode"/> class.
        /// </summary>
        /// <param name="logService">The log service.</param>
        public CloudHubActivityGoToPageMode(ILogService logService)
            : base(logService) { }

        /// <inheritdoc/>
        public override void OnLoaded(ICloudHubService cloudHubService)
        {
            // The base load runs first; after it, this mode replaces page one with its go-to page,
            // starting at index 0.
            base.OnLoaded(cloudHubService);
            cloudHubService.Storage.GoToPageCurrentIndex = 0;
            cloudHubService.Storage.SetPage(new CloudHubActivityModeGoToPage(cloudHubService));

            RefreshPage(cloudHubService, cloudHubService.Storage.PageOne);
            UpdateFloatViewport(cloudHubService);
        }

        /// <inheritdoc/>
        public override void UpdatePages(ICloudHubService cloudHubService, IPageCloudHubCache pageOne, bool disableModeChange = false)
        {
            // Choosing a page stores it as page one and returns to Activity mode, which shows it.
            cloudHubService.Storage.PageOneCache = pageOne;
            cloudHubService.ModeFactory.SwitchMode(CloudHubMode.Activity);
        }

        /// <inheritdoc/>
        public override void UpdatePages(
            ICloudHubService cloudHubService,
            IList<IPageCloudHubCache> pages,
            IPageCloudHubCache pageOne,
            IPageCloudHubCache favoritePageCloudHubCache)
        {
            base.UpdatePages(cloudHubService, pages, pageOne, favoritePageCloudHubCache);

            // When the page list shrinks, the index is clamped to the last go-to page, for example
            // 3 becomes 1 when only 2 remain.
            if (cloudHubService.Storage.GoToPageCurrentIndex >= cloudHubService.Storage.GoToPageMaxNumberOfPages)
            {
                // If there are no go-to pages the maximum is 0, so the index stays at 0.
                cloudHubService.Storage.GoToPageCurrentIndex = System.Math.Max(0, cloudHubService.Storage.GoToPageMaxNumberOfPages - 1);
                RefreshPage(cloudHubService, cloudHubService.Storage.PageOne);
            }
        }
    }
}
