/*
 * Builds and refreshes the two pages of the adjust-volume mode: a main page from the first-page
 * cache and a favorite page from the favorite cache. OnLoaded asks the service for a valid page
 * cache and moves pagination to it when it differs from the stored one. Two storage flags, one per
 * page, pick LEFT or RIGHT in each page title. The main page's flag also decides which half of its
 * items UpdateButton sends packets for. Page updates either rebuild the pages in place or switch
 * back to activity mode, and unloading or moving an item to the float stops the volume change on
 * the matching page.
 */
using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Modes;
using C9CloudHub.Contracts.Services;
using C9CloudHub.Elements.Page;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using System.Collections.Generic;
using System.Linq;

namespace C9CloudHub.Modes
{
    /// <summary>
    /// Represents the cloud hub activity adjust volume mode.
    /// </summary>
    /// <seealso cref="C9CloudHub.Modes.CloudHubActivityMode" />
    public class CloudHubActivityAdjustVolumeMode : CloudHubActivityMode
    {
        /// <inheritdoc/>
        public override CloudHubMode Mode => CloudHubMode.AdjustVolume;

        /// <summary>
        /// Initializes a new instance of the <see cref="CloudHubActivityAdjustVolumeMode"/> class.
        /// </summary>
        /// <param name="logService">The log service.</param>
        public CloudHubActivityAdjustVolumeMode(ILogService logService)
            : base(logService) { }

        /// <inheritdoc/>
        public override void OnLoaded(ICloudHubService cloudHubService)
        {
            // Starts false and is passed by ref so GetValidPageCache can set it; the value is then
            // stored as the main page's right-column flag.
            bool right = false;
            var pageOneCache = cloudHubService.GetValidPageCache(cloudHubService, cloudHubService.Storage.PageOneCache, false, true, ref right);

            if (pageOneCache != null)
            {
                // A cache that is not equal to the stored one means pagination must first move to
                // its underlying page; otherwise the stored cache is used as it is.
                if (!Equals(pageOneCache, cloudHubService.Storage.PageOneCache))
                {
                    cloudHubService.PaginationService.SetPageFromCloudHub(pageOneCache.Underlying, true);
                    cloudHubService.Storage.IsAdjustVolumeRightColumnButtons = right;
                    cloudHubService.Storage.SetPage(new CloudHubActivityModeAdjustVolumePage(cloudHubService, pageOneCache));

                    RefreshPage(cloudHubService, cloudHubService.Storage.PageOne);
                    UpdateFloatViewport(cloudHubService);
                }
                else
                {
                    cloudHubService.Storage.IsAdjustVolumeRightColumnButtons = right;
                    cloudHubService.Storage.SetPage(new CloudHubActivityModeAdjustVolumePage(cloudHubService, cloudHubService.Storage.PageOneCache));

                    RefreshPage(cloudHubService, cloudHubService.Storage.PageOne);
                    UpdateFloatViewport(cloudHubService);
                }
            }
            else
            {
                // With no valid cache the left column is forced and the page is still built from
                // the stored cache.
                cloudHubService.Storage.IsAdjustVolumeRightColumnButtons = false;
                cloudHubService.Storage.SetPage(new CloudHubActivityModeAdjustVolumePage(cloudHubService, cloudHubService.Storage.PageOneCache));

                RefreshPage(cloudHubService, cloudHubService.Storage.PageOne);
                UpdateFloatViewport(cloudHubService);
            }

            // The favorite page is rebuilt on every load whichever branch ran above, and always
            // starts on the left column.
            cloudHubService.Storage.IsFavoriteAdjustVolumeRightColumnButtons = false;
            cloudHubService.Storage.SetPage(new CloudHubActivityModeAdjustVolumeFavoritePage(cloudHubService, cloudHubService.Storage.FavoritePageCloudHubCache));
            RefreshPage(cloudHubService, cloudHubService.Storage.PageTwo);
        }

        /// <inheritdoc/>
        public override void RefreshPage(ICloudHubService cloudHubService, ICloudHubPage page, params CallType[] targetCallTypes)
        {
            if (page is null) return;

            // The flag is chosen by page type, so the title reads, for example, "RIGHT - NAME" for
            // a main page whose cache display name is "Name" while the right-column flag is set.
            bool isRight = page is CloudHubActivityModeAdjustVolumeFavoritePage
                ? cloudHubService.Storage.IsFavoriteAdjustVolumeRightColumnButtons
                : cloudHubService.Storage.IsAdjustVolumeRightColumnButtons;
            page.Title = $"{(isRight ? "RIGHT" : "LEFT")} - {page.PageCache.DisplayName.ToUpperInvariant()}";

            base.RefreshPage(cloudHubService, page, targetCallTypes);
        }

