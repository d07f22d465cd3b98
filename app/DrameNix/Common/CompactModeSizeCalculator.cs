/*
 * Sizes the window for a compact layout that shows no pages: NumberOfPagesDisplayed and
 * CalculateNumberOfPagesShouldBeDisplayed always give 0. SetupInitialSize writes button sizes into
 * the shared IApplicationSizeService and derives the collapsed minimum height from that service's
 * margins and heights. The minimum width stays at 255 whether or not the call well is shown. Only
 * the minimum height switches, between 800 and the collapsed value. Initialise must run before
 * UpdateApplicationMinWidth, because until SetupInitialSize runs the collapsed height is 0.
 */
using System.Windows;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Components.Notifications;
using Prism.Ioc;

namespace DrameNix.Common
{
    public class CompactModeSizeCalculator : IApplicationSizeCalculator
    {
        private readonly IApplicationSizeService _applicationSizeService;
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly INotificationService _notificationService;
        private readonly IContainerProvider _containerProvider;

        /// <summary>
        /// Never becomes the window minimum. It is exposed through CallWellDisplayedMinWidth and
        /// used as the auto-hide threshold in SetPagesVisibility.
        /// </summary>
        private readonly double _callWellDisplayedMinWidth = 965d;
        private readonly double _callWellCollapsedMinWidth = 255d;
        /// <summary>
        /// Not readonly because SetupInitialSize computes it from the size service. It holds 0
        /// until then.
        /// </summary>
        private double _callWellCollapsedMinHeight;
        private readonly double _callWellDisplayedMinHeight = 800d;

        public CompactModeSizeCalculator(
            IApplicationSizeService applicationSizeService,
            IDispatcherProvider dispatcherProvider,
            INotificationService notificationService,
            IContainerProvider containerProvider)
        {
            _applicationSizeService = applicationSizeService;
            _dispatcherProvider = dispatcherProvider;
            _notificationService = notificationService;
            _containerProvider = containerProvider;
        }

        public double CallWellDisplayedMinWidth => _callWellDisplayedMinWidth;
        public double ApplicationMinHeight { get; set; }

        public int NumberOfPagesDisplayed => 0;
        public double ApplicationMinWidth { get; private set; }
        public bool SupressWarningMessage { get; set; }

        /// <summary>
        /// Clamps the requested size up to the minimums. The clamped size is stored only in
        /// ManualNormal mode. In any other mode, the previously remembered size is returned and the
        /// clamped values are dropped.
        /// </summary>
        public Size Initialise(double currentWidth, double currentHeight)
        {
            SetupInitialSize();

            if (currentWidth < ApplicationMinWidth)
            {
                currentWidth = ApplicationMinWidth;
            }
            if (currentHeight < ApplicationMinHeight)
            {
                currentHeight = ApplicationMinHeight;
            }
            if (_applicationSizeService.ApplicationSizeMode == ApplicationSizeMode.ManualNormal)
            {
                _applicationSizeService.ApplicationRememberedWidth = currentWidth;
                _applicationSizeService.ApplicationRememberedHeight = currentHeight;
            }

            return new Size(_applicationSizeService.ApplicationRememberedWidth, _applicationSizeService.ApplicationRememberedHeight);
        }

        public void SetupInitialSize()
        {
            _applicationSizeService.ButtonMinWidth = 140;
            _applicationSizeService.ButtonHeight = 65;

            // Two buttons plus two right margins. For example, a right margin of 5 gives 140*2 +
            // 5*2 = 290.
            _applicationSizeService.FunctionKeyMaxWidth = _applicationSizeService.ButtonMinWidth * 2 + _applicationSizeService.ButtonMargin.Right * 2;

            ApplicationMinWidth = _callWellCollapsedMinWidth;

            // The leading 0 stands where PageModeSizeCalculator adds PageHeight, since this layout
            // has no page area.
            _applicationSizeService.ButtonPadHeight =
                0 +
                _applicationSizeService.CallWellAreaMargin.Top +
                _applicationSizeService.CallWellHeight;

            // Two button rows stacked under the title bar, plus the compact call-well toggle area
            // and the main view's top margin.
            _callWellCollapsedMinHeight =
                _applicationSizeService.ApplicationTitleBarHeight +
                _applicationSizeService.ButtonHeight * 2 +
                _applicationSizeService.ButtonMargin.Top * 2 +
                _applicationSizeService.CompactCallWellToggleAreaHeight +
                _applicationSizeService.CompactCallWellToggleAreaMargin.Top +
                _applicationSizeService.MainViewTopMargin.Top;

            ApplicationMinHeight = _applicationSizeService.ShowCallWell
                ? _callWellDisplayedMinHeight
                : _callWellCollapsedMinHeight;
        }

        public void SetPagesVisibility(double currentWidth)
        {
            // The test is true when the width is at or below 965. For example, at 960 the call
            // well is toggled off and a warning is published. SupressWarningMessage skips the
            // whole auto-hide, not just the notification.
            if (_applicationSizeService.ShowCallWell && currentWidth - _callWellDisplayedMinWidth < double.Epsilon && !SupressWarningMessage)
            {
                _applicationSizeService.ToggleCallWellVisibilityCommand.Execute(null);
                _notificationService.Publish("Call Wells automatically hidden", NotificationLevel.Warning);
            }
        }

        public int CalculateNumberOfPagesShouldBeDisplayed(int pageCount) => 0;

        /// <summary>
        /// The handset flag is stored either way. The method returns true only when call-well
        /// visibility changes, which swaps the minimum height.
        /// </summary>
        public bool UpdateApplicationMinWidth(bool handsetInUse, bool showCallWell)
        {
            _applicationSizeService.IsHandsetInUse = handsetInUse;
            if (showCallWell != _applicationSizeService.ShowCallWell)
            {
                _applicationSizeService.ShowCallWell = showCallWell;
                ApplicationMinWidth = _callWellCollapsedMinWidth;
                ApplicationMinHeight = showCallWell ? _callWellDisplayedMinHeight : _callWellCollapsedMinHeight;
                return true;
            }
            return false;
        }
    }
}
