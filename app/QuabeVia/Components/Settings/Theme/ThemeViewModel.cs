/*
 * Backs the theme settings panel through commands. UpdateThemeCommand sets the selected theme on
 * the injected IThemeService, and CloseFlyoutCommand publishes CloseFlyout with
 * FlyoutLocation.Right through the event aggregator. The view model itself keeps no theme state;
 * the service holds the selection.
 */
using System.Windows.Input;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Events;
using C9Theme;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;

namespace QuabeVia.Components.Settings.Theme
{

    public class ThemeViewModel : BindableBase, IThemeViewModel
    {
        #region Fields

        readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IRegionManager _regionManager;

        #endregion

        #region Constructors

        public ThemeViewModel(IRegionManager regionManager, IEventAggregator eventAggregator, IThemeService themeService,
                              IApplicationSettingsCacheService applicationSettingsCacheService)
        {
            ThemeService = themeService;
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
            _applicationSettingsCacheService = applicationSettingsCacheService;

            PreviousCommand = new DelegateCommand(OnPrevious);
            CloseFlyoutCommand = new DelegateCommand(OnCloseFlyout);
            // The parameter is unboxed straight to ThemeMode, so any value that does not hold that
            // enum or its underlying integer type throws.
            UpdateThemeCommand = new DelegateCommand<object>(OnThemeChanged);
            UnloadedCommand = new DelegateCommand(OnUnloaded);
        }

        #endregion

        #region Properties

        public ICommand UnloadedCommand { get; }

        public ICommand PreviousCommand { get; set; }
        public ICommand CloseFlyoutCommand { get; set; }
        public ICommand UpdateThemeCommand { get; private set; }

        public IThemeService ThemeService { get; set; }

        #endregion

        #region Methods

        private void OnCloseFlyout()
        {
            // Closing is left to whichever subscriber handles CloseFlyout; this model only names
            // the right-hand flyout.
            _eventAggregator.GetEvent<CloseFlyout>().Publish(FlyoutLocation.Right);
        }

        private void OnPrevious()
        {
        }

        private void OnThemeChanged(object theme)
        {
            // Setting SelectedTheme on the shared service is the whole theme change.
            ThemeService.SelectedTheme = (ThemeMode) theme;
        }

        private void OnUnloaded()
        {
        }

        #endregion
    }
}
