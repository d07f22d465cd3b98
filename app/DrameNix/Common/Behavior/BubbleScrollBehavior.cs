/*
 * Turns a wheel event over the element into a fresh MouseWheel event raised on the element itself.
 * Marking the preview as handled keeps controls inside the element from acting on the wheel. The
 * new event carries the same device, timestamp and delta, and bubbles from the element up to its
 * ancestors.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using JetBrains.Annotations;

namespace DrameNix.Common.Behavior
{
    [ExcludeFromCodeCoverage]
    [PublicAPI]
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

        private void AssociatedObject_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            e.Handled = true;
            var eventArgs = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            eventArgs.RoutedEvent = UIElement.MouseWheelEvent;
            AssociatedObject.RaiseEvent(eventArgs);
        }
    }
}
