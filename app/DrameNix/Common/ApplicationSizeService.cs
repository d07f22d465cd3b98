// Stands in for ApplicationSizeService, which no part holds: the shell's layout store behind
// IApplicationSizeService, written from its callers (the shell, the main view model, the dial pad and
// button display services, the pagination services and the virtual CloudHub window). No part gives
// its layout values, so the sizes hold what the callers set and what the size calculator of the mode
// (037's PageModeSizeCalculator or CompactModeSizeCalculator) works out; the page limits are this
// build's and the community sizes stay at their defaults.
namespace DrameNix.Common
{
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;

    using DrameNix.Common.Components.ApplicationConfiguration;
    using DrameNix.Common.Components.Notifications;
    using DrameNix.Common.DispatcherProvider;

    using Prism.Commands;
    using Prism.Ioc;
    using Prism.Mvvm;

    /// <summary>
    /// Every settable size goes through SetProperty, which raises PropertyChanged only when the
    /// value actually changes. Bindings therefore follow whatever the callers and the current
    /// calculator write here, and writing an unchanged value raises nothing.
    /// </summary>
    public class ApplicationSizeService : BindableBase, IApplicationSizeService
    {
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly INotificationService _notificationService;
        private readonly IContainerProvider _containerProvider;
        private double _compactCallWellToggleAreaHeight;
        private Thickness _compactCallWellToggleAreaMargin;
        private bool _isCompactMode;
        /// <summary>
        /// Starts true, so the call well is shown until ToggleCallWellVisibilityCommand or a caller
        /// sets it false.
        /// </summary>
        private bool _showCallWell = true;
        private bool _isHandsetInUse;
        private bool _touchModeEnabled;
        private double _applicationTitleBarHeight;
        private double _applicationWidthForCommunitySetting;
        private double _applicationHeightForCommunitySetting;
        private Thickness _mainViewTopMargin;
        private double _pageMinTitleWidth;
        private double _callWellHeight;
        private double _dialPadWidth;
        private Thickness _dialPadRightMargin;
        private Thickness _buttonPadLeftMargin;
        private Thickness _pageTitleMargin;
        private Thickness _callWellAreaMargin;
        private double _functionKeyMaxWidth;
        private double _buttonMinWidth;
        private double _buttonHeight;
        private Thickness _buttonMargin;
        private double _activityPanelWidth;
        private double _applicationMaxWidth;
        private double _applicationWidthExcludingPages;
        private double _pageMinWidth;
        private double _buttonPadHeight;
        private ApplicationSizeMode _applicationSizeMode;
        private double _pageTitleHeight;
        private double _pageHeight;
        private double _favoritePageHeight;
        private double _applicationRememberedWidth;
        private double _applicationRememberedHeight;
        private double _calculatedPageWidth;
        private double _screenWidth;
        private double _screenHeight;
        // The settings' default ratio (WindowSettings.Ratio), until a caller selects another.
        private double _selectedRatio = 1.0;
        /// <summary>
        /// Set by Initialise and cleared by LogOff. While it is false, OnApplicationSizeChanging
        /// updates only the mode and the event and leaves the calculator's page visibility alone.
        /// </summary>
        private bool _isTraderWindowSized;

        public ApplicationSizeService(IDispatcherProvider dispatcherProvider, INotificationService notificationService, IContainerProvider containerProvider)
        {
            // The three services are kept because Initialise builds each replacement calculator
            // from them, the same way the constructor builds the first one.
            this._dispatcherProvider = dispatcherProvider;
            this._notificationService = notificationService;
            this._containerProvider = containerProvider;
            // The pagination asks the calculator from its first layout on; it is run (Initialise) when
            // the trader's window is sized.
            this.Calculator = new PageModeSizeCalculator(this, dispatcherProvider, notificationService, containerProvider);
            // The ObservableCollection copies the settings' ratios, so adding or removing entries
            // here does not change ApplicationSettings.Ratios.
            this.Ratios = new ObservableCollection<double>(ApplicationSettings.Ratios);
            // The command only flips ShowCallWell; SetProperty raises the change, so a bound
            // toggle needs no other wiring.
            this.ToggleCallWellVisibilityCommand = new DelegateCommand(() => this.ShowCallWell = !this.ShowCallWell);
        }

