/*
 * Shows or collapses a chosen element according to whether the vertical scroll bar of an
 * ItemsControl's inner ScrollViewer is visible. Once attached, the behavior waits for the
 * control's Loaded event and searches the visual tree depth-first for a ScrollViewer. It caches
 * the ScrollViewer it finds, subscribes to its ScrollChanged event, and sets the target's
 * visibility at once and again on every scroll change.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Media;

namespace QuabeVia.Components.Neighbor
{
    public class DisplayWhenVerticalScrollBarVisibleBehavior : Behavior<ItemsControl>
    {
        /// <summary>
        /// Bindable target whose Visibility is driven; it defaults to null, and while it is null
        /// the behavior never touches any visibility.
        /// </summary>
        public static readonly DependencyProperty TargetItemProperty = DependencyProperty.Register(
            "TargetItem",
            typeof(FrameworkElement),
            typeof(DisplayWhenVerticalScrollBarVisibleBehavior),
            new PropertyMetadata(null));

        private ScrollViewer _scrollViewer;

        public FrameworkElement TargetItem
        {
            get => (FrameworkElement) GetValue(TargetItemProperty);
            set => SetValue(TargetItemProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            // Waits for Loaded because the control's templated ScrollViewer is not yet in the
            // visual tree when the behavior is attached.
            if (AssociatedObject != null) AssociatedObject.Loaded += AssociatedObjectOnLoaded;
        }

        private void AssociatedObjectOnLoaded(object sender, RoutedEventArgs e)
        {
            // The cached ScrollViewer stops a second Loaded event from subscribing ScrollChanged
            // again and doubling the handler.
            if (_scrollViewer == null)
            {
                var visualChild = GetDescendantByType(AssociatedObject, typeof(ScrollViewer));
                var scrollViewer = visualChild as ScrollViewer;
                if (scrollViewer != null)
                {
                    _scrollViewer = scrollViewer;
                    _scrollViewer.ScrollChanged += ScrollViewerOnScrollChanged;
                    // Syncs the target immediately, because ScrollChanged may not fire until the
                    // content or viewport changes.
                    if (TargetItem != null)
                        TargetItem.Visibility =
                            _scrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible
                                ? Visibility.Visible
                                : Visibility.Collapsed;
                }
            }
        }

        private void ScrollViewerOnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // ScrollChanged also fires on extent and viewport changes, so adding or removing items
            // updates the target even without scrolling.
            if (TargetItem != null && _scrollViewer != null)
                TargetItem.Visibility =
                    _scrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible
                        ? Visibility.Visible
                        : Visibility.Collapsed;
        }

        /// <summary>
        /// Pre-order depth-first search that returns the first element whose runtime type equals
        /// the given type exactly, so a subclass of ScrollViewer does not match; it returns null
        /// when nothing matches or the element is null.
        /// </summary>
        private Visual GetDescendantByType(Visual element, Type type)
        {
            if (element == null) return null;
            if (element.GetType() == type) return element;
            Visual foundElement = null;
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                var visual = VisualTreeHelper.GetChild(element, i) as Visual;

                foundElement = GetDescendantByType(visual, type);
                if (foundElement != null)
                    break;
            }

            return foundElement;
        }
    }
}