        /// <inheritdoc/>
        public override void UpdatePages(ICloudHubService cloudHubService, IPageCloudHubCache pageOne, bool disableModeChange = false)
        {
            // Stored in both branches, before either a rebuild or a mode switch.
            cloudHubService.Storage.PageOneCache = pageOne;

            if (disableModeChange)
            {
                cloudHubService.Storage.SetPage(new CloudHubActivityModeAdjustVolumePage(cloudHubService, pageOne));

                RefreshPage(cloudHubService, cloudHubService.Storage.PageOne);
                UpdateFloatViewport(cloudHubService);
            }
            else
            {
                // Without disableModeChange no page is rebuilt here; control passes to activity
                // mode.
                cloudHubService.ModeFactory.SwitchMode(CloudHubMode.Activity);
            }
        }

        /// <inheritdoc/>
        public override void UpdatePages(
            ICloudHubService cloudHubService,
            IList<IPageCloudHubCache> pages,
            IPageCloudHubCache pageOne,
            IPageCloudHubCache favoritePageCloudHubCache)
        {
            cloudHubService.Storage.Pages = pages;
            cloudHubService.Storage.PageOneCache = pageOne;
            cloudHubService.Storage.FavoritePageCloudHubCache = (IFavoritePageCloudHubCache)favoritePageCloudHubCache;
            // Sixteen pages per go-to page, rounded up: 33 pages give 33/16 = 2.06, ceiling 3; 16
            // give 1; an empty list gives 0.
            cloudHubService.Storage.GoToPageMaxNumberOfPages = (int)System.Math.Ceiling(pages.Count / (double)16);

            // SetPage fills PageOne here and PageTwo below; the main page is refreshed before the
            // favorite page is set.
            cloudHubService.Storage.SetPage(new CloudHubActivityModeAdjustVolumePage(cloudHubService, cloudHubService.Storage.PageOneCache));
            RefreshPage(cloudHubService, cloudHubService.Storage.PageOne);

            cloudHubService.Storage.SetPage(new CloudHubActivityModeAdjustVolumeFavoritePage(cloudHubService, cloudHubService.Storage.FavoritePageCloudHubCache));
            UpdateFloatViewport(cloudHubService);
            RefreshPage(cloudHubService, cloudHubService.Storage.PageTwo);
        }

        /// <inheritdoc/>
        public override void OnUnloading(ICloudHubService cloudHubService)
        {
            (cloudHubService.Storage.PageOne as CloudHubActivityModeAdjustVolumePage)?.StopChangingVolume();
        }

        /// <inheritdoc/>
        public override void UpdateButton(ICloudHubService cloudHubService, IDialPadItem item, bool isCallWellAffected = false)
        {
            // Nothing is sent while the device is not ready.
            if (cloudHubService.IsDeviceReady())
            {
                if (cloudHubService.Storage.PageOne is not null)
                {
                    // The index is taken from a list copy of the items; an item not on the page
                    // gives -1.
                    int index = cloudHubService.Storage.PageOne.Items.ToList().IndexOf(item);
                    // Only items in the active half are sent: with the right-column flag set,
                    // indexes 8 and up, otherwise 0 to 7. An item at index 10 is sent only when
                    // the flag is set.
                    if (index != -1 && 
                        (cloudHubService.Storage.IsAdjustVolumeRightColumnButtons && index >= 8 || 
                         !cloudHubService.Storage.IsAdjustVolumeRightColumnButtons && index < 8))
                    {
                        SendPacket(cloudHubService, cloudHubService.Storage.PageOne.TargetScreen, cloudHubService.Storage.PageOne.GetButtonUsbPacket(cloudHubService, item));
                    }
                }

                // The favorite page ignores the column flags, and an item on both pages sends two
                // packets.
                if (cloudHubService.Storage.PageTwo is not null && cloudHubService.Storage.PageTwo.Items.Contains(item))
                {
                    SendPacket(cloudHubService, cloudHubService.Storage.PageTwo.TargetScreen, cloudHubService.Storage.PageTwo.GetButtonUsbPacket(cloudHubService, item));
                }
            }
        }

        /// <inheritdoc/>
        public override FloatButtonChangeMode UpdateActivityItem(ICloudHubService cloudHubService, IActivityDialPadItem item, bool isAdd)
        {
            FloatButtonChangeMode floatButtonChangeMode = base.UpdateActivityItem(cloudHubService, item, isAdd);

            // The cast requires PageTwo to be the favorite adjust-volume page whenever the base
            // reports the item was moved from the page to the float.
            if (floatButtonChangeMode == FloatButtonChangeMode.RemovedFromPageAndAddedToFloat)
            {
                ((CloudHubActivityModeAdjustVolumeFavoritePage)cloudHubService.Storage.PageTwo)
                    .StopChangingVolume(item);
            }

            return floatButtonChangeMode;
        }
    }
}
