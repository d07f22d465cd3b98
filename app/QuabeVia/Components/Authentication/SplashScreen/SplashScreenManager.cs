/*
 * Shows the splash view and works out the VDI mode at startup. The UI state is reported through
 * the splash view model. The VDI result is written to the settings file, and the settings cache is
 * then reloaded. In automation mode every pause is skipped; otherwise it waits 1000 ms, then 3200
 * ms while loading shows, then 500 ms at the end.
 */
using System;
using System.Threading.Tasks;
using DrameNix.Common;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Gateway;
using IApplicationSettingFileManager = DrameNix.Common.Components.ApplicationConfiguration.IApplicationSettingFileManager;

namespace QuabeVia.Components.Authentication.SplashScreen
{
    public class SplashScreenManager : ISplashScreenManager
    {
        private readonly IVdiModeService _vdiModeService;
        private readonly Prism.Regions.IRegionManager _regionManager;
        private readonly ISplashScreenViewModel _splashScreenViewModel;
        private readonly IApplicationSettingFileManager _applicationSettingFileManager;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;

        public SplashScreenManager(IVdiModeService vdiModeService,
            Prism.Regions.IRegionManager regionManager,
            ISplashScreenViewModel splashScreenViewModel,
            IApplicationSettingFileManager applicationSettingFileManager,
            IApplicationSettingsCacheService applicationSettingsCacheService)
        {
            _vdiModeService = vdiModeService;
            _regionManager = regionManager;
            _splashScreenViewModel = splashScreenViewModel;
            _applicationSettingFileManager = applicationSettingFileManager;
            _applicationSettingsCacheService = applicationSettingsCacheService;
        }

        /// <summary>
        /// Loading is set true before EstablishVdiMode and false after it, so the loading state
        /// covers the VDI check.
        /// </summary>
        public async Task CheckVdiMode()
        {
            _regionManager.RequestNavigate(RegionName.MainRegion, new Uri("SplashScreenView", UriKind.Relative));
            if (!_applicationSettingsCacheService.ApplicationParameters.AutomationMode)
                await Task.Delay(TimeSpan.FromMilliseconds(1000));//just so they can see the pretty colors

            _splashScreenViewModel.IsLoading = true;
            if (!_applicationSettingsCacheService.ApplicationParameters.AutomationMode)
                await Task.Delay(TimeSpan.FromMilliseconds(3200));
            _vdiModeService.EstablishVdiMode();
            _splashScreenViewModel.IsLoading = false;
            _splashScreenViewModel.CheckVdiModeComplete = true;
            // SetVdi runs before Load, so the reloaded cache reads the settings after the VDI
            // values are stored.
            _applicationSettingFileManager.SetVdi(_vdiModeService.VdiMode, _vdiModeService.UseRpcProxy);
            _applicationSettingsCacheService.Load();
            // AutomationMode is read again after Load, so the reloaded value decides whether this
            // last pause happens.
            if (!_applicationSettingsCacheService.ApplicationParameters.AutomationMode)
                await Task.Delay(TimeSpan.FromMilliseconds(500));
        }
    }
}
