/*
 * Computes page-mode layout sizes from fixed button dimensions, writes them into the shared size
 * service, and works out how many pages fit beside the dial pad. Initialise must run first. It
 * resolves the pagination and audio services from the container and calls SetupInitialSize, and
 * later calls depend on both: SetPagesVisibility uses the pagination service, and
 * UpdateApplicationMinWidth uses the single- and duo-page minimum widths. The requested size is
 * clamped up to the minimums before page visibility is set. It is stored as the remembered size
 * only in page mode.
 */
using System;
using System.Linq;
using System.Windows;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.DispatcherProvider;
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
        /// Null until Initialise resolves it, so NumberOfPagesDisplayed reports 0 before then.
        /// </summary>
        private IPaginationService _paginationService;
        private IAudioDeviceManager _audioDeviceManager;

        /// <summary>
        /// Filled by SetupInitialSize; until then both are zero, and UpdateApplicationMinWidth
        /// would set a zero minimum width.
        /// </summary>
        private double _singlePageApplicationMinWidth;
        private double _duoPageApplicationMinWidth;

        public PageModeSizeCalculator(IApplicationSizeService applicationSizeService,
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

        public int NumberOfPagesDisplayed => 
            _paginationService?.NumberOfPagesDisplayed ?? 0;

        public double ApplicationMinWidth { get; private set; }

        public bool SupressWarningMessage { get; set; }

        public Size Initialise(double currentWidth, double currentHeight)
        {
            // The ??= operator resolves each service only on the first call; later Initialise
            // calls reuse the same instances.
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

            // Uses the clamped width, so page visibility is never computed for a window narrower
            // than the minimum.
            SetPagesVisibility(currentWidth);

            // Outside page mode the remembered size is left unchanged, so the returned Size is the
            // earlier remembered values rather than the clamped current ones.
            if (_applicationSizeService.ApplicationSizeMode == ApplicationSizeMode.PageMode)
            {
                _applicationSizeService.ApplicationRememberedWidth = currentWidth;
                _applicationSizeService.ApplicationRememberedHeight = currentHeight;
            }

            return new Size(_applicationSizeService.ApplicationRememberedWidth,
                _applicationSizeService.ApplicationRememberedHeight);
        }

        public void SetupInitialSize()
        {
            _applicationSizeService.ButtonMinWidth = 180;
            _applicationSizeService.ButtonHeight = 73;
            // The maximum key width is two buttons plus two right margins; for example, a right
            // margin of 5 gives 180*2+10 = 370, and PageMinWidth adds 35 to that for 405.
            _applicationSizeService.FunctionKeyMaxWidth =
                _applicationSizeService.ButtonMinWidth * 2 +
                _applicationSizeService.ButtonMargin.Right * 2;
            _applicationSizeService.PageMinWidth =
                35 + _applicationSizeService.ButtonMinWidth * 2 +
                _applicationSizeService.ButtonMargin.Right * 2;
            // The title width counts the right margin only once, so it is one margin narrower than
            // PageMinWidth.
            _applicationSizeService.PageMinTitleWidth =
                35 + _applicationSizeService.ButtonMinWidth * 2 +
                _applicationSizeService.ButtonMargin.Right;

            _applicationSizeService.ApplicationWidthExcludingPages =
                _applicationSizeService.DialPadWidth +
                _applicationSizeService.DialPadRightMargin.Right +
                _applicationSizeService.ButtonPadLeftMargin.Left;

            _singlePageApplicationMinWidth = _applicationSizeService.ApplicationWidthExcludingPages +
                                             _applicationSizeService.PageMinWidth;
            _duoPageApplicationMinWidth = _applicationSizeService.ApplicationWidthExcludingPages +
                                          2 * _applicationSizeService.PageMinWidth;

            // Two page widths are required when the handset is in use and one otherwise.
            ApplicationMinWidth = _applicationSizeService.IsHandsetInUse
                ? _duoPageApplicationMinWidth : _singlePageApplicationMinWidth;

            // The maximum width allows three minimum-width pages plus 20.
            _applicationSizeService.ApplicationMaxWidth =
                _applicationSizeService.ApplicationWidthExcludingPages +
                3 * _applicationSizeService.PageMinWidth + 20;
            // Each row is a button height plus its top margin; a page holds eight rows under the
            // title and the favourites page seven.
            _applicationSizeService.PageHeight = _applicationSizeService.PageTitleHeight +
                                                 (_applicationSizeService.ButtonHeight +
                                                  _applicationSizeService.ButtonMargin.Top) * 8;
            _applicationSizeService.FavoritePageHeight = _applicationSizeService.PageTitleHeight +
                                                         (_applicationSizeService.ButtonHeight +
                                                          _applicationSizeService.ButtonMargin.Top) * 7;
            _applicationSizeService.ButtonPadHeight = _applicationSizeService.PageHeight +
                                                      _applicationSizeService.CallWellAreaMargin.Top +
                                                      _applicationSizeService.CallWellHeight;

            // The minimum height stacks the title bar, the main view's top margin and the button
            // pad, which includes the call well.
            ApplicationMinHeight = _applicationSizeService.ApplicationTitleBarHeight +
                                   _applicationSizeService.MainViewTopMargin.Top +
                                   _applicationSizeService.ButtonPadHeight;
        }

        public void SetPagesVisibility(double currentWidth)
        {
            var availableSpace = currentWidth - _applicationSizeService.ApplicationWidthExcludingPages;
            // The Max(0, ...) on the next line keeps the count from going negative when the width
            // is below one page.
            var pageSpace = System.Math.Floor(availableSpace / _applicationSizeService.PageMinWidth);
            // One page slot is subtracted, so, for example, 1000 of space with a 405 minimum
            // floors to 2 slots, giving min(pages, 1) = 1 displayed and a CalculatedPageWidth of
            // floor(1000/2) = 500.
            var pageCount = (int)System.Math.Min(_paginationService.Pages.Count(),
                System.Math.Max(0, pageSpace - 1));
            
            _applicationSizeService.CalculatedPageWidth = System.Math.Floor(availableSpace / (pageCount + 1));
            _paginationService.NumberOfPagesDisplayed = pageCount;
        }

        public int CalculateNumberOfPagesShouldBeDisplayed(int pageCount)
        {
            // Dividing by SelectedRatio turns the window's actual width into the same units as the
            // stored sizes.
            var applicationWidth = Application.Current.MainWindow.ActualWidth /
                                   _applicationSizeService.SelectedRatio;
            var availableSpace = applicationWidth - _applicationSizeService.ApplicationWidthExcludingPages;
            var pageSpace = System.Math.Floor(availableSpace / _applicationSizeService.PageMinWidth);
            // Unlike SetPagesVisibility, this is not clamped at zero and does not update the
            // pagination service; it only sets CalculatedPageWidth and returns the count.
            var numberOfPages = (int) System.Math.Min(pageCount, pageSpace - 1);
            _applicationSizeService.CalculatedPageWidth = System.Math.Floor(availableSpace / (numberOfPages + 1));

            return numberOfPages;
        }

        public bool UpdateApplicationMinWidth(bool handsetInUse, bool showCallWell)
        {
            // ShowCallWell is stored on every call, but the result is true only when the handset
            // state changed and the minimum width was switched.
            _applicationSizeService.ShowCallWell = showCallWell;
            if (_applicationSizeService.IsHandsetInUse != handsetInUse)
            {
                _applicationSizeService.IsHandsetInUse = handsetInUse;
                ApplicationMinWidth = handsetInUse
                    ? _duoPageApplicationMinWidth : _singlePageApplicationMinWidth;
                return true;
            }
            return false;
        }
    }
}
