/*
 * Keeps an ItemsControl's ScrollViewer and a pagination float manager in step. Viewport size and
 * scroll offset flow from the viewer into FloatManager.SetViewPortForCompact. A newly set
 * PaginationItem flows back as a vertical scroll that puts its row at the top. The ScrollViewer is
 * looked up only after the control becomes visible, and until then _viewer is null, so
 * BringIntoView does nothing.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Media;
using DrameNix.Common.Components.Pagination;
using MahApps.Metro.Controls;

namespace QuabeVia.Components.DialBoard
{
    public class ItemsControlViewPortBehavior : Behavior<ItemsControl>
    {
        public static readonly DependencyProperty PaginationServiceProperty = DependencyProperty.Register(
            nameof(PaginationService),
            typeof(IPaginationService),
            typeof(ItemsControlViewPortBehavior),
            new PropertyMetadata(null));

        /// <summary>
        /// Changing this property is what triggers scrolling, through PropertyChangedCallback.
        /// </summary>
        public static readonly DependencyProperty PaginationItemProperty = DependencyProperty.Register(
            nameof(PaginationItem),
            typeof(IPaginationItem),
            typeof(ItemsControlViewPortBehavior),
            new PropertyMetadata(null, PropertyChangedCallback));

        /// <summary>
        /// ScrollViewer found inside the ItemsControl's template, set when the control becomes
        /// visible and shared by scrolling and viewport reporting.
        /// </summary>
        private ScrollViewer _viewer;

        public IPaginationService PaginationService
        {
            get => (IPaginationService)GetValue(PaginationServiceProperty);
            set => SetValue(PaginationServiceProperty, value);
        }

        private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ItemsControlViewPortBehavior)?.BringIntoView(e.NewValue as IPaginationItem);
        }

        /// <summary>
        /// Items the float manager already counts as inside the compact viewport cause no scroll,
        /// so only items outside it are brought into view.
        /// </summary>
        private void BringIntoView(IPaginationItem item)
        {
            if (item?.Item == null || _viewer == null)
            {
                return;
            }

            var floatManager = PaginationService.FloatManager;

            if (floatManager.IsInCompactViewport(item.Item))
            {
                // in compact view - neutral
                return;
            }

            // One button cell is the minimum button width plus its left and right margins, by the
            // button height plus its top and bottom margins.
            var itemSize = new Size(PaginationService.ApplicationSizeService.ButtonMinWidth + PaginationService.ApplicationSizeService.ButtonMargin.Left + PaginationService.ApplicationSizeService.ButtonMargin.Right
                , PaginationService.ApplicationSizeService.ButtonHeight + PaginationService.ApplicationSizeService.ButtonMargin.Top + PaginationService.ApplicationSizeService.ButtonMargin.Bottom);

            var colCount = Math.Floor(_viewer.ViewportWidth / itemSize.Width); // how many cols buttons fit in viewport width

            // Only a non-floating item that is present in Items is scrolled to, and its index is
            // taken in the full Items list. For example, a 500 wide viewport with 120 wide cells
            // gives 4 columns, so index 9 falls in row 2 and the offset is twice the cell height.
            var viewportItem = PaginationService.Items.FirstOrDefault(p => p.IsFloat == false && p == item);
            if (viewportItem != null)
            {
                // offset = item -> row * itemHeight
                var offset = Math.Floor(PaginationService.Items.IndexOf(viewportItem) / colCount) * itemSize.Height; //rowNum rounded down
                _viewer.ScrollToVerticalOffset(offset);
            }
        }

        public IPaginationItem PaginationItem
        {
            get => (IPaginationItem)GetValue(PaginationItemProperty);
            set => SetValue(PaginationItemProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            if (AssociatedObject != null)
            {
                AssociatedObject.IsVisibleChanged += AssociatedObjectOnIsVisibleChanged;
            }
        }

        private void AssociatedObjectOnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (AssociatedObject is { IsVisible: true })
            {
                // ensure the visual tree is available
                VisualTreeHelper.GetChildrenCount(AssociatedObject);

                // The lookup is queued on the dispatcher rather than done inline, so it runs after
                // the current visibility change has finished.
                Dispatcher.BeginInvoke(() =>
                {
                    _viewer = TreeHelper.FindChild<ScrollViewer>(AssociatedObject, string.Empty);
                    if (_viewer != null)
                    {
                        // Removing before adding keeps one subscription per handler when the
                        // control becomes visible again and finds the same viewer.
                        _viewer.ScrollChanged -= ViewerOnScrollChanged;
                        _viewer.SizeChanged -= ViewerOnSizeChanged;
                        _viewer.ScrollChanged += ViewerOnScrollChanged;
                        _viewer.SizeChanged += ViewerOnSizeChanged;

                        // Reports the initial viewport at once instead of waiting for the first
                        // scroll or resize.
                        CalculateViewPort();
                    }

                });
            }
        }

        /// <summary>
        /// Releases the viewer's handlers, and if no viewer was ever found there is nothing to
        /// release.
        /// </summary>
        protected override void OnDetaching()
        {
            if (_viewer != null)
            {
                _viewer.ScrollChanged -= ViewerOnScrollChanged;
                _viewer.SizeChanged -= ViewerOnSizeChanged;
            }
        }

        private void AssociatedObjectOnLoaded(object sender, RoutedEventArgs e)
        {
            if (AssociatedObject != null)
            {
                // ensure the visual tree is available
                VisualTreeHelper.GetChildrenCount(AssociatedObject);

                Dispatcher.BeginInvoke(() =>
                {
                    _viewer = TreeHelper.FindChild<ScrollViewer>(AssociatedObject, string.Empty);
                    if (_viewer != null)
                    {
                        _viewer.ScrollChanged -= ViewerOnScrollChanged;
                        _viewer.SizeChanged -= ViewerOnSizeChanged;
                        _viewer.ScrollChanged += ViewerOnScrollChanged;
                        _viewer.SizeChanged += ViewerOnSizeChanged;

                        CalculateViewPort();
                    }

                });
            }
        }

        private void ViewerOnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            CalculateViewPort();
        }

        private void ViewerOnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            CalculateViewPort();
        }

        private void CalculateViewPort()
        {
            // Passes the viewport width, height and current vertical offset, and reports nothing
            // when PaginationService is null. The visibility, size and scroll handlers all call
            // this.
            PaginationService?.FloatManager.SetViewPortForCompact(_viewer.ViewportWidth, _viewer.ViewportHeight, _viewer.VerticalOffset);
        }
    }
}
