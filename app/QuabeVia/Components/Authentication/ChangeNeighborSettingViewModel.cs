/*
 * View model for a prompt where the user turns the neighbor setting on or off and can choose to
 * suppress future prompts. OnLoaded copies the current neighbor state and suppress flag into
 * bindable properties. SubmitCommand pushes any changes back to the dynamic neighbors view model.
 * It then navigates to touch setup or to the main view, and finally persists the suppress flag
 * only if it changed. OnLoaded must run before submit, so the comparisons in SubmitCommand start
 * from loaded values.
 */
using System;
using C9Logging.Contracts;
using DrameNix.Common;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Events;
using QuabeVia.Components.Neighbor;
using C9Theme;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using System.Windows.Input;

namespace QuabeVia.Components.Authentication
{
    public class ChangeNeighborSettingViewModel : Prism.Mvvm.BindableBase, IChangeNeighborSettingViewModel
    {
        private readonly IDynamicNeighborsViewModel _dynamicNeighborsViewModel;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly IRegionManager _regionManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        private readonly IAssemblyService _assemblyService;
        private readonly ILogService _logService;
        /// <summary>
        /// Bound to the on/off choice. OnLoaded sets it from AnyNeighborSettingOn.
        /// </summary>
        private bool _isNeighborEnabled;
        /// <summary>
        /// Bound to the remember-my-choice option. OnLoaded sets it from the settings cache.
        /// </summary>
        private bool _suppressChangeNeighborSetting;

        public ChangeNeighborSettingViewModel(IDynamicNeighborsViewModel dynamicNeighborsViewModel, IUserInfoCacheService userInfoCacheService,
            IRegionManager regionManager, IEventAggregator eventAggregator, IApplicationSettingsCacheService applicationSettingsCacheService,
            IAssemblyService assemblyService, ILogService logService, IApplicationSizeService applicationSizeService)
        {
            _dynamicNeighborsViewModel = dynamicNeighborsViewModel;
            _userInfoCacheService = userInfoCacheService;
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
            _applicationSettingsCacheService = applicationSettingsCacheService;
            _assemblyService = assemblyService;
            _logService = logService;
            ApplicationSizeService = applicationSizeService;

            SubmitCommand = new DelegateCommand(() =>
            {
                if (IsNeighborEnabled != _dynamicNeighborsViewModel.DynamicNeighborService.AnyNeighborSettingOn)
                {
                    logService.Kpi($"User set neighbor setting from the login modal. Value: {IsNeighborEnabled}");
                }

                // Sets the service flag before running the toggle and submit commands, so both see
                // the new value. When the value is unchanged, all three steps are skipped.
                if (IsNeighborEnabled != _dynamicNeighborsViewModel.DynamicNeighborService.AnyNeighborSettingOn)
                {
                    _dynamicNeighborsViewModel.DynamicNeighborService.AnyNeighborSettingOn = IsNeighborEnabled;
                    _dynamicNeighborsViewModel.ToggleAnyNeighborSettingCommand.Execute(null);
                    _dynamicNeighborsViewModel.SubmitCommand.Execute(null);
                }

                // A TouchEnabled with no value means touch mode was never chosen, so the user goes
                // to touch setup. LoginCompleted is published only on the main-view path.
                if (!_applicationSettingsCacheService.WindowSettings.TouchEnabled.HasValue)
                {
                    _regionManager.RequestNavigate(RegionName.MainRegion, new Uri("SetTouchSettingView", UriKind.Relative));
                }
                else
                {
                    ApplicationSizeService.TouchModeEnabled = _applicationSettingsCacheService.WindowSettings.TouchEnabled.Value;
                    _regionManager.RequestNavigate(RegionName.MainRegion, new Uri("MainView", UriKind.Relative));
                    _eventAggregator.GetEvent<LoginCompleted>().Publish(_userInfoCacheService.Value);
                }

                // The suppress flag is saved after navigation is requested. The SaveAsync call is
                // not awaited.
                if (_applicationSettingsCacheService.SuppressChangeNeighborSetting != SuppressChangeNeighborSetting)
                {
                    _logService.Kpi($"User selected 'Remember my choice' to suppress future prompts. Value: {SuppressChangeNeighborSetting}");
                    _applicationSettingsCacheService.SuppressChangeNeighborSetting = SuppressChangeNeighborSetting;
                    _applicationSettingsCacheService.SaveAsync();
                }
            });
        }

        public IApplicationSizeService ApplicationSizeService { get; }

        public bool IsNeighborEnabled
        {
            get { return _isNeighborEnabled; }
            set { SetProperty(ref _isNeighborEnabled, value); }
        }
        public string Version
        {
            get
            {
                return _assemblyService.GetAssemblyVersionObject().ToString(2);
            }
        }
        public ICommand SubmitCommand { get; }

        public void OnLoaded()
        {
            // The neighbor data is loaded first so that AnyNeighborSettingOn reflects it when read
            // on the next line.
            _dynamicNeighborsViewModel.LoadWithoutFresh();
            IsNeighborEnabled = _dynamicNeighborsViewModel.DynamicNeighborService.AnyNeighborSettingOn;
            // Writes the field directly and then raises the change itself, so the view refreshes
            // even when the value did not change.
            _suppressChangeNeighborSetting = _applicationSettingsCacheService.SuppressChangeNeighborSetting;
            RaisePropertyChanged(nameof(SuppressChangeNeighborSetting));
        }

        public bool SuppressChangeNeighborSetting
        {
            get { return _suppressChangeNeighborSetting; }
            set { SetProperty(ref _suppressChangeNeighborSetting, value); }
        }
    }
}
