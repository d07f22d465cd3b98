/*
 * Tracks which of the four edge flyouts are open as bindable flags and navigates Prism regions to
 * show content in them. Open, Close and Toggle change a flag through SetFlyoutState; Open and
 * Toggle then navigate that side's region to the view named by the NavigationUris value. Setting a
 * flag to true also closes the flyouts it conflicts with: opening left or right closes bottom,
 * opening bottom closes right, and opening top closes nothing.
 */
using Prism.Mvvm;
using Prism.Regions;
using System;
using DrameNix.Common.Events;

namespace DrameNix.Common.Pbx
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
            get { return _isLeftFlyoutOpen; }
            set
            {
                // SetProperty raises PropertyChanged only on a real change, but the bottom flyout
                // is closed on every true assignment, even when left was already open.
                SetProperty(ref _isLeftFlyoutOpen, value);
                
                // hide known conflicts with this flyout
                if (value)
                {
                    IsBottomFlyoutOpen = false;
                }
            }
        }

        public bool IsRightFlyoutOpen
        {
            get { return _isRightFlyoutOpen; }
            set
            {
                SetProperty(ref _isRightFlyoutOpen, value);

                // hide known conflicts with this flyout
                if (value)
                {
                    IsBottomFlyoutOpen = false;
                }
            }
        }

        public bool IsTopFlyoutOpen
        {
            get { return _isTopFlyoutOpen; }
            set
            {
                SetProperty(ref _isTopFlyoutOpen, value);
            }
        }

        public bool IsBottomFlyoutOpen
        {
            get { return _isBottomFlyoutOpen; }
            set
            {
                // Closing right here does not cascade back, because the right setter acts only on
                // true. Left is not closed, so left and bottom can both be open when bottom is
                // opened last.
                SetProperty(ref _isBottomFlyoutOpen, value);

                // hide known conflicts with this flyout
                if (value)
                {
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
            // Navigation runs even when the toggle has just closed the flyout.
            SetFlyoutState(flyoutLocation);
            NavigateFlyout(flyoutLocation, navigationUri);
        }

        public void NavigateFlyout(FlyoutLocation flyoutLocation, NavigationUris navigationUri)
        {
            // The enum member's name becomes a relative URI, which Prism resolves against the
            // views registered in the chosen region.
            _regionManager.RequestNavigate(GetFlyoutRegion(flyoutLocation), new System.Uri(navigationUri.ToString(), UriKind.Relative));
        }

        /// <summary>
        /// A null setting flips the current flag, and a value sets it; a location not listed in the
        /// switch changes nothing.
        /// </summary>
        private void SetFlyoutState(FlyoutLocation flyoutLocation, bool? setting = null)
        {
            switch (flyoutLocation)
            {
                case FlyoutLocation.Top:
                    IsTopFlyoutOpen = setting == null ? !IsTopFlyoutOpen : (bool)setting;
                    break;
                case FlyoutLocation.Right:
                    IsRightFlyoutOpen = setting == null ? !IsRightFlyoutOpen : (bool)setting;
                    break;
                case FlyoutLocation.Left:
                    IsLeftFlyoutOpen = setting == null ? !IsLeftFlyoutOpen : (bool)setting;
                    break;
                case FlyoutLocation.Bottom:
                    IsBottomFlyoutOpen = setting == null ? !IsBottomFlyoutOpen : (bool)setting;
                    break;
            }
        }

        private string GetFlyoutRegion(FlyoutLocation flyoutLocation)
        {

            // Any location other than Left, Right or Bottom falls through to the top region.
            switch (flyoutLocation)
            {
                case FlyoutLocation.Left:
                    return PbxWindowRegionName.LeftFlyoutRegion;
                case FlyoutLocation.Right:
                    return PbxWindowRegionName.RightFlyoutRegion;
                case FlyoutLocation.Bottom:
                    return PbxWindowRegionName.BottomFlyoutRegion;


                default:
                    return PbxWindowRegionName.TopFlyoutRegion; 
            }
        }
    }
}
