/*
 * Tracks four open flags, one per side, and opens, closes, toggles or navigates a flyout by
 * FlyoutLocation. All of these except close also take a NavigationUris target.
 */
using DrameNix.Common.Events;

namespace DrameNix.Common.Pbx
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
}
