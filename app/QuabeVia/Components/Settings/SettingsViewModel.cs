/*
 * Drives the settings area by holding the ordered page view models, tracking the one selected
 * page, and switching pages only through ChangeSelectedViewModel, which lets the outgoing page
 * veto the change. A caller sets OpenMode before loading. OnLoaded then syncs the neighbours page
 * visibility with the product type, selects the requested page, resets the mode and navigates the
 * working region to the settings view. SelectCommand sends list clicks through the same switch,
 * and OnUnloaded saves the application settings cache and unloads the current page.
 */
using Prism.Commands;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using QuabeVia.Components.Neighbor;
using QuabeVia.Components.Settings.Application;
using QuabeVia.Components.Settings.CloudHub;
using QuabeVia.Components.Settings.AudioWizardNew;
using QuabeVia.Components.Settings.FunctionKeys;
using QuabeVia.Components.Settings.Notifications;
using QuabeVia.Components.Settings.Theme;
using DrameNix.Common;
using DrameNix.Common.ProductType;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.UserPreferences;
using C9CallTypes.CloudDialTone.Wpf.Settings;
using C9CallTypes.Group.Wpf.Settings;
using C9CallTypes.Pbx.Wpf.Settings;
using C9CloudHub.Wpf;
using Prism.Regions;
using C9ButtonBoard.Wpf.Settings;
using C9ButtonBoard.Contracts;

namespace QuabeVia.Components.Settings
{
	public class SettingsViewModel : SelectableViewModelBase, ISettingsViewModel
	{
		private ISelectableViewModel _selectedViewModel;
		private readonly IUserInfoCacheService _userInfoCacheService;
		private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
		private readonly IUserPreferenceCacheService _userPreferenceCacheService;
		private readonly IClickToCallSettingsViewModel _clickToCallSettingsViewModel;
		private readonly ICloudDialtoneSettingsViewModel _cloudDialtoneSettingsViewModel;
		private readonly ICloudHubSettingsViewModel _cloudHubSettingsViewModel;
		private readonly IRegionManager _regionManager;
		/// <summary>
		/// Captured once from the initial list. If no audio page were present it would be null, and
		/// a default open would unload the current page and select nothing.
		/// </summary>
		private readonly ISelectableViewModel _defaultViewModel;
		private readonly ICloudHubVersionMismatchSettingsViewModel _cloudHubVersionMismatchSettingsViewModel;
		private readonly ITraderProductTypeService _productTypeService;

		public SettingsViewModel(IUserInfoCacheService userInfoCacheService, IApplicationSettingsCacheService applicationSettingsCacheService, IUserPreferenceCacheService userPreferenceCacheService, IApplicationViewModel applicationViewModel, IGroupsViewModel broadcastGroupsViewModel, IAudioWizardViewModel audioWizardViewModel, INotificationsViewModel notificationsViewModel, IButtonBoardPresenter buttonBoardPresenter, IButtonBoardViewModel buttonBoardViewModel, IClickToCallSettingsViewModel clickToCallSettingsViewModel, ICloudDialtoneSettingsViewModel cloudDialtoneSettingsViewModel, IExitApplicationViewModel exitApplicationViewModel, ICloudHubSettingsViewModel cloudHubSettingsViewModel, ICloudHubVersionMismatchSettingsViewModel cloudHubVersionMismatchSettingsViewModel, IFunctionKeySettingsViewModel functionKeySettingsViewModel, IDynamicNeighborsViewModel dynamicNeighborsViewModel, ITraderProductTypeService productTypeService, IRegionManager regionManager)
		{
			_userInfoCacheService = userInfoCacheService;
			_applicationSettingsCacheService = applicationSettingsCacheService;
			_userPreferenceCacheService = userPreferenceCacheService;
			_clickToCallSettingsViewModel = clickToCallSettingsViewModel;
			_cloudDialtoneSettingsViewModel = cloudDialtoneSettingsViewModel;
			_cloudHubSettingsViewModel = cloudHubSettingsViewModel;
			_cloudHubVersionMismatchSettingsViewModel = cloudHubVersionMismatchSettingsViewModel;
			_productTypeService = productTypeService;
			_regionManager = regionManager;
			
			// The presenter is initialised here during construction and is not kept in a field.
			buttonBoardPresenter.Initialize();

			// The order of this list is the order of the settings pages. The theme and groups view
			// models are not included in it.
			SettingsViewModels = new ObservableCollection<ISelectableViewModel>
			{
				audioWizardViewModel,
				applicationViewModel,
				buttonBoardViewModel,
				cloudHubSettingsViewModel,
				cloudHubVersionMismatchSettingsViewModel,
				functionKeySettingsViewModel,
				clickToCallSettingsViewModel,
				cloudDialtoneSettingsViewModel,
				notificationsViewModel,
				dynamicNeighborsViewModel,
				exitApplicationViewModel
			};

			// The audio page is the one shown when no open mode is requested.
			_defaultViewModel = SettingsViewModels.OfType<IAudioWizardViewModel>().FirstOrDefault();
			// The bool from the switch is dropped here, so a vetoed click shows only through the
			// clicked page's Selected flag being cleared.
			SelectCommand = new DelegateCommand<ISelectableViewModel>(vm => { ChangeSelectedViewModel(vm); });
		}

