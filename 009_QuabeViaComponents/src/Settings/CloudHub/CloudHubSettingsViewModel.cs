/*
 * Settings view model that holds bindable flags for enabling, showing and saving the page, plus a
 * login service and a login data manager for the bound view. The login data manager is not
 * injected; it is pulled from the container on first access. OnLoaded is where that first access
 * happens, and it then raises a change notification so bindings that read LoginDataManager pick up
 * the resolved instance.
 */
using System;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState.CloudHub;
using QuabeVia.Components.Authentication.LoginServices;
using QuabeVia.Components.DialBoard;
using Prism.Ioc;

namespace QuabeVia.Components.Settings.CloudHub
{
    public class CloudHubSettingsViewModel : DirtySelectableViewModelBase, ICloudHubSettingsViewModel 
    {
        /// <summary>
        /// Stored from the constructor but not read anywhere in this class.
        /// </summary>
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly ICloudHubSettingsService _cloudHubSettingsService;
        private readonly IContainerProvider _containerProvider;
        
        /// <summary>
        /// Backing fields for the three bindable flags; SetProperty in each setter raises a change
        /// only when the new value differs from the stored one.
        /// </summary>
        private bool _canSave;
        private bool _enabled;
        private bool _visible;

        public ISoftLoginService SoftLoginService { get; }
        public Lazy<ILoginDataManager> LoginDataManager { get; }

        public CloudHubSettingsViewModel(IUserPreferenceCacheService userPreferenceCacheService, ICloudHubSettingsService cloudHubSettingsService, 
            ISoftLoginService softLoginService, IContainerProvider containerProvider)
        {
            _userPreferenceCacheService = userPreferenceCacheService;
            _cloudHubSettingsService = cloudHubSettingsService;
            _containerProvider = containerProvider; // Sidestep Prism DI for LoginDataManager.
            SoftLoginService = softLoginService;
            // The factory runs once, on the first read of LoginDataManager.Value, and the result
            // is reused on every later read.
            LoginDataManager = new Lazy<ILoginDataManager>(() => _containerProvider.Resolve<ILoginDataManager>());
        }

        public override bool Enabled 
        { 
            get => _enabled; 
            set => SetProperty(ref _enabled, value);
        }
        
        public override bool Visible 
        { 
            get => _visible; 
            set => SetProperty(ref _visible, value);
        }
        
        public bool CanSave 
        { 
            get => _canSave; 
            set => SetProperty(ref _canSave, value);
        }

        public override void OnLoaded()
        {
            // Reading Value forces the resolve; the change notification is raised only when the
            // container returns a non-null instance.
            if (LoginDataManager.Value != null)
                RaisePropertyChanged(nameof(LoginDataManager));
        }
    }
}
