/*
 * Runs the hub's adjust-volume mode. Page one splits its buttons at index 8 into a left and a
 * right column, with a flag in Storage choosing which one is live, and page two shows the favorite
 * page. OnLoaded and both UpdatePages overloads build page objects from caches held in
 * cloudHubService.Storage, pass them to Storage.SetPage, then call RefreshPage, which titles each
 * page RIGHT or LEFT before the base refresh. UpdateButton sends a button packet only for items on
 * a live column or on page two. OnUnloading and UpdateActivityItem stop volume changes on the
 * pages, and a single-page update without disableModeChange switches back to Main mode.
 */
using System;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Contracts;
using MineTra.Contracts;
using System.Linq;
using System.Collections.Generic;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.CloudHub
{
	public class CloudHubActivityAdjustVolumeMode : CloudHubActivityMode
	{
		public CloudHubActivityAdjustVolumeMode(ILogService logService) : base(logService)
		{
		}

		public override CloudHubMode Mode => CloudHubMode.AdjustVolume;

		public override void OnLoaded(ICloudHubService cloudHubService)
		{
			var favFound = false;

			// Asks the service for a usable cache, starting from PageOneCache; favFound comes back
			// through the out parameter and becomes the right-column flag. A null result falls
			// back to PageOneCache with the left column.
			var favPage = cloudHubService.GetValidPageCache(cloudHubService, cloudHubService.Storage.PageOneCache, false, true, out favFound);

			if (favPage != null)
			{
				// When a different cache came back, pagination is pointed at it before the page is
				// built from it; otherwise the stored cache is used as is.
				if (!favPage.Equals(cloudHubService.Storage.PageOneCache))
				{
					cloudHubService.PaginationService.SetPageFromCloudHub(favPage);

					cloudHubService.Storage.IsAdjustVolumeRightColumnButtons = favFound;
					cloudHubService.Storage.SetPage(new CloudHubActivityModeAdjustVolumePage(cloudHubService, favPage));
					RefreshPage(cloudHubService, cloudHubService.Storage.PageOne);

					UpdateFloatViewport(cloudHubService);
				}
				else
				{
					cloudHubService.Storage.IsAdjustVolumeRightColumnButtons = favFound;
					cloudHubService.Storage.SetPage(new CloudHubActivityModeAdjustVolumePage(cloudHubService, cloudHubService.Storage.PageOneCache));
					RefreshPage(cloudHubService, cloudHubService.Storage.PageOne);

					UpdateFloatViewport(cloudHubService);
				}
			}
			else
			{
				cloudHubService.Storage.IsAdjustVolumeRightColumnButtons = false;
				cloudHubService.Storage.SetPage(new CloudHubActivityModeAdjustVolumePage(cloudHubService, cloudHubService.Storage.PageOneCache));
				RefreshPage(cloudHubService, cloudHubService.Storage.PageOne);

				UpdateFloatViewport(cloudHubService);
			}

			// The favorite page always starts on its left column, whatever was found above.
			cloudHubService.Storage.IsFavoriteAdjustVolumeRightColumnButtons = false;
			cloudHubService.Storage.SetPage(
                new CloudHubActivityModeAdjustVolumeFavoritePage(cloudHubService, cloudHubService.Storage.FavoritePageCloudHubCache)
            );
			RefreshPage(cloudHubService, cloudHubService.Storage.PageTwo);
		}

		public override void RefreshPage(ICloudHubService cloudHubService, ICloudHubPage page, params CallType[] targetCallTypes)
		{
			// Favorite pages read their own side flag; every other page type reads the page-one
			// flag.
			var isRight = !(page is CloudHubActivityModeAdjustVolumeFavoritePage) ? cloudHubService.Storage.IsAdjustVolumeRightColumnButtons : cloudHubService.Storage.IsFavoriteAdjustVolumeRightColumnButtons;

			// Example: flag true and DisplayName "Mixer" give "RIGHT - MIXER". The title is set
			// before the base refresh runs.
			page.Title = isRight  ? $"RIGHT - {page.PageCache.DisplayName.ToUpperInvariant()}" : $"LEFT - {page.PageCache.DisplayName.ToUpperInvariant()}";

			base.RefreshPage(cloudHubService, page, targetCallTypes);
		}

		public override void UpdatePages(ICloudHubService cloudHubService, IPageCloudHubCache pageOne, bool disableModeChange = false)
		{
			cloudHubService.Storage.PageOneCache = pageOne;

			// With disableModeChange the mode stays and only page one is rebuilt from the new
			// cache; otherwise the stored cache is kept and Main mode takes over.
			if (disableModeChange)
			{
				cloudHubService.Storage.SetPage(new CloudHubActivityModeAdjustVolumePage(cloudHubService, pageOne));
				RefreshPage(cloudHubService, cloudHubService.Storage.PageOne);

				UpdateFloatViewport(cloudHubService);
			}
			else
			{
				cloudHubService.ModeFactory.SwitchMode(CloudHubMode.Main);
			}
		}

		public override void UpdatePages(ICloudHubService cloudHubService, IList<IPageCloudHubCache> pages, IPageCloudHubCache pageOne, IPageCloudHubCache favoritePageCloudHubCache)
		{
			cloudHubService.Storage.Pages = pages;
			cloudHubService.Storage.PageOneCache = pageOne;
			cloudHubService.Storage.FavoritePageCloudHubCache = (IFavoritePageCloudHubCache) favoritePageCloudHubCache;
			// One go-to-page screen per 16 pages, rounded up: 16 pages give 1, 17 give 2, and an
			// empty list gives 0.
			cloudHubService.Storage.GoToPageMaxNumberOfPages = (int) Math.Ceiling((double) pages.Count / 16);

			// update first page
			{
				cloudHubService.Storage.SetPage(new CloudHubActivityModeAdjustVolumePage(cloudHubService, cloudHubService.Storage.PageOneCache));
				RefreshPage(cloudHubService, cloudHubService.Storage.PageOne);
			}
			
			// update second page
			{
				cloudHubService.Storage.SetPage(new CloudHubActivityModeAdjustVolumeFavoritePage(cloudHubService, cloudHubService.Storage.FavoritePageCloudHubCache));
				UpdateFloatViewport(cloudHubService);
				RefreshPage(cloudHubService, cloudHubService.Storage.PageTwo);				
			}
		}

		/// <summary>
		/// Only a page one of the adjust-volume type is told to stop, with null as the item; any
		/// other page type is skipped by the as-cast.
		/// </summary>
		public override void OnUnloading(ICloudHubService cloudHubService)
		{
			(cloudHubService.Storage.PageOne as CloudHubActivityModeAdjustVolumePage)?.StopChangingVolume(null);
		}

		public override void UpdateButton(ICloudHubService cloudHubService, IDialPadItem item, bool isCallWellAffected = false)
		{
			// Nothing is sent while the device is not ready.
			if (cloudHubService.IsDeviceReady())
			{
				if (cloudHubService.Storage.PageOne != null)
				{
					var pageItems = cloudHubService.Storage.PageOne.Items.ToList();
					var index = pageItems.IndexOf(item);

					// Page one sends only buttons in the live column: indexes 8 and up when the
					// right flag is set, below 8 otherwise. Example: index 10 with the left column
					// live is skipped, and an item not on the page gives -1 and is skipped too.
					if (index != -1 && (cloudHubService.Storage.IsAdjustVolumeRightColumnButtons && index >= 8 || !cloudHubService.Storage.IsAdjustVolumeRightColumnButtons && index < 8))
					{
						// The cast to ICloudHubVirtualScreenAware supplies the screen the packet
						// is sent to.
						SendPacket(cloudHubService, ((ICloudHubVirtualScreenAware) cloudHubService.Storage.PageOne).TargetScreen, cloudHubService.Storage.PageOne.GetButtonUsbPacket(cloudHubService, item));
					}
				}

				if (cloudHubService.Storage.PageTwo != null && cloudHubService.Storage.PageTwo.Items.Contains(item))
				{
					SendPacket(cloudHubService, ((ICloudHubVirtualScreenAware) cloudHubService.Storage.PageTwo).TargetScreen, cloudHubService.Storage.PageTwo.GetButtonUsbPacket(cloudHubService, item));
				}
			}
		}

		public override FloatButtonChangeMode UpdateActivityItem(ICloudHubService cloudHubService, IActivityDialPadItem item, bool isAdd)
		{
			var result = base.UpdateActivityItem(cloudHubService, item, isAdd);

			// A Replace result from the base update stops the volume change for that item on page
			// two. Page two must be a favorite page here, or the cast throws.
			if (result == FloatButtonChangeMode.Replace)
			{
				((CloudHubActivityModeAdjustVolumeFavoritePage) cloudHubService.Storage.PageTwo).StopChangingVolume(item);
			}

			return result;
		}
	}
}