		/// <summary>
		/// The private setter keeps every change inside ChangeSelectedViewModel, so each change is
		/// paired with the unload and load calls on the pages, and SetProperty raises the change
		/// notification.
		/// </summary>
		public ISelectableViewModel SelectedViewModel
		{
			get { return this._selectedViewModel; }
			private set { this.SetProperty(ref this._selectedViewModel, value); }
		}

		public ICommand SelectCommand { get; set; }
		/// <summary>
		/// Replacing this collection after construction would not update _defaultViewModel, which
		/// still points at the page found in the original list.
		/// </summary>
		public ObservableCollection<ISelectableViewModel> SettingsViewModels { get; set; }
		
		public SettingsMode OpenMode { get; set; }
		/// <summary>
		/// Each mode other than Default names one page interface that OnLoaded looks up in the
		/// list, and CDT selects the cloud dial tone page.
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
		}

		public override void OnLoaded()
		{
			// The neighbours page visibility is synced to the current product type on every load.
			if (SettingsViewModels.Any(a =>(a is IDynamicNeighborsViewModel) && ((IDynamicNeighborsViewModel)a).Visible != _productTypeService.CurrentProductType.AllowNeighbors))
			{
				// The Any check above guarantees a neighbours page exists, so First cannot throw
				// here.
				SettingsViewModels.First(a => a is IDynamicNeighborsViewModel).Visible = _productTypeService.CurrentProductType.AllowNeighbors;
			}

			switch (OpenMode)
			{
				case SettingsMode.AudioWizard:
					// FirstOrDefault yields null when the requested page is absent. In that case
					// the current page is unloaded and nothing is selected.
					ChangeSelectedViewModel(SettingsViewModels.OfType<IAudioWizardViewModel>().FirstOrDefault());
					break;
				case SettingsMode.ButtonBoard:
					ChangeSelectedViewModel(SettingsViewModels.OfType<IButtonBoardViewModel>().FirstOrDefault());
					break;
				case SettingsMode.CDT:
					ChangeSelectedViewModel(SettingsViewModels.OfType<ICloudDialtoneSettingsViewModel>().FirstOrDefault());
					break;
				case SettingsMode.FunctionKeys:
					ChangeSelectedViewModel(SettingsViewModels.OfType<IFunctionKeySettingsViewModel>().FirstOrDefault());
					break;
				case SettingsMode.Neighbors:
					ChangeSelectedViewModel(SettingsViewModels.OfType<IDynamicNeighborsViewModel>().FirstOrDefault());
					break;
				case SettingsMode.Application:
					ChangeSelectedViewModel(SettingsViewModels.OfType<IApplicationViewModel>().FirstOrDefault());
					break;
				case SettingsMode.Default:
				// Default also catches values outside the enum, such as a cast integer.
				default:
					ChangeSelectedViewModel(_defaultViewModel);
					break;
			}
			// OpenMode applies to a single load only, and then resets so that the next open shows
			// the default page.
			OpenMode = SettingsMode.Default;
			
			// Navigation runs on every load, after the page has been chosen and the mode reset.
			_regionManager.RequestNavigate(RegionName.WorkingRegion, new Uri("SettingsView", UriKind.Relative));

			base.OnLoaded();
		}

		/// <summary>
		/// The settings are saved even when the current page refuses to unload. In that case false
		/// is returned and the settings area stays open.
		/// </summary>
		public override bool OnUnloaded()
		{
			_applicationSettingsCacheService.Save();
			// With && the base unload runs only when the current page agreed to unload, and
			// passing null loads no new page.
			return ChangeSelectedViewModel(null) && base.OnUnloaded();
		}

		/// <summary>
		/// The current page can veto the switch by returning false from OnUnloaded. The new page's
		/// Selected flag is then cleared so the list selection reverts. Returns whether the switch
		/// happened.
		/// </summary>
		private bool ChangeSelectedViewModel(ISelectableViewModel newViewModel)
		{
			// When nothing is selected yet, the null-conditional yields null and ?? true lets the
			// switch proceed, so the first selection on load is never blocked.
			if (SelectedViewModel?.OnUnloaded() ?? true)
			{
				this.SelectedViewModel = newViewModel;
				// The null-conditional covers a null target, as passed by OnUnloaded or produced
				// when a page type is missing from the list.
				this.SelectedViewModel?.OnLoaded();
				return true;
			}
			// A vetoed switch to null, as from OnUnloaded, has no page flag to clear.
			if (newViewModel != null)
				newViewModel.Selected = false;
			return false;
		}
	}
}
