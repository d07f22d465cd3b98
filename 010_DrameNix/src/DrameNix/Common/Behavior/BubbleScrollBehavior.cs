/*
 * Redirects mouse-wheel input from an element to its ancestors. The preview event is swallowed,
 * and a fresh MouseWheel event with the same device, timestamp and delta is raised from the
 * element itself, so it bubbles upward instead of being consumed by scrollable children.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace DrameNix.Common.Behavior
{
    [ExcludeFromCodeCoverage]
    public class BubbleScrollBehavior : Behavior<UIElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewMouseWheel += AssociatedObject_PreviewMouseWheel;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.PreviewMouseWheel -= AssociatedObject_PreviewMouseWheel;
            base.OnDetaching();
        }

        void AssociatedObject_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Handling the preview also marks the paired bubbling event handled, so descendants
            // never scroll on it.
            e.Handled = true;
            var e2 = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = UIElement.MouseWheelEvent
            };

            AssociatedObject.RaiseEvent(e2);
        }
    }
}