        /// <summary>
        /// Raised by OnApplicationSizeChanging with the new width and height as a Size and 0 for
        /// both other arguments.
        /// </summary>
        public event OnMinMaxWidthUpdate OnSizeChanged;

        public double CompactCallWellToggleAreaHeight { get => this._compactCallWellToggleAreaHeight; set => this.SetProperty(ref this._compactCallWellToggleAreaHeight, value); }

        public Thickness CompactCallWellToggleAreaMargin { get => this._compactCallWellToggleAreaMargin; set => this.SetProperty(ref this._compactCallWellToggleAreaMargin, value); }

        /// <summary>
        /// Decides which calculator type the next Initialise uses; setting it alone does not swap
        /// the current calculator.
        /// </summary>
        public bool IsCompactMode { get => this._isCompactMode; set => this.SetProperty(ref this._isCompactMode, value); }

        public ICommand ToggleCallWellVisibilityCommand { get; }

        public bool ShowCallWell { get => this._showCallWell; set => this.SetProperty(ref this._showCallWell, value); }

        /// <summary>
        /// Also written by UpdateHandsetInUse, which sets it through this property, so both paths
        /// raise the same change notification.
        /// </summary>
        public bool IsHandsetInUse { get => this._isHandsetInUse; set => this.SetProperty(ref this._isHandsetInUse, value); }

        public bool TouchModeEnabled { get => this._touchModeEnabled; set => this.SetProperty(ref this._touchModeEnabled, value); }

        public double ApplicationTitleBarHeight { get => this._applicationTitleBarHeight; set => this.SetProperty(ref this._applicationTitleBarHeight, value); }

        public double ApplicationWidthForCommunitySetting { get => this._applicationWidthForCommunitySetting; set => this.SetProperty(ref this._applicationWidthForCommunitySetting, value); }

        public double ApplicationHeightForCommunitySetting { get => this._applicationHeightForCommunitySetting; set => this.SetProperty(ref this._applicationHeightForCommunitySetting, value); }

        public Thickness MainViewTopMargin { get => this._mainViewTopMargin; set => this.SetProperty(ref this._mainViewTopMargin, value); }

        public double PageMinTitleWidth { get => this._pageMinTitleWidth; set => this.SetProperty(ref this._pageMinTitleWidth, value); }

        public double CallWellHeight { get => this._callWellHeight; set => this.SetProperty(ref this._callWellHeight, value); }

        public double DialPadWidth { get => this._dialPadWidth; set => this.SetProperty(ref this._dialPadWidth, value); }

        public Thickness DialPadRightMargin { get => this._dialPadRightMargin; set => this.SetProperty(ref this._dialPadRightMargin, value); }

        public Thickness ButtonPadLeftMargin { get => this._buttonPadLeftMargin; set => this.SetProperty(ref this._buttonPadLeftMargin, value); }

        public Thickness PageTitleMargin { get => this._pageTitleMargin; set => this.SetProperty(ref this._pageTitleMargin, value); }

        public Thickness CallWellAreaMargin { get => this._callWellAreaMargin; set => this.SetProperty(ref this._callWellAreaMargin, value); }

        public double FunctionKeyMaxWidth { get => this._functionKeyMaxWidth; set => this.SetProperty(ref this._functionKeyMaxWidth, value); }

        public double ButtonMinWidth { get => this._buttonMinWidth; set => this.SetProperty(ref this._buttonMinWidth, value); }

        public double ButtonHeight { get => this._buttonHeight; set => this.SetProperty(ref this._buttonHeight, value); }

        public Thickness ButtonMargin { get => this._buttonMargin; set => this.SetProperty(ref this._buttonMargin, value); }

