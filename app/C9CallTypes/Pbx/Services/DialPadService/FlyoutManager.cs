/*
 * Tracks whether each of four flyout positions is open and navigates Prism regions to show views
 * in them. Opening the left or right flyout closes the bottom one, opening the bottom one closes
 * the right one, and the top flyout is independent. Open, Close and Toggle set the flag through
 * SetFlyoutState, and Open and Toggle then navigate the matching region to a relative URI built
 * from the NavigationUris name.
 */
using DrameNix.Common.Events;
using Prism.Mvvm;
using Prism.Regions;
using System;

namespace C9CallTypes.Pbx.Services.DialPadService
{
    public class FlyoutManager : BindableBase, IFlyoutManager
    {
        private readonly IRegionManager _regionManager;
        private bool _isLeftFlyoutOpen;
        private bool _isRightFlyoutOpen;
        private bool _isTopFlyoutOpen;
        private bool _isBottomFlyoutOpen;

        public FlyoutManager(IRegionManager regionManager)
        {
            _regionManager = regionManager;
        }

        public bool IsLeftFlyoutOpen
        {
            get => _isLeftFlyoutOpen;
            set
            {
                SetProperty(ref _isLeftFlyoutOpen, value);
                if (value)
                {
                    // This does not loop back, because the bottom setter called with false touches
                    // no other flyout.
                    IsBottomFlyoutOpen = false;
                }
            }
        }

        public bool IsRightFlyoutOpen
        {
            get => _isRightFlyoutOpen;
            set
            {
                SetProperty(ref _isRightFlyoutOpen, value);
                if (value)
                {
                    IsBottomFlyoutOpen = false;
                }
            }
        }
        public bool IsTopFlyoutOpen
        {
            get => _isTopFlyoutOpen;
            set => SetProperty(ref _isTopFlyoutOpen, value);
        }

        public bool IsBottomFlyoutOpen
        {
            get => _isBottomFlyoutOpen;
            set
            {
                SetProperty(ref _isBottomFlyoutOpen, value);
                if (value)
                {
                    // Opening the bottom flyout closes only the right one and leaves the left one
                    // as it is.
                    IsRightFlyoutOpen = false;
                }
            }
        }

        public void OpenFlyout(FlyoutLocation flyoutLocation, NavigationUris navigationUri)
        {
            SetFlyoutState(flyoutLocation, true);
            NavigateFlyout(flyoutLocation, navigationUri);
        }
        public void CloseFlyout(FlyoutLocation flyoutLocation)
        {
            SetFlyoutState(flyoutLocation, false);
        }

        public void ToggleFlyout(FlyoutLocation flyoutLocation, NavigationUris navigationUri)
        {
            SetFlyoutState(flyoutLocation, null);
            // Navigation runs even when the toggle has just closed the flyout.
            NavigateFlyout(flyoutLocation, navigationUri);
        }

        public void NavigateFlyout(FlyoutLocation flyoutLocation, NavigationUris navigationUri)
        {
            _regionManager.RequestNavigate(GetFlyoutRegion(flyoutLocation), new Uri(navigationUri.ToString(), UriKind.Relative));
        }

        private void SetFlyoutState(FlyoutLocation flyoutLocation, bool? setting)
        {
            switch (flyoutLocation)
            {
                case FlyoutLocation.Top:
                    // A null setting flips the current state, while true or false sets it
                    // directly. A location outside these four cases changes nothing.
                    IsTopFlyoutOpen = setting ?? !IsTopFlyoutOpen;
                    break;
                case FlyoutLocation.Right:
                    IsRightFlyoutOpen = setting ?? !IsRightFlyoutOpen;
                    break;
                case FlyoutLocation.Left:
                    IsLeftFlyoutOpen = setting ?? !IsLeftFlyoutOpen;
                    break;
                case FlyoutLocation.Bottom:
                    IsBottomFlyoutOpen = setting ?? !IsBottomFlyoutOpen;
                    break;
            }
        }

        private string GetFlyoutRegion(FlyoutLocation flyoutLocation)
        {
            switch (flyoutLocation)
            {
                case FlyoutLocation.Top:
                    return PbxWindowRegionName.TopFlyoutRegion;
                case FlyoutLocation.Right:
                    return PbxWindowRegionName.RightFlyoutRegion;
                case FlyoutLocation.Left:
                    return PbxWindowRegionName.LeftFlyoutRegion;
                case FlyoutLocation.Bottom:
                    return PbxWindowRegionName.BottomFlyoutRegion;
            }

            // Any location not matched above falls back to the top region.
            return PbxWindowRegionName.TopFlyoutRegion;
        }
    }
}
