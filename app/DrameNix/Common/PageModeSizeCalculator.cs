/*
 * Sizes the window for a paged layout. Button, page and pad sizes are written into the shared
 * IApplicationSizeService. The minimum width fits one page, or two while the handset is in use,
 * and the maximum width fits three pages plus 20. Initialise resolves the pagination service,
 * computes the sizes, clamps the requested size, and sets how many pages fit. SetPagesVisibility
 * needs the pagination service, so Initialise must run before it. SetPagesVisibility and
 * CalculateNumberOfPagesShouldBeDisplayed both divide the free width by PageMinWidth. Each holds
 * back one slot from the page count, then spreads the free width evenly over count + 1.
 */
using System;
using System.Linq;
using System.Windows;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using Prism.Ioc;

namespace DrameNix.Common
{
    public class PageModeSizeCalculator : IApplicationSizeCalculator
    {
        private readonly IApplicationSizeService _applicationSizeService;
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly INotificationService _notificationService;
        private readonly IContainerProvider _containerProvider;
        /// <summary>
        /// Resolved lazily in Initialise rather than injected, and null until then.
        /// NumberOfPagesDisplayed returns 0 in the meantime.
        /// </summary>
        private IPaginationService _paginationService;
        private IAudioDeviceManager _audioDeviceManager;

        private double _singlePageApplicationMinWidth;
        private double _duoPageApplicationMinWidth;

