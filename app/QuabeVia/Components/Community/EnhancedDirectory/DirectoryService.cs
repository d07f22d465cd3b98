/*
 * Decides whether the enhanced directory can be used and sends user actions into it. Initialize
 * checks the product type, resolves LoginUrl and probes the directory to set IsAvailable, and
 * OnLogOff clears that flag again. The navigation methods store an
 * EnhancedDirectoryNavigationRequest in a bindable property, then switch the main view to the
 * community view model, so the request is already in place when that view is shown. AddUser and
 * AddGroup fetch a directory entry and the current groups at the same time. They wrap the results
 * in a global search item and run that item's action command.
 */
using DrameNix.Common;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.ConnectionAmountControl;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.EnhancedDirectory;
using DrameNix.Common.Models.Directory;
using DrameNix.Common.Models.Groups;
using DrameNix.Common.ProductType;
using C9Logging.Contracts;
using QuabeVia.Components;
using QuabeVia.Components.DialBoard;
using QuabeVia.Components.ExtensionAppearances;
using QuabeVia.Components.GlobalSearch.ButtonCreation;
using QuabeVia.Components.GlobalSearch.SearchResults;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QuabeVia.Components.Community.EnhancedDirectory
{
    /// <summary>
    /// Raises change notifications through BindableBase for IsAvailable and NavigationRequest so
    /// bound views can follow them.
    /// </summary>
    public class DirectoryService : BindableBase, IDirectoryService
    {
        /// <summary>
        /// The main and community view models arrive as Lazy and are only created on the first
        /// .Value access, when a method that uses them runs.
        /// </summary>
        public DirectoryService(
            IChainableService chainableService,
            IRestCallService restCallService,
            ILogService logService,
            IApplicationSettingsCacheService applicationSettingsCacheService,
            IUserInfoCacheService userInfoCacheService,
            Lazy<IMainViewModel> mainViewModel,
            Lazy<ICommunityViewModel> communityViewModel,
            INotificationService notificationService,
            ISpeedDialExtensionManagerFactory speedDialExtensionManagerFactory,
            IUserPreferenceCacheService userPreferenceCacheService,
            IConnectionCountController connectionCountController,
            IAudioDeviceManager audioDeviceManager,
            ITraderProductTypeService productTypeService)
        {
            _chainableService = chainableService;
            _restCallService = restCallService;
            _logService = logService;
            _applicationSettingsCacheService = applicationSettingsCacheService;
            _userInfoCacheService = userInfoCacheService;
            _mainViewModel = mainViewModel;
            _communityViewModel = communityViewModel;
            _notificationService = notificationService;
            _speedDialExtensionManagerFactory = speedDialExtensionManagerFactory;
            _userPreferenceCacheService = userPreferenceCacheService;
            _connectionCountController = connectionCountController;
            _audioDeviceManager = audioDeviceManager;
            _productTypeService = productTypeService;
            // Starts with an OpenDefault request so NavigationRequest is never null before the first
            // navigation.
            NavigationRequest = new EnhancedDirectoryNavigationRequest(EnhancedDirectoryNavigationRequestType.OpenDefault, string.Empty);
        }

        private readonly IChainableService _chainableService;
        private readonly IRestCallService _restCallService;
        private readonly ILogService _logService;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly Lazy<IMainViewModel> _mainViewModel;
        private readonly Lazy<ICommunityViewModel> _communityViewModel;
        private readonly INotificationService _notificationService;
        private readonly ISpeedDialExtensionManagerFactory _speedDialExtensionManagerFactory;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IConnectionCountController _connectionCountController;
        private readonly IAudioDeviceManager _audioDeviceManager;
        private readonly ITraderProductTypeService _productTypeService;

        /// <summary>
        /// Stays false until Initialize gets a successful availability check, and is reset to false
        /// by OnLogOff.
        /// </summary>
        private bool _isAvailable;
        public bool IsAvailable
        {
            get => _isAvailable; 
            private set => SetProperty(ref _isAvailable, value);
        }

        /// <summary>
        /// Stays null when Initialize returns early because the product type does not allow the
        /// directory.
        /// </summary>
        public string LoginUrl { get; private set; }

        /// <summary>
        /// Leaves the directory by switching the main view back to the button pad.
        /// </summary>
        public void CloseDirectory()
        {
            _mainViewModel.Value.CloseOpenInterfacesAndChangeView(_mainViewModel.Value.ButtonPadViewModel);
        }

        /// <summary>
        /// The view switch happens before any checks, so the button pad is shown even when no call
        /// can be placed.
        /// </summary>
        public void DialToneCall(string numberToDial)
        {
            _mainViewModel.Value.CloseOpenInterfacesAndChangeView(_mainViewModel.Value.ButtonPadViewModel);
            var cloudDialToneExtension = _speedDialExtensionManagerFactory.GetDefaultRegisteredExtension();

            // A call needs both a registered default extension and a dial tone product other than
            // FeatureDisabled; otherwise only a warning is logged.
            if (cloudDialToneExtension == null || _userPreferenceCacheService.General.DialToneProduct == DialPlanProduct.FeatureDisabled)
            {
                _logService.Warn($"User cannot make dial tone calls. {(cloudDialToneExtension == null ? "There are no registered extensions." : string.Empty)} Dial tone product: {_userPreferenceCacheService.General.DialToneProduct}");
                return;
            }

            // Dials through the default cloud dial tone audio device, passing an empty string and
            // two nulls for the remaining arguments.
            _speedDialExtensionManagerFactory.InvokeNumber(_audioDeviceManager.CloudDialToneDefaultDevice, cloudDialToneExtension, numberToDial, string.Empty, null, null);
        }

        /// <summary>
        /// Sets an OpenById request for the given id, then shows the community view.
        /// </summary>
        public void ViewInDirectory(string stlxId)
        {
            NavigationRequest = new EnhancedDirectoryNavigationRequest(EnhancedDirectoryNavigationRequestType.OpenById, stlxId);
            _mainViewModel.Value.CloseOpenInterfacesAndChangeView(_communityViewModel.Value);
        }

        /// <summary>
        /// Same flow as ViewInDirectory, but with a Search request carrying the raw query text.
        /// </summary>
        public async Task OpenInEnhancedDirectorySearch(string searchQuery)
        {
            NavigationRequest = new EnhancedDirectoryNavigationRequest(EnhancedDirectoryNavigationRequestType.Search, searchQuery);
            _mainViewModel.Value.CloseOpenInterfacesAndChangeView(_communityViewModel.Value);
        }

        /// <summary>
        /// Shared, static query parameters (cmd=group, action=user) for the groups request made by
        /// both AddUser and AddGroup.
        /// </summary>
        private static readonly Dictionary<string, string> GetUserGroupsRestParameters = new Dictionary<string, string>() { { "cmd", "group" }, { "action", "user" } };

        public async Task AddUser(EnhancedDirectoryAddParameters parameters)
        {
            // The directory lookup is started but not awaited yet, so it runs while the groups
            // request below is awaited. The query parameters are URI-escaped and added to the end
            // of the endpoint.
            var getTask = _restCallService.GetFromDirectory<DirectoryUserGetDto>(parameters.QueryEndpoint + Uri.EscapeDataString(parameters.QueryPullParameters));
            var getUserGroups = await _restCallService.GetAsync<Group>(GetUserGroupsRestParameters, $"DirectoryService: error while deserializing received rest data to Group");
            var user = await getTask;
            // A null lookup result ends the method silently, with no notification.
            if (user == null)
            {
                return;
            } 
            var directoryGroupItem = new GlobalSearchDirectoryUserItem(getUserGroups.Data.ToList(), user.AsDirectoryUser(), _chainableService, _restCallService, _notificationService, _mainViewModel.Value, this, _userInfoCacheService.Value.LoginInfo, _connectionCountController, _logService);
            // When the item reports that its action cannot run, for example with no shared groups
            // per the message, a warning notification is shown instead.
            if (!directoryGroupItem.CanExecuteAction)
            {
                _notificationService.Publish("It is not possible to add a User with no shared groups.", DrameNix.Common.Components.Notifications.NotificationLevel.Warning);
                return;
            }
            // Runs the item's add action through its command with a null parameter.
            directoryGroupItem.ExecuteActionCommand.Execute(null);
        }

        public async Task AddGroup(EnhancedDirectoryAddParameters parameters)
        {
            var getTask = _restCallService.GetFromDirectory<DirectoryGroupGetDto>(parameters.QueryEndpoint + Uri.EscapeDataString(parameters.QueryPullParameters));
            var getUserGroups = await _restCallService.GetAsync<Group>(GetUserGroupsRestParameters, $"DirectoryService: error while deserializing received rest data to Group");
            var group = await getTask;
            if (group == null)
            {
                return;
            }
            // Copies the groups into a list, which is then handed to the group item.
            var userGroups = getUserGroups.Data.ToList();

            var directoryGroupItem = new GlobalSearchDirectoryGroupItem(_userInfoCacheService.Value.LoginInfo, _mainViewModel.Value, userGroups, group.AsDirectoryGroup(), this, _chainableService, _restCallService, _notificationService, _connectionCountController, _logService);
            if (!directoryGroupItem.CanExecuteAction)
            {
                // The warning includes the group name that the item exposes.
                _notificationService.Publish("It is not possible to add Group: " + directoryGroupItem.GroupName, DrameNix.Common.Components.Notifications.NotificationLevel.Warning);
                return;
            }
            directoryGroupItem.ExecuteActionCommand.Execute(null);
        }

        public async Task Initialize(IUserInfo userInfo)
        {
            try
            {
                // When the current product type does not allow the directory, the method returns
                // before LoginUrl is set or any probe is made.
                if (!_productTypeService.CurrentProductType.AllowDirectory)
                {
                    IsAvailable = false;
                    return;
                }

                // The application setting takes priority. Otherwise the URL comes from the first
                // user API named "enhancedDirectoryApp", and stays null if neither exists.
                LoginUrl = _applicationSettingsCacheService.ApplicationParameters.StreetLinxDirectory ?? _userInfoCacheService.Value.Apis.FirstOrDefault(x => x.Name == "enhancedDirectoryApp")?.Url;

                // Availability follows the live probe result, not the backend's IsDirectoryEnabled
                // flag.
                IsAvailable = await _restCallService.CheckDirectoryAvailability();

                // A mismatch between the backend flag and the probe is only logged; it does not
                // change IsAvailable.
                if (userInfo.ReadOnlySettings.IsDirectoryEnabled && !IsAvailable)
                {
                    _logService.Warn($"BE indicates that Directory is enabled, but the Directory check failed");
                }
                else if (!userInfo.ReadOnlySettings.IsDirectoryEnabled && IsAvailable)
                {
                    _logService.Warn($"BE indicates that Directory is not enabled, but the Directory check is successful");
                }
            }
            catch (Exception e)
            {
                // Any exception is logged as a warning and swallowed. If it is thrown before the
                // probe completes, IsAvailable keeps its previous value.
                _logService.Warn(e);
            } 
        }

        private EnhancedDirectoryNavigationRequest _navigationRequest;
        /// <summary>
        /// Replaced by each navigation method. Change notifications fire only when the new request
        /// differs from the stored one.
        /// </summary>
        public EnhancedDirectoryNavigationRequest NavigationRequest
        { 
            get => _navigationRequest;
            set => SetProperty(ref _navigationRequest, value);
        }

        public ITraderProductTypeService ProductTypeService => _productTypeService;

        /// <summary>
        /// Only availability is reset here; LoginUrl and NavigationRequest keep their last values
        /// until the next Initialize or navigation.
        /// </summary>
        public void OnLogOff()
        {
            IsAvailable = false;
        }
    }
}
