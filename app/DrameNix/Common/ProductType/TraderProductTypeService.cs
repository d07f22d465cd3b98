/*
 * Holds the active product profile and publishes changes to it for binding. It starts out
 * unspecified. OnInitializeProductType picks the real profile after user preferences are
 * available, and OnTearDownProductType sets it back to the factory's unspecified profile.
 */
namespace DrameNix.Common.ProductType
{
    using Prism.Ioc;
    using Prism.Mvvm;

    using DrameNix.Common.Components.UserPreferences;
    using DrameNix.Common.Models;

    public class TraderProductTypeService : BindableBase, ITraderProductTypeService
    {
        #region Fields

        private readonly ITraderProductTypeFactory _traderProductFactory;
        private readonly IApplicationParameters _applicationParameters;
        private readonly IContainerProvider _containerProvider;
        /// <summary>
        /// The constructor assigns its own UnspecifiedProductType instance, which is a different
        /// object from the one the factory returns on teardown.
        /// </summary>
        private ITraderProductType _currentProductType;
        private IUserPreferenceCacheService _userPreferenceCacheService;

        #endregion

        public TraderProductTypeService(ITraderProductTypeFactory traderProductFactory, IApplicationParameters applicationParameters, IContainerProvider containerProvider)
        {
            _traderProductFactory = traderProductFactory;
            _applicationParameters = applicationParameters;
            _containerProvider = containerProvider;

            // initially, product type is unspecified before we load the user preferences.
            _currentProductType = new UnspecifiedProductType();
        }

        #region Public Methods

        /// <summary>
        /// An explicit application parameter takes precedence. Otherwise the saved AppType is used,
        /// falling back to Unspecified. The chosen profile is wrapped as enforced Instant Voice for
        /// a Symphony login, unless the type is already InstantVoice.
        /// </summary>
        public void OnInitializeProductType(bool isSymphonyLogin)
        {
            // Resolve here to avoid unity circular loop
            if (_userPreferenceCacheService == null)
            {
                // The user preference cache must be resolvable from the container by the time this
                // method first runs.
                _userPreferenceCacheService = _containerProvider.Resolve<IUserPreferenceCacheService>();
            }

            // Get the last saved product type when launching the app
            var productType = DrameNix.Common.ProductType.ProductType.Unspecified;
            if (!_applicationParameters.ProductType.HasValue)
            {
                // A saved number that has no matching enum member is ignored, so the type stays
                // Unspecified.
                if (System.Enum.IsDefined(typeof(DrameNix.Common.ProductType.ProductType), _userPreferenceCacheService.General.AppType))
                {
                    productType = (DrameNix.Common.ProductType.ProductType)_userPreferenceCacheService.General.AppType;
                }
            }
            else
            {
                productType = _applicationParameters.ProductType.Value;
            }
            
            var productTypeService = _traderProductFactory.GetProductType(productType);

            // The check looks at the enum value, not the profile. An Unspecified user logging in
            // through Symphony still gets the enforced wrapper, placed around the unspecified
            // profile.
            if (isSymphonyLogin && productType != DrameNix.Common.ProductType.ProductType.InstantVoice)
            {
                productTypeService = _traderProductFactory.EnforceProductTypeChange(productTypeService, DrameNix.Common.ProductType.ProductType.InstantVoiceEnforced);
            }
            
            CurrentProductType = productTypeService;
        }

        public void OnTearDownProductType()
        {
            CurrentProductType = _traderProductFactory.GetProductType(DrameNix.Common.ProductType.ProductType.Unspecified);
        }

        public ITraderProductType CurrentProductType
        {
            get => _currentProductType;
            // SetProperty raises PropertyChanged only when a different profile instance is
            // assigned.
            private set => SetProperty(ref _currentProductType, value);
        }

        #endregion
    }
}
