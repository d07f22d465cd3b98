using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Contracts;
using System.Collections.Generic;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.CloudHub
{
	public class CloudHubActivityGoToPageMode : CloudHubActivityMode
	{
		public CloudHubActivityGoToPageMode(ILogService logService) : base(logService)
		{
		}

		public override void OnLoaded(ICloudHubService cloudHubService)
		{
			base.OnLoaded(cloudHubService);

			// Opening the mode always starts the list at its first screen.
			cloudHubService.Storage.GoToPageCurrentIndex = 0;

			cloudHubService.Storage.SetPage(new CloudHubActivityModeGoToPage(cloudHubService));
			RefreshPage(cloudHubService, cloudHubService.Storage.PageOne);

			UpdateFloatViewport(cloudHubService);
		}

		public override void UpdatePages(ICloudHubService cloudHubService, IPageCloudHubCache pageOne, bool disableModeChange = false)
		{
			cloudHubService.Storage.PageOneCache = pageOne;

			cloudHubService.ModeFactory.SwitchMode(CloudHubMode.Main);
		}

		public override void UpdatePages(ICloudHubService cloudHubService, IList<IPageCloudHubCache> pages, IPageCloudHubCache pageOne, IPageCloudHubCache favoritePageCloudHubCache)
		{
			base.UpdatePages(cloudHubService, pages, pageOne, favoritePageCloudHubCache);

			// A shrinking page list can leave the current screen past the end, so it is clamped to
			// the last screen. With zero pages the index stays at 0.
			if (cloudHubService.Storage.GoToPageCurrentIndex >= cloudHubService.Storage.GoToPageMaxNumberOfPages)
			{
				cloudHubService.Storage.GoToPageCurrentIndex = System.Math.Max(0, cloudHubService.Storage.GoToPageMaxNumberOfPages - 1);
				RefreshPage(cloudHubService, cloudHubService.Storage.PageOne); // update "Page X of N" 
			}
		}
	}
}
