/*
 * Defines operations to open, close, toggle and navigate flyout panels on four screen edges, each
 * edge with its own open flag, plus the views a flyout can show. Every operation except
 * CloseFlyout takes the target view.
 */
using DrameNix.Common.Events;

namespace C9CallTypes.Pbx.Services.DialPadService
{
    public interface IFlyoutManager
    {
        bool IsLeftFlyoutOpen { get; set; }
        bool IsRightFlyoutOpen { get; set; }
        bool IsTopFlyoutOpen { get; set; }
        bool IsBottomFlyoutOpen { get; set; }
        void OpenFlyout(FlyoutLocation flyoutLocation, NavigationUris navigationUri);
        void CloseFlyout(FlyoutLocation flyoutLocation);
        void ToggleFlyout(FlyoutLocation flyoutLocation, NavigationUris navigationUri);
        void NavigateFlyout(FlyoutLocation flyoutLocation, NavigationUris navigationUri);
    }

    /// <summary>
    /// The views that OpenFlyout, ToggleFlyout and NavigateFlyout can show in a flyout.
    /// </summary>
    public enum NavigationUris
    {
        CallHistoryView
        , DialPadView
        , SearchContactsView
        , SettingsView
        , EditContactView
        , ErrorView
        , ExtensionsView
        , CallSettingsView
        , NotificationsSettingsView
        , SipSettingsView
    }
}