        public PageModeSizeCalculator(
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

        public double ApplicationMinHeight { get; set; }

        public int NumberOfPagesDisplayed => _paginationService?.NumberOfPagesDisplayed ?? 0;
        public double ApplicationMinWidth { get; private set; }
        public bool SupressWarningMessage { get; set; }

        public Size Initialise(double currentWidth, double currentHeight)
        {
            _paginationService ??= _containerProvider.Resolve<IPaginationService>();
            _audioDeviceManager ??= _containerProvider.Resolve<IAudioDeviceManager>();
            SetupInitialSize();

            if (currentWidth < ApplicationMinWidth)
            {
                currentWidth = ApplicationMinWidth;
            }
            if (currentHeight < ApplicationMinHeight)
            {
                currentHeight = ApplicationMinHeight;
            }

            SetPagesVisibility(currentWidth);

            if (_applicationSizeService.ApplicationSizeMode == ApplicationSizeMode.ManualNormal)
            {
                _applicationSizeService.ApplicationRememberedWidth = currentWidth;
                _applicationSizeService.ApplicationRememberedHeight = currentHeight;
            }

            return new Size(_applicationSizeService.ApplicationRememberedWidth, _applicationSizeService.ApplicationRememberedHeight);
        }

        public void SetupInitialSize()
        {
            _applicationSizeService.ButtonMinWidth = 180;
            _applicationSizeService.ButtonHeight = 73;
            _applicationSizeService.FunctionKeyMaxWidth = _applicationSizeService.ButtonMinWidth * 2 + _applicationSizeService.ButtonMargin.Right * 2;

            // With a right margin of 5 this is 35 + 360 + 10 = 405. The title width below counts
            // one margin and gives 400.
            _applicationSizeService.PageMinWidth =
                35 +
                _applicationSizeService.ButtonMinWidth * 2 +
                _applicationSizeService.ButtonMargin.Right * 2;

            _applicationSizeService.PageMinTitleWidth =
                35 +
                _applicationSizeService.ButtonMinWidth * 2 +
                _applicationSizeService.ButtonMargin.Right;

            _applicationSizeService.ApplicationWidthExcludingPages =
                _applicationSizeService.DialPadWidth +
                _applicationSizeService.DialPadRightMargin.Right +
                _applicationSizeService.ButtonPadLeftMargin.Left;

            // For example, with 300 outside the pages and a page width of 405: one page needs 705,
            // two need 1110, and the maximum is 300 + 1215 + 20 = 1535.
            _singlePageApplicationMinWidth = _applicationSizeService.ApplicationWidthExcludingPages + _applicationSizeService.PageMinWidth;
            _duoPageApplicationMinWidth = _applicationSizeService.ApplicationWidthExcludingPages + _applicationSizeService.PageMinWidth * 2;
            ApplicationMinWidth = _applicationSizeService.IsHandsetInUse ? _duoPageApplicationMinWidth : _singlePageApplicationMinWidth;
            _applicationSizeService.ApplicationMaxWidth = _applicationSizeService.ApplicationWidthExcludingPages + _applicationSizeService.PageMinWidth * 3 + 20;

            // A page is a title plus eight button rows. The favorites page below has seven.
            _applicationSizeService.PageHeight =
                _applicationSizeService.PageTitleHeight +
                (_applicationSizeService.ButtonHeight + _applicationSizeService.ButtonMargin.Top) * 8;

            _applicationSizeService.FavoritePageHeight =
                _applicationSizeService.PageTitleHeight +
                (_applicationSizeService.ButtonHeight + _applicationSizeService.ButtonMargin.Top) * 7;

            _applicationSizeService.ButtonPadHeight =
                _applicationSizeService.PageHeight +
                _applicationSizeService.CallWellAreaMargin.Top +
                _applicationSizeService.CallWellHeight;

            // The pad height already includes the page, call-well margin and call-well height, so
            // only the title bar and top margin are added here.
            ApplicationMinHeight =
                _applicationSizeService.ApplicationTitleBarHeight +
                _applicationSizeService.MainViewTopMargin.Top +
                _applicationSizeService.ButtonPadHeight;
        }

        public void SetPagesVisibility(double currentWidth)
        {
            // Worked example: width 1600 with 300 excluded leaves 1300. 1300/405 floors to 3, and
            // one slot is held back, giving 2. With five pages available, 2 are displayed at
            // floor(1300/3) = 433 each. Max(0, …) keeps the count from going negative when less
            // than one page width is free.
            double availableWidthForPages = currentWidth - _applicationSizeService.ApplicationWidthExcludingPages;
            double availablePageFloor = Math.Floor(availableWidthForPages / _applicationSizeService.PageMinWidth);
            int pageCount = (int)Math.Min(_paginationService.Pages.Count(), Math.Max(0, availablePageFloor - 1));
            _applicationSizeService.CalculatedPageWidth = Math.Floor(availableWidthForPages / (pageCount + 1));
            _paginationService.NumberOfPagesDisplayed = pageCount;
        }

        public int CalculateNumberOfPagesShouldBeDisplayed(int pageCount)
        {
            // Uses the main window's actual width scaled back by SelectedRatio instead of a passed
            // width. The result is returned and CalculatedPageWidth is updated, but
            // NumberOfPagesDisplayed is left untouched.
            double availableWidthForPages = Application.Current.MainWindow.ActualWidth / _applicationSizeService.SelectedRatio - _applicationSizeService.ApplicationWidthExcludingPages;
            double availablePageFloor = Math.Floor(availableWidthForPages / _applicationSizeService.PageMinWidth);

            int pages = (int)Math.Min(pageCount, availablePageFloor - 1);
            _applicationSizeService.CalculatedPageWidth = Math.Floor(availableWidthForPages / (pages + 1));
            return pages;
        }

        /// <summary>
        /// ShowCallWell is always written. The method returns true only when the handset flag
        /// changes, which switches the minimum width between the one-page and two-page values.
        /// </summary>
        public bool UpdateApplicationMinWidth(bool handsetInUse, bool showCallWell)
        {
            _applicationSizeService.ShowCallWell = showCallWell;
            if (_applicationSizeService.IsHandsetInUse != handsetInUse)
            {
                _applicationSizeService.IsHandsetInUse = handsetInUse;
                ApplicationMinWidth = handsetInUse ? _duoPageApplicationMinWidth : _singlePageApplicationMinWidth;
                return true;
            }
            return false;
        }
    }
}
