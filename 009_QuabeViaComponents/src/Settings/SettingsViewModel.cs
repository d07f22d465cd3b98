/*
 * Hosts the settings screen: it holds the list of settings pages, tracks which one is selected,
 * and forwards load and unload to that page. OpenMode chooses the page shown on the next OnLoaded
 * and is put back to Default on unload. Switching pages asks the current page to unload first. A
 * page that returns false from OnUnloaded keeps the selection and also stops the whole screen from
 * unloading. Loading navigates the working region to the settings view, and unloading saves the
 * application settings cache.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using DrameNix.Common;
using QuabeVia.Components.Neighbor;
using C9Theme;
using QuabeVia.Components.Settings.Application;
using QuabeVia.Components.Settings.AudioWizardNew;
using QuabeVia.Components.Settings.ButtonBoard;
using QuabeVia.Components.Settings.ClickToCall;
using QuabeVia.Components.Settings.CloudDialtone;
using QuabeVia.Components.Settings.CloudHub;
using QuabeVia.Components.Settings.FunctionKeys;
using QuabeVia.Components.Settings.Groups;
using QuabeVia.Components.Settings.Notifications;
using Prism.Commands;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Enums;
using DrameNix.Common.Components.ApplicationConfiguration;
using Prism.Regions;

namespace QuabeVia.Components.Settings
{
    public class SettingsViewModel : SelectableViewModelBase, ISettingsViewModel
    {
        /// <summary>
        /// Chooses the page OnLoaded opens. Each named value maps to one page interface, and
        /// Default or any other value opens the audio wizard page.
        /// </summary>
        public enum SettingsMode
        {
            Default,
            AudioWizard,
            ButtonBoard,
            CDT,
            FunctionKeys,
            Neighbors,
            Application
        };

        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IClickToCallSettingsViewModel _clickToCallSettingsViewModel;
        private readonly ICloudDialtoneSettingsViewModel _cloudDialtoneSettingsViewModel;
        private readonly ICloudHubSettingsViewModel _cloudHubSettingsViewModel;
        private readonly ICloudHubVersionMismatchSettingsViewModel _cloudHubVersionMismatchSettingsViewModel;
        private readonly IRegionManager _regionManager;
        /// <summary>
        /// The audio wizard page found in SettingsViewModels at construction, or null if the list
        /// held none.
        /// </summary>
        private readonly ISelectableViewModel _defaultViewModel;

        private ISelectableViewModel _selectedViewModel;

        /// <summary>
        /// Changed only through ChangeSelectedViewModel, which unloads the old page and loads the
        /// new one around the assignment.
        /// </summary>
        public ISelectableViewModel SelectedViewModel
        {
            get { return _selectedViewModel; }
            private set { SetProperty(ref _selectedViewModel, value); }
        }

        /// <summary>
        /// Calls ChangeSelectedViewModel with the page passed as the command parameter. A refused
        /// switch leaves the current page selected.
        /// </summary>
        public ICommand SelectCommand { get; set; }
        public ObservableCollection<ISelectableViewModel> SettingsViewModels { get; set; }

        /// <summary>
        /// Set by callers before the screen loads, read once in OnLoaded and reset to Default in
        /// OnUnloaded.
        /// </summary>
        public SettingsMode OpenMode { get; set; }

        public SettingsViewModel(IUserInfoCacheService userInfoCacheService,
                                 IApplicationSettingsCacheService applicationSettingsCacheService,
                                 IUserPreferenceCacheService userPreferenceCacheService,
                                 IApplicationViewModel applicationViewModel,
                                 IGroupsViewModel broadcastGroupsViewModel,
                                 IAudioWizardViewModel audioWizardViewModel,
                                 INotificationsViewModel notificationsViewModel,
                                 IButtonBoardPresenter buttonBoardPresenter,
                                 IClickToCallSettingsViewModel clickToCallSettingsViewModel,
                                 ICloudDialtoneSettingsViewModel cloudDialtoneSettingsViewModel,
                                 IExitApplicationViewModel exitApplicationViewModel,
                                 ICloudHubSettingsViewModel cloudHubSettingsViewModel,
                                 ICloudHubVersionMismatchSettingsViewModel cloudHubVersionMismatchSettingsViewModel,
                                 IFunctionKeySettingsViewModel functionKeySettingsViewModel,
                                 IDynamicNeighborsViewModel dynamicNeighborsViewModel,
                                 IRegionManager regionManager)
        {
            _userInfoCacheService = userInfoCacheService;
            _applicationSettingsCacheService = applicationSettingsCacheService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _clickToCallSettingsViewModel = clickToCallSettingsViewModel;
            _cloudDialtoneSettingsViewModel = cloudDialtoneSettingsViewModel;
            _cloudHubSettingsViewModel = cloudHubSettingsViewModel;
            _cloudHubVersionMismatchSettingsViewModel = cloudHubVersionMismatchSettingsViewModel;
            _regionManager = regionManager;

            // The presenter is initialized before its ViewModel property is read into the list
            // below.
            buttonBoardPresenter.Initialize();

            // OnLoaded looks pages up in this list by interface and takes the first match.
            SettingsViewModels = new ObservableCollection<ISelectableViewModel>
            {
                audioWizardViewModel,
                applicationViewModel,
                buttonBoardPresenter.ViewModel,
                cloudHubVersionMismatchSettingsViewModel,
                functionKeySettingsViewModel,
                clickToCallSettingsViewModel,
                cloudDialtoneSettingsViewModel,
                notificationsViewModel,
                dynamicNeighborsViewModel,
                exitApplicationViewModel
            };

            _defaultViewModel = SettingsViewModels.OfType<IAudioWizardViewModel>().FirstOrDefault();

            SelectCommand = new DelegateCommand<ISelectableViewModel>(vm => { ChangeSelectedViewModel(vm); });
        }

        public override void OnLoaded()
        {
            // Each case finds the first page of the wanted interface. If none exists,
            // FirstOrDefault yields null and ChangeSelectedViewModel is asked to select nothing.
            switch (OpenMode)
            {
                case SettingsMode.AudioWizard:
                    {
                        ChangeSelectedViewModel(SettingsViewModels.OfType<IAudioWizardViewModel>().FirstOrDefault());
                        break;
                    }
                case SettingsMode.ButtonBoard:
                    {
                        ChangeSelectedViewModel(SettingsViewModels.OfType<IButtonBoardViewModel>().FirstOrDefault());
                        break;
                    }
                case SettingsMode.CDT:
                    {
                        ChangeSelectedViewModel(SettingsViewModels.OfType<ICloudDialtoneSettingsViewModel>().FirstOrDefault());
                        break;
                    }
                case SettingsMode.FunctionKeys:
                    {
                        ChangeSelectedViewModel(SettingsViewModels.OfType<IFunctionKeySettingsViewModel>().FirstOrDefault());
                        break;
                    }
                case SettingsMode.Neighbors:
                    {
                        ChangeSelectedViewModel(SettingsViewModels.OfType<IDynamicNeighborsViewModel>().FirstOrDefault());
                        break;
                    }
                case SettingsMode.Application:
                    {
                        ChangeSelectedViewModel(SettingsViewModels.OfType<IApplicationViewModel>().FirstOrDefault());
                        break;
                    }
                case SettingsMode.Default:
                default:
                    ChangeSelectedViewModel(_defaultViewModel);
                    break;
            }

            //RequestNavigate has to be done after all the viewmodels are loaded
            _regionManager.RequestNavigate(RegionName.WorkingRegion, new Uri("SettingsView", UriKind.Relative));
            
            base.OnLoaded();
        }

        /// <summary>
        /// OpenMode reset and the settings save happen first in every case. Returns false when the
        /// selected page refuses to unload; because of &amp;&amp; the base OnUnloaded then does not
        /// run, and the caller sees the unload refused.
        /// </summary>
        public override bool OnUnloaded()
        {
            //Set default mode for next time
            OpenMode = SettingsMode.Default;

            _applicationSettingsCacheService.Save();           

            // Selecting null unloads the current page without loading another.
            return ChangeSelectedViewModel(null) && base.OnUnloaded();
        }

        /// <summary>
        /// Unloads the current page and, only if it agrees or there was none, makes newViewModel
        /// the selection and loads it. Returns whether the switch happened.
        /// </summary>
        private bool ChangeSelectedViewModel(ISelectableViewModel newViewModel)
        {
            // With no current page the ?. yields null, which ?? turns into false, so nothing
            // cancels. If OnUnloaded returns false, the negation gives true and the switch is
            // cancelled.
            bool cancelNavigation = !SelectedViewModel?.OnUnloaded() ?? false;
            if (!cancelNavigation)
            {
                SelectedViewModel = newViewModel;
                SelectedViewModel?.OnLoaded();
            }
            else if(newViewModel != null)
            {
                // On a refused switch the requested page is marked unselected again, so its
                // Selected flag matches SelectedViewModel.
                newViewModel.Selected = false;
            }

            return !cancelNavigation;
        }
    }
}
