/*
 * Scrolls a page-level ScrollViewer when the mouse wheel turns over a chosen element. If the
 * pointer is over one of the attached ItemsControl's item containers, the wheel is left to that
 * item instead. The wheel handler is wired to ForceElement rather than to the attached control,
 * and the ForceElement change callback moves the subscription whenever that property is rebound.
 * PageScrollViewer must be set before any wheel input reaches the handler.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace DrameNix.Common.Behavior
{
    [ExcludeFromCodeCoverage]
    public class BackgroundScrollMouseWheelBehavior : Behavior<ItemsControl>
    {
        public static readonly DependencyProperty PageScrollViewerProperty = DependencyProperty.Register
        (
            nameof(PageScrollViewer), typeof(ScrollViewer), typeof(BackgroundScrollMouseWheelBehavior), new PropertyMetadata(default(ScrollViewer))
        );

        public static readonly DependencyProperty ForceElementProperty = DependencyProperty.Register
            (nameof(ForceElement), typeof(FrameworkElement), typeof(BackgroundScrollMouseWheelBehavior), new PropertyMetadata(default(FrameworkElement), ForceElementChanged));

        /// <summary>
        /// Static change callback for ForceElement; it forwards the old and new values to the
        /// instance method so the handler follows the element.
        /// </summary>
        private static void ForceElementChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as BackgroundScrollMouseWheelBehavior)?.ForceElementChanged(args.OldValue as FrameworkElement, args.NewValue as FrameworkElement);
        }

        /// <summary>
        /// Unsubscribing the old element first keeps exactly one element wired, so a rebind never
        /// leaves two elements scrolling the page.
        /// </summary>
        private void ForceElementChanged(FrameworkElement oldElement, FrameworkElement newElement)
        {
            if (oldElement != null)
            {
                oldElement.PreviewMouseWheel -= AssociatedObjectOnPreviewMouseWheel;
            }

            if (newElement != null)
            {
                newElement.PreviewMouseWheel += AssociatedObjectOnPreviewMouseWheel;
            }
        }

        public ScrollViewer PageScrollViewer
        {
            get => (ScrollViewer) GetValue(PageScrollViewerProperty);
            set => SetValue(PageScrollViewerProperty, value);
        }

        public FrameworkElement ForceElement
        {
            get => (FrameworkElement) GetValue(ForceElementProperty);
            set => SetValue(ForceElementProperty, value);
        }

        private void AssociatedObjectOnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // An item whose container has not been generated yields null, which fails the type
            // test and is skipped.
            foreach (object dataBoundItem in AssociatedObject.Items)
            {
                if (AssociatedObject.ItemContainerGenerator.ContainerFromItem(dataBoundItem) is FrameworkElement itemImage && itemImage.IsMouseOver == true)
                {
                    return;
                }
            }

            // Delta is divided by 3, so a standard notch of 120 moves the offset by 40 units. A
            // positive delta (wheel up) lowers the offset, scrolling toward the top. Marking the
            // event handled stops inner controls from also scrolling on it.
            PageScrollViewer.ScrollToVerticalOffset(PageScrollViewer.VerticalOffset - e.Delta / 3d);
            e.Handled = true;
        }
    }
}
