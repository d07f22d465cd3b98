/*
 * Chooses which sign-on screen the main region shows, based on the cached login settings. Setup
 * registers one view model as a singleton, plus its view, for the chosen mode, and always adds the
 * splash screen view afterwards. Navigate recomputes the same mode and requests the matching view
 * by name. Both rely on GetInitializedLoginState, so the two stay consistent as long as the
 * settings don't change between the calls.
 */
using DrameNix.Common;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Gateway;
using QuabeVia.Components.Authentication.LoginServices;
using QuabeVia.Components.Authentication.SAMLSso.Views;
using QuabeVia.Components.Authentication.SAMLSso.ViewModels;
using QuabeVia.Components.Authentication.SplashScreen;
using Prism.Ioc;
using Prism.Regions;
using System;

namespace QuabeVia.Components.Authentication
{
    public class LoginDependencySetupService : ILoginDependencySetupService
    {
        private readonly IContainerProvider _container;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        private readonly ILoginManager _loginManager;
        private readonly IRegionManager _regionManager;
        private bool _isSsoWithIwa;
        private bool _isSsoWithIdp;
        private readonly IVdiModeService _vdiModeService;
        private readonly ISplashScreenManager _splashScreenManager;

        C9DependencyBuilderHost _builder;

        public LoginDependencySetupService(IContainerProvider container,
                                           IRegionManager regionManager,
                                           IApplicationSettingsCacheService applicationSettingsCacheService,
                                           IGatewayService gatewayService,
                                           ILoginManager loginManager,
                                           IVdiModeService vdiModeService,
                                           ISplashScreenManager splashScreenManager)
        {
            _container = container;
            _regionManager = regionManager;
            _applicationSettingsCacheService = applicationSettingsCacheService;
            _loginManager = loginManager;
            _vdiModeService = vdiModeService;
            _splashScreenManager = splashScreenManager;
        }

        /// <summary>
        /// Must run before Navigate, because the view named there has to be registered first. The
        /// default branch covers both traditional login and the None state.
        /// </summary>
        public void Setup(C9DependencyBuilderHost builder)
        {
            var initializedLoginState = GetInitializedLoginState();
            switch (initializedLoginState)
            {
                case InitializedLoginState.WithIwa:
                {
                    // Registered as a singleton, so every resolution of the IWA view shares one
                    // view model instance.
                    builder.RegisterType<SpSsoIwaViewModel>()
                           .RegisterSingleton();
                    builder.RegisterType<SpSsoIwaView>();
                    // The region resolves the view lazily from the container when the region is
                    // populated, not at registration time.
                    _regionManager.RegisterViewWithRegion(RegionName.MainRegion, () => _container.Resolve<SpSsoIwaView>());
                }
                    break;
                case InitializedLoginState.WithIdp:
                {
                    builder.RegisterType<SpSsoIdpViewModel>()
                           .RegisterSingleton();
                    builder.RegisterType<SpSsoIdpView>();
                    _regionManager.RegisterViewWithRegion(RegionName.MainRegion, () => _container.Resolve<SpSsoIdpView>());
                }
                    break;
                default:
                {
                    builder.RegisterType<LoginViewModel>()
                           .RegisterSingleton();
                    builder.RegisterType<Login>();
                    _regionManager.RegisterViewWithRegion(RegionName.MainRegion, () => _container.Resolve<Login>());
                }

                    break;
            }

            // The builder is kept in a field; nothing else shown here reads it.
            _builder = builder;
            SetupSplashScreen(builder);
        }

        /// <summary>
        /// The splash screen is registered after the login view, whichever mode was chosen.
        /// </summary>
        private void SetupSplashScreen(C9DependencyBuilderHost builder)
        {
            builder.RegisterType<SplashScreenView>();
            _regionManager.RegisterViewWithRegion(RegionName.MainRegion, () => _container.Resolve<SplashScreenView>());
        }

        /// <summary>
        /// The relative URIs must name the views that Setup registered: SpSsoIwaView, SpSsoIdpView
        /// or Login.
        /// </summary>
        public void Navigate()
        {
            var initializedLoginState = GetInitializedLoginState();

            switch (initializedLoginState)
            {
                case InitializedLoginState.WithIwa:
                    _regionManager.RequestNavigate(RegionName.MainRegion, new Uri("SpSsoIwaView", UriKind.Relative));
                    break;
                case InitializedLoginState.WithIdp:
                    _regionManager.RequestNavigate(RegionName.MainRegion, new Uri("SpSsoIdpView", UriKind.Relative));
                    break;
                default:
                    _regionManager.RequestNavigate(RegionName.MainRegion, new Uri("Login", UriKind.Relative));
                    break;
            }
        }

        private InitializedLoginState GetInitializedLoginState()
        {
            // Traditional login means neither SP-initiated SSO nor IWA is enabled.
            var isTraditionalLogin =
                !_applicationSettingsCacheService.LoginSettings.SpInitiatedSsoEnabled &&
                !_applicationSettingsCacheService.LoginSettings.IwaEnabled;

            _isSsoWithIdp =
                _applicationSettingsCacheService.LoginSettings.SpInitiatedSsoEnabled && !_applicationSettingsCacheService.LoginSettings.IwaEnabled;

            // IWA takes precedence. With IwaEnabled true the result is WithIwa, even if
            // SpInitiatedSsoEnabled is also true.
            _isSsoWithIwa = _applicationSettingsCacheService.LoginSettings.IwaEnabled;

            // Worked cases: IWA on gives WithIwa; SSO on with IWA off gives WithIdp; both off
            // gives WithTraditionalLogin.
            if (_isSsoWithIwa)
            {
                return InitializedLoginState.WithIwa;
            }
            else if (_isSsoWithIdp)
            {
                return InitializedLoginState.WithIdp;
            }
            else if (isTraditionalLogin)
            {
                return InitializedLoginState.WithTraditionalLogin;
            }

            return InitializedLoginState.None;
        }
    }
}
