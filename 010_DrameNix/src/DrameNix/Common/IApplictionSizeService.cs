/*
 * Defines the layout size contract the shell binds to: the sizing modes, a size-change callback
 * type, and a service interface that exposes many layout dimensions as settable properties.
 * Because the interface extends INotifyPropertyChanged, implementers can tell bindings when any of
 * these dimensions changes. Page-count and minimum-width work is reached through the Calculator
 * property, which returns the calculator contract declared beside it. OnSizeChanged lets listeners
 * receive a new size together with the minimum width and height.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using DrameNix.Common.Components.Pagination;
using C9CloudHub.Contracts.Services;
using C9Theme;

namespace DrameNix.Common
{
    /// <summary>
    /// Four modes: the standard layout and the maximized layout, each with a settings variant.
    /// </summary>
    public enum ApplicationSizeMode
    {
        Standard,
        Settings,
        Maximized,
        MaximizedSettings
    }

    /// <summary>
    /// Signature for OnSizeChanged. ratioChanging defaults to false, so callers that do not track
    /// ratio changes can leave it out.
    /// </summary>
    public delegate void OnMinMaxWidthUpdate(Size size, double minWidth, double minHeight, bool ratioChanging = false);

    public interface IApplicationSizeService : INotifyPropertyChanged, IScalingService
    {
        #region except for community setting height
        double CompactCallWellToggleAreaHeight { get; set; }
        Thickness CompactCallWellToggleAreaMargin { get; set; }
        bool IsCompactMode { get;set; }
        ICommand ToggleCallWellVisibilityCommand { get; }
        bool ShowCallWell { get; set; }

        bool IsHandsetInUse { get; set; }
        double ApplicationTitleBarHeight { get; set; }
        //setting
        double ApplicationWidthForCommunitySetting { get; set; }
        double ApplicationHeightForCommunitySetting { get; set; }
        Thickness MainViewTopMargin { get; set; } 
        double PageMinTitleWidth { get; set; }
        double CallWellHeight { get; set; }
        double DialPadWidth { get; set; }
        Thickness DialPadRightMargin { get; set; }
        Thickness ButtonPadLeftMargin { get; set; }
        double ButtonPadHeight { get; set; }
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

        double CommunityHeaderHeight { get; }
        double ContactConnectionItemHeight { get; }

        ApplicationSizeMode ApplicationSizeMode { get; set; }

        /// <summary>
        /// isMaximized defaults to false, so plain resize callers need not pass it.
        /// </summary>
        void OnApplicationSizeChanging(double width, double height, bool isMaximized = false);

        /// <summary>
        /// Takes a ratio on top of the calculator's Initialise width and height. updateCalculator
        /// defaults to false.
        /// </summary>
        Size Initialise(double currentWidth, double currentHeight, double ratio, bool updateCalculator = false);

        event OnMinMaxWidthUpdate OnSizeChanged;

        #endregion
        double PageTitleHeight { get; set; }
        double PageHeight { get; set; }
        void ToggleCommunitySettings(bool isOpen);
        int MaximumPages { get; }
        int MinimumPages { get; }
        Thickness CommunityMargin { get; }

        double FavoritePageHeight { get; set; }

        /// <summary>
        /// An ObservableCollection, so bound views see ratios as they are added or removed.
        /// </summary>
        ObservableCollection<double> Ratios { get; }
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
