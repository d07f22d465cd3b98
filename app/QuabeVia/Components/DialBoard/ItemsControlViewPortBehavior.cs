/*
 * Keeps a paginated ItemsControl's scrolling and the pagination service's compact viewport in
 * step. Each time the control becomes visible, it finds a ScrollViewer in its visual tree with
 * TreeHelper.FindChild. From then on, every scroll or size change reports the viewport width,
 * height and vertical offset to the service's FloatManager. In the other direction, setting
 * PaginationItem scrolls to the row holding that item when the FloatManager reports it outside the
 * compact viewport. _viewer is the shared state both directions rely on, and it stays null until
 * the first visibility change has been handled.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using DrameNix.Contracts.Pagination;
using QuabeVia.Components.Pagination;


namespace QuabeVia.Components.DialBoard
{
    public class ItemsControlViewPortBehavior : Behavior<ItemsControl>
    {
        public static readonly DependencyProperty PaginationServiceProperty = DependencyProperty.Register(
            nameof(PaginationService), typeof(IPaginationService), typeof(ItemsControlViewPortBehavior), new PropertyMetadata(default(IPaginationService)));

        /// <summary>
        /// Scrolling is driven entirely by this change callback; setting the same item again does
        /// not invoke it.
        /// </summary>
        public static readonly DependencyProperty PaginationItemProperty = DependencyProperty.Register(
            nameof(PaginationItem), typeof(IPaginationItem), typeof(ItemsControlViewPortBehavior), new PropertyMetadata(default(IPaginationItem), PropertyChangedCallback));

        /// <summary>
        /// Assigned on the dispatcher after the control becomes visible; while null, item changes
        /// do not scroll.
        /// </summary>
        private ScrollViewer _viewer;

        public IPaginationService PaginationService
        {
            get => (IPaginationService)GetValue(PaginationServiceProperty);
            set => SetValue(PaginationServiceProperty, value);
        }

        /// <summary>
        /// Static callback required by the property metadata; it forwards the new item to the
        /// owning instance.
        /// </summary>
        private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ItemsControlViewPortBehavior behavior)
            {
                behavior.BringIntoView(e.NewValue as IPaginationItem);
            }
        }

        private void BringIntoView(IPaginationItem item)
        {
            // PaginationService is dereferenced in the last condition, so once the viewer exists
            // it must be bound before a non-null item arrives.
            if (_viewer is not null && item is not null && item.Item != default && !PaginationService.FloatManager.IsInCompactViewport(item.Item))
            {
                // The cell size needs the concrete PaginationService for its
                // ApplicationSizeService; other implementations never scroll.
                if (PaginationService is PaginationService pageService)
                {
                    // One grid cell is the minimum button width plus left and right margins by the
                    // button height plus top and bottom margins.
                    var size = new Size(
                        pageService.ApplicationSizeService.ButtonMinWidth + pageService.ApplicationSizeService.ButtonMargin.Left + pageService.ApplicationSizeService.ButtonMargin.Right,
                        pageService.ApplicationSizeService.ButtonHeight + pageService.ApplicationSizeService.ButtonMargin.Top + pageService.ApplicationSizeService.ButtonMargin.Bottom
                    );

                    // Whole columns per row: a 500-wide viewport with 110-wide cells gives
                    // floor(4.54) = 4.
                    var width = Math.Floor(_viewer.ViewportWidth / size.Width);

                    // Only a non-float item that is the same entry as the target can be scrolled
                    // to; float items never scroll.
                    var toScroll = PaginationService.Items.FirstOrDefault(p => !p.IsFloat && p == item);

                    if (toScroll is not null)
                    {
                        // IndexOf counts the full Items list, float items included. Index 9 with 4
                        // columns is row floor(2.25) = 2, so the offset is 2 cell heights.
                        var offset = Math.Floor(PaginationService.Items.IndexOf(toScroll) / width) * size.Height;

                        _viewer.ScrollToVerticalOffset(offset);
                    }
                }
            }
        }

        public IPaginationItem PaginationItem {
            get => (IPaginationItem)GetValue(PaginationItemProperty);
            set => SetValue(PaginationItemProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            if (this.AssociatedObject is not null)
            {
                this.AssociatedObject.IsVisibleChanged += this.AssociatedObjectOnIsVisibleChanged;
            }
        }

        private void AssociatedObjectOnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.AssociatedObject is not null && this.AssociatedObject.IsVisible)
            {
                // The lookup is queued so it runs after the work already pending on the
                // dispatcher, by which time the visual tree under the control can contain the
                // ScrollViewer.
                this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    _viewer = MahApps.Metro.Controls.TreeHelper.FindChild<ScrollViewer>(this.AssociatedObject);

                    if (_viewer is not null)
                    {
                        // Removing before adding keeps repeated visibility changes from attaching
                        // the same handler twice to the same viewer.
                        _viewer.ScrollChanged -= this.ViewerOnScrollChanged;
                        _viewer.SizeChanged -= this.ViewerOnSizeChanged;
                        _viewer.ScrollChanged += this.ViewerOnScrollChanged;
                        _viewer.SizeChanged += this.ViewerOnSizeChanged;
                        // The viewport is reported at once rather than on the first scroll, so the
                        // FloatManager has values as soon as the control is shown.
                        this.CalculateViewPort();
                    }
                }));
            }
        }

        protected override void OnDetaching()
        {
            if (_viewer is not null)
            {
                _viewer.ScrollChanged -= this.ViewerOnScrollChanged;
                _viewer.SizeChanged -= this.ViewerOnSizeChanged;
            }
        }

        private void AssociatedObjectOnLoaded(object sender, RoutedEventArgs e)
        {
            if (this.AssociatedObject is not null)
            {
                this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    _viewer = MahApps.Metro.Controls.TreeHelper.FindChild<ScrollViewer>(this.AssociatedObject);

                    if (_viewer is not null)
                    {
                        _viewer.ScrollChanged -= this.ViewerOnScrollChanged;
                        _viewer.SizeChanged -= this.ViewerOnSizeChanged;
                        _viewer.ScrollChanged += this.ViewerOnScrollChanged;
                        _viewer.SizeChanged += this.ViewerOnSizeChanged;
                        this.CalculateViewPort();
                    }
                }));
            }
        }

        private void ViewerOnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.CalculateViewPort();
        }

        private void ViewerOnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            this.CalculateViewPort();
        }

        /// <summary>
        /// Only called after _viewer has been found, either directly or from that viewer's own
        /// events.
        /// </summary>
        private void CalculateViewPort()
        {
            if (this.PaginationService is not null)
            {
                // Does nothing while PaginationService is unbound, so viewport changes before
                // binding are not recorded.
                this.PaginationService.FloatManager.SetViewPortForCompact(_viewer.ViewportWidth, _viewer.ViewportHeight, _viewer.VerticalOffset);
            }
        }
    }
}
