/*
 * Picks the login view and view model to register from the login manager's LoginType, adds that
 * view to the main region, and always adds a splash screen view after it. Setup registers the
 * types. Navigate later requests the view named for the same LoginType, so the two switches must
 * keep the same cases and mappings. Both read LoginType at call time, so a change between the two
 * calls would make them disagree.
 */
using DrameNix.Common;
using QuabeVia.Components.Authentication.LoginServices;
using QuabeVia.Components.Authentication.SAMLSso.ViewModels;
using QuabeVia.Components.Authentication.SAMLSso.Views;
using QuabeVia.Components.Authentication.SplashScreen;
using Prism.Ioc;
using Prism.Regions;
using System;


namespace QuabeVia.Components.Authentication
{
    /// <summary>
    /// Login dependency setup service.
    /// </summary>
    public class LoginDependencySetupService : ILoginDependencySetupService
    {
        /// <summary>
        /// Container.
        /// </summary>
        private readonly IContainerProvider _container;

        /// <summary>
        /// Region manager.
        /// </summary>
        private readonly IRegionManager _regionManager;

        /// <summary>
        /// Login Manager.
        /// </summary>
        private readonly ILoginManager _loginManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="LoginDependencySetupService"/> class.
        /// </summary>
        /// <param name="container">Container.</param>
        /// <param name="regionManager">Region Manager.</param>
        /// <param name="loginManager">Login Manager.</param>
        public LoginDependencySetupService(IContainerProvider container, IRegionManager regionManager, ILoginManager loginManager)
        {
            // The container is only used inside the region factories below, so views are resolved
            // when the region asks for them, after the builder registrations have been made.
            _container = container;
            _regionManager = regionManager;
            _loginManager = loginManager;
        }

        /// <summary>
        /// Setup.
        /// </summary>
        /// <param name="builder">Builder.</param>
        public void Setup(C9DependencyBuilderHost builder)
        {
            // Three branches: SSO maps to the Iwa view pair, SP_SSO to the Idp view pair, and
            // everything else to Login.
            switch (_loginManager.LoginType)
            {
                case InitializedLoginState.SSO:
                    builder.RegisterType<SpSsoIwaViewModel>().RegisterSingleton();
                    builder.RegisterType<SpSsoIwaView>();
                    // The lambda defers resolution to when MainRegion builds the view; resolving
                    // here could run before the type registered above is available.
                    _regionManager.RegisterViewWithRegion(RegionName.MainRegion,
                        () => _container.Resolve<SpSsoIwaView>());
                    break;
                case InitializedLoginState.SP_SSO:
                    builder.RegisterType<SpSsoIdpViewModel>().RegisterSingleton();
                    builder.RegisterType<SpSsoIdpView>();
                    _regionManager.RegisterViewWithRegion(RegionName.MainRegion,
                        () => _container.Resolve<SpSsoIdpView>());
                    break;
                // Default shares its branch with any LoginType value not listed, so a new enum
                // value falls back to the plain Login view.
                case InitializedLoginState.Default:
                default:
                    builder.RegisterType<LoginViewModel>().RegisterSingleton();
                    builder.RegisterType<Login>();
                    _regionManager.RegisterViewWithRegion(RegionName.MainRegion, () => _container.Resolve<Login>());
                    break;
            }

            // Runs for every login type and after the switch, so MainRegion is given both the
            // chosen login view and the splash screen view.
            SetupSplashScreen(builder);
        }

        private void SetupSplashScreen(C9DependencyBuilderHost builder)
        {
            builder.RegisterType<SplashScreenView>();
            _regionManager.RegisterViewWithRegion(RegionName.MainRegion, () => _container.Resolve<SplashScreenView>());
        }

        /// <summary>
        /// Navigates to login page.
        /// </summary>
        public void Navigate()
        {
            // Mirrors the Setup switch; each relative Uri is the type name of the view Setup added
            // to MainRegion for the same case.
            switch (_loginManager.LoginType)
            {
                case InitializedLoginState.SSO:
                    _regionManager.RequestNavigate(RegionName.MainRegion, new Uri("SpSsoIwaView", UriKind.Relative));
                    break;
                case InitializedLoginState.SP_SSO:
                    _regionManager.RequestNavigate(RegionName.MainRegion, new Uri("SpSsoIdpView", UriKind.Relative));
                    break;
                case InitializedLoginState.Default:
                default:
                    // The unlisted-value fallback matches Setup's, so Navigate always targets the
                    // view that Setup registered.
                    _regionManager.RequestNavigate(RegionName.MainRegion, new Uri("Login", UriKind.Relative));
                    break;
            }

        }
    }
}
