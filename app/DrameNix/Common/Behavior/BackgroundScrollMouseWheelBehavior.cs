/*
 * Scrolls a page-level ScrollViewer when the mouse wheel turns over a chosen element but not over
 * any item of the attached ItemsControl. The handler is hooked only through ForceElement, so
 * attaching the behavior by itself hooks nothing. When the pointer is over an item container, the
 * event is left for the items to handle. Otherwise the page scrolls and the event is marked
 * handled.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using JetBrains.Annotations;

namespace DrameNix.Common.Behavior
{
    [ExcludeFromCodeCoverage]
    [PublicAPI]
    public class BackgroundScrollMouseWheelBehavior : Behavior<ItemsControl>
    {
        public static readonly DependencyProperty PageScrollViewerProperty = DependencyProperty.Register(
            nameof(PageScrollViewer), typeof(ScrollViewer), typeof(BackgroundScrollMouseWheelBehavior),
            new PropertyMetadata(null));

        public ScrollViewer PageScrollViewer
        {
            get => (ScrollViewer) GetValue(PageScrollViewerProperty);
            set => SetValue(PageScrollViewerProperty, value);
        }
        
        public static readonly DependencyProperty ForceElementProperty = DependencyProperty.Register(
            nameof(ForceElement), typeof(FrameworkElement), typeof(BackgroundScrollMouseWheelBehavior),
            new PropertyMetadata(null, ForceElementChanged));

        /// <summary>
        /// Property-changed callback that passes the old and new values to the instance method, so
        /// the subscription follows each change of ForceElement.
        /// </summary>
        private static void ForceElementChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as BackgroundScrollMouseWheelBehavior)?
                .ForceElementChanged(args.OldValue as FrameworkElement, args.NewValue as FrameworkElement);
        }

        /// <summary>
        /// Moves the wheel subscription from the old element to the new one, so at most the current
        /// element drives the handler. A null on either side is skipped.
        /// </summary>
        private void ForceElementChanged(FrameworkElement oldElement, FrameworkElement newElement)
        {
            if (oldElement != null)
                oldElement.PreviewMouseWheel -= AssociatedObjectOnPreviewMouseWheel;
            if (newElement != null)
                newElement.PreviewMouseWheel += AssociatedObjectOnPreviewMouseWheel;
        }
        
        public FrameworkElement ForceElement
        {
            get => (FrameworkElement) GetValue(ForceElementProperty);
            set => SetValue(ForceElementProperty, value);
        }        
        

        private void AssociatedObjectOnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Items whose container is not generated give null and are skipped. The first realized
            // container under the pointer ends the method without touching Handled.
            foreach (var item in AssociatedObject.Items)
            {
                var frameworkElement = AssociatedObject.ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement;
                if (frameworkElement?.IsMouseOver != true) 
                    continue;
                
                return;
            }
            
            // Dividing the delta by 3 sets the step. A delta of 120 lowers the offset by 40, which
            // scrolls up, and a delta of -120 raises it by 40.
            PageScrollViewer.ScrollToVerticalOffset(PageScrollViewer.VerticalOffset - e.Delta / 3d);
            e.Handled = true;
        }
    }
}