        public double ActivityPanelWidth { get => this._activityPanelWidth; set => this.SetProperty(ref this._activityPanelWidth, value); }

        public double ApplicationMaxWidth { get => this._applicationMaxWidth; set => this.SetProperty(ref this._applicationMaxWidth, value); }

        public double ApplicationWidthExcludingPages { get => this._applicationWidthExcludingPages; set => this.SetProperty(ref this._applicationWidthExcludingPages, value); }

        public double PageMinWidth { get => this._pageMinWidth; set => this.SetProperty(ref this._pageMinWidth, value); }

        public double ButtonPadHeight { get => this._buttonPadHeight; set => this.SetProperty(ref this._buttonPadHeight, value); }

        /// <summary>
        /// Written by OnApplicationSizeChanging and ToggleCommunitySettings. Each one changes only
        /// its own half (maximized or not, settings open or not) and carries the other half over
        /// from the current value.
        /// </summary>
        public ApplicationSizeMode ApplicationSizeMode { get => this._applicationSizeMode; set => this.SetProperty(ref this._applicationSizeMode, value); }

        public double PageTitleHeight { get => this._pageTitleHeight; set => this.SetProperty(ref this._pageTitleHeight, value); }

        public double PageHeight { get => this._pageHeight; set => this.SetProperty(ref this._pageHeight, value); }

        // No part gives the page limits; these are this build's: at least the three pages that the
        // widest window holds (the calculator's ApplicationMaxWidth, and the minimum of 3 that
        // PaginationService's MakeBlankPages tells of), at most the 10 pages that the layout editor's
        // CDT page count tells of.
        public int MaximumPages { get; } = 10;

        public int MinimumPages { get; } = 3;

        public Thickness CommunityMargin { get; }

        public double CommunityHeaderHeight { get; }

        public double ContactConnectionItemHeight { get; }

        public double FavoritePageHeight { get => this._favoritePageHeight; set => this.SetProperty(ref this._favoritePageHeight, value); }

        public ObservableCollection<double> Ratios { get; }

        public double SelectedRatio { get => this._selectedRatio; set => this.SetProperty(ref this._selectedRatio, value); }

        public double ApplicationRememberedWidth { get => this._applicationRememberedWidth; set => this.SetProperty(ref this._applicationRememberedWidth, value); }

        public double ApplicationRememberedHeight { get => this._applicationRememberedHeight; set => this.SetProperty(ref this._applicationRememberedHeight, value); }

        public double CalculatedPageWidth { get => this._calculatedPageWidth; set => this.SetProperty(ref this._calculatedPageWidth, value); }

        /// <summary>
        /// Replaced only inside Initialise; a caller that read an earlier instance keeps that
        /// instance and does not see the replacement.
        /// </summary>
        public IApplicationSizeCalculator Calculator { get; private set; }

        public double ScreenWidth { get => this._screenWidth; set => this.SetProperty(ref this._screenWidth, value); }

        public double ScreenHeight { get => this._screenHeight; set => this.SetProperty(ref this._screenHeight, value); }

        /// <summary>
        ///     The calculator of the mode, compact or pages, sizes the window (made anew when asked or
        ///     when the mode has changed).
        /// </summary>
        public Size Initialise(double currentWidth, double currentHeight, double ratio, bool updateCalculator = false)
        {
            // The type test is compared with the mode. For example, with the page-mode calculator
            // from the constructor and IsCompactMode true, false != true gives true, so a compact
            // calculator is built. When the two match, the existing calculator and its state are
            // kept unless updateCalculator forces a new one.
            if (updateCalculator || this.Calculator is CompactModeSizeCalculator != this.IsCompactMode)
            {
                this.Calculator = this.IsCompactMode
                    ? new CompactModeSizeCalculator(this, this._dispatcherProvider, this._notificationService, this._containerProvider)
                    : new PageModeSizeCalculator(this, this._dispatcherProvider, this._notificationService, this._containerProvider);
            }

            // Set before the calculator runs, so every later OnApplicationSizeChanging passes its
            // width on to SetPagesVisibility until LogOff clears it.
            this._isTraderWindowSized = true;
            // The size returned is whatever the chosen calculator works out from the current width
            // and height.
            return this.Calculator.Initialise(currentWidth, currentHeight);
        }

