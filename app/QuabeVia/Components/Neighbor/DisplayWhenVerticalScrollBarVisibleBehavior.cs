/*
 * Shows or collapses a target element depending on whether the vertical scroll bar of the
 * ScrollViewer inside the attached ItemsControl is currently shown. When the control loads, the
 * behavior searches its visual tree depth-first for the first ScrollViewer, caches it, subscribes
 * to ScrollChanged and sets the starting visibility. Each later scroll change repeats the same
 * check. Only a computed visibility of Visible shows the target; Hidden or Collapsed collapse it.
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
        /// Stays null until a Loaded event finds a ScrollViewer; once set, later Loaded events
        /// neither search again nor subscribe a second time.
        /// </summary>
        private ScrollViewer _scrollViewer;

        /// <summary>
        /// Element whose Visibility this behavior drives; while it is null, nothing is changed.
        /// </summary>
        public static readonly DependencyProperty TargetItemProperty = DependencyProperty.Register(
            "TargetItem", typeof(FrameworkElement), typeof(DisplayWhenVerticalScrollBarVisibleBehavior), new PropertyMetadata(null));

        public FrameworkElement TargetItem
        {
            get => (FrameworkElement)GetValue(TargetItemProperty);
            set => SetValue(TargetItemProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            if (AssociatedObject != null)
            {
                // The templated visual tree is not built yet when attaching, so the ScrollViewer
                // lookup waits for Loaded.
                AssociatedObject.Loaded += AssociatedObjectOnLoaded;
            }
        }
        private void AssociatedObjectOnLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the control re-enters the tree; this guard keeps a single
            // ScrollChanged subscription.
            if (_scrollViewer == null)
            {
                if (GetDescendantByType(AssociatedObject, typeof(ScrollViewer)) is ScrollViewer sv)
                {
                    _scrollViewer = sv;
                    _scrollViewer.ScrollChanged += ScrollViewerOnScrollChanged;
                    if (TargetItem != null)
                    {
                        // Sets the state right away instead of waiting for the first
                        // ScrollChanged.
                        TargetItem.Visibility = _scrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible
                            ? Visibility.Visible
                            : Visibility.Collapsed;
                    }
                }
            }
        }

        /// <summary>
        /// WPF raises ScrollChanged on extent and viewport changes as well as offset changes, so a
        /// scroll bar appearing or disappearing as items change is caught here.
        /// </summary>
        private void ScrollViewerOnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (TargetItem != null && _scrollViewer != null)
            {
                TargetItem.Visibility = _scrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Depth-first pre-order search that returns the first match, which can be the element
        /// itself, or null if none is found. The match uses exact type equality, so subclasses of
        /// the requested type are not found.
        /// </summary>
        private Visual GetDescendantByType(Visual element, Type type)
        {
            if (element == null)
            {
                return null;
            }
            if (element.GetType() == type)
            {
                return element;
            }
            Visual foundElement = null;
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                // A child that is not a Visual, such as a Visual3D, becomes null, and the
                // recursive call returns null for it.
                var visual = VisualTreeHelper.GetChild(element, i) as Visual;
                foundElement = GetDescendantByType(visual, type);
                if (foundElement != null)
                {
                    break;
                }
            }
            return foundElement;
        }
    }
}
