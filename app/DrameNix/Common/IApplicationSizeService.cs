/*
 * Declares the sizing service that shell views bind to. It extends INotifyPropertyChanged, so
 * implementers raise change notifications for the many layout metrics here: heights, widths and
 * Thickness margins of the call well, dial pad, button pad, pages and community panel. It also
 * carries the IScalingService members. Width and height changes come in through
 * OnApplicationSizeChanging and Initialise. Handlers on OnSizeChanged receive a Size with a
 * minimum width and height, shaped by the OnMinMaxWidthUpdate delegate declared beside
 * IShellVisibilityService. Calculator exposes the IApplicationSizeCalculator that answers page
 * counts and minimum widths.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using C9Theme;

namespace DrameNix.Common{
    public interface IApplicationSizeService : INotifyPropertyChanged, IScalingService{
        double CompactCallWellToggleAreaHeight { get; set; }

        Thickness CompactCallWellToggleAreaMargin { get; set; }

        bool IsCompactMode { get; set; }

        ICommand ToggleCallWellVisibilityCommand { get; }

        bool ShowCallWell { get; set; }

        bool IsHandsetInUse { get; set; }

        double ApplicationTitleBarHeight { get; set; }

        double ApplicationWidthForCommunitySetting { get; set; }

        double ApplicationHeightForCommunitySetting { get; set; }

        Thickness MainViewTopMargin { get; set; }

        double PageMinTitleWidth { get; set; }

        double CallWellHeight { get; set; }

        double DialPadWidth { get; set; }

        Thickness DialPadRightMargin { get; set; }

        Thickness ButtonPadLeftMargin { get; set; }

        Thickness PageTitleMargin { get; set; }

        Thickness CallWellAreaMargin { get; set; }

        double FunctionKeyMaxWidth { get; set; }

        double ButtonMinWidth { get; set; }

        double ButtonHeight { get; set; }

        Thickness ButtonMargin { get; set; }

        double ActivityPanelWidth { get; set; }

        double ApplicationMaxWidth { get; set; }

        double ApplicationWidthExcludingPages { get; set; }

        double PageMinWidth { get; set; }

        Size Initialise(double currentWidth, double currentHeight, double ratio, bool updateCalculator = false);

        double ButtonPadHeight { get; set; }

        void OnApplicationSizeChanging(double width, double height, bool isMaximized = false);

        event OnMinMaxWidthUpdate OnSizeChanged;

        ApplicationSizeMode ApplicationSizeMode { get; set; }

        double PageTitleHeight { get; set; }

        double PageHeight { get; set; }

        void ToggleCommunitySettings(bool isOpen);

        int MaximumPages { get; }

        int MinimumPages { get; }

        Thickness CommunityMargin { get; }

        double CommunityHeaderHeight { get; }

        double ContactConnectionItemHeight { get; }

        double FavoritePageHeight { get; set; }

        /// <summary>
        /// Observable, so a bound list of ratios follows additions and removals.
        /// </summary>
        ObservableCollection<double> Ratios { get; }

        // Added from the callers: the ratio chosen from Ratios.
        double SelectedRatio { get; }

        double ApplicationRememberedWidth { get; set; }

        double ApplicationRememberedHeight { get; set; }

        double CalculatedPageWidth { get; set; }

        IApplicationSizeCalculator Calculator { get; }

        void LogOff();

        void UpdateHandsetInUse(bool isHandsetInUse);

        double ScreenWidth { get; set; }

        double ScreenHeight { get; set; }

        void FocusTrader();
    }
}