        /// <summary>
        ///     The mode follows the window: maximized or not, with the community settings open or not;
        ///     once the trader's window is sized at login, the pages shown follow its width.
        /// </summary>
        public void OnApplicationSizeChanging(double width, double height, bool isMaximized = false)
        {
            // The settings half is read from the current mode before it is overwritten, so it
            // survives a maximize or a restore. Example: from Settings, a call with isMaximized
            // true gives MaximizedSettings, and a later call with false gives Settings again.
            var settingsOpen = this.ApplicationSizeMode == ApplicationSizeMode.Settings || this.ApplicationSizeMode == ApplicationSizeMode.MaximizedSettings;
            this.ApplicationSizeMode = isMaximized
                ? (settingsOpen ? ApplicationSizeMode.MaximizedSettings : ApplicationSizeMode.Maximized)
                : (settingsOpen ? ApplicationSizeMode.Settings : ApplicationSizeMode.Standard);
            // Before the trader's window is sized at login, or after LogOff, resizes do not change
            // which pages are shown.
            if (this._isTraderWindowSized)
                this.Calculator.SetPagesVisibility(width);
            // Raised on every call, after the mode and the page visibility have been updated, so
            // handlers read the new state.
            this.OnSizeChanged?.Invoke(new Size(width, height), 0, 0);
        }

        public void ToggleCommunitySettings(bool isOpen)
        {
            // Mirrors OnApplicationSizeChanging from the other side: the maximized half is kept
            // and only the settings half follows isOpen. Example: Maximized with isOpen true gives
            // MaximizedSettings, and isOpen false then gives Maximized.
            var maximized = this.ApplicationSizeMode == ApplicationSizeMode.Maximized || this.ApplicationSizeMode == ApplicationSizeMode.MaximizedSettings;
            this.ApplicationSizeMode = maximized
                ? (isOpen ? ApplicationSizeMode.MaximizedSettings : ApplicationSizeMode.Maximized)
                : (isOpen ? ApplicationSizeMode.Settings : ApplicationSizeMode.Standard);
        }

        public void LogOff()
        {
            // Clearing the flag first stops resizes that happen during logout from reaching the
            // calculator; the settings are then closed while the maximized state is kept.
            this._isTraderWindowSized = false;
            this.ToggleCommunitySettings(false);
        }

        public void UpdateHandsetInUse(bool isHandsetInUse)
        {
            this.IsHandsetInUse = isHandsetInUse;
        }

        public void FocusTrader()
        {
            // Does nothing when there is no current Application or it has no main window, for
            // example when the services run without WPF's Application.
            Application.Current?.MainWindow?.Activate();
        }

        public static bool IsWindowFullyVisibleOnOneScreen(double top, double left, double height, double width)
        {
            // The casts truncate toward zero, so a left of 10.7 becomes 10. Contains is true only
            // when the whole rectangle lies inside one working area. A window straddling two
            // monitors therefore returns false, even if the two screens together cover it.
            var window = new System.Drawing.Rectangle((int)left, (int)top, (int)width, (int)height);
            return System.Windows.Forms.Screen.AllScreens.Any(s => s.WorkingArea.Contains(window));
        }

        public static void CenterWindowOnPrimaryScreen(double height, double width, Window window)
        {
            // Uses the working area, which excludes the taskbar, rather than the full screen
            // bounds.
            var area = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
            // Example: an area at Left 0 that is 1920 wide and a window 1200 wide give Left 360. A
            // window wider than the area gets a negative offset: 2000 gives -40.
            window.Left = area.Left + (area.Width - width) / 2;
            // Example: an area at Top 0 that is 1040 high and a window 800 high give Top 120; the
            // value is a double and is not rounded.
            window.Top = area.Top + (area.Height - height) / 2;
        }
    }
}
