/*
 * Moves focus to the attached control on each Loaded event. The Focus call is queued on the
 * dispatcher, so it runs after the Loaded handlers instead of during them, and it reacts only to
 * loading, not to visibility.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace DrameNix.Common.Behavior
{
    public class FocusOnLoadBehavior : Behavior<Control>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += AssociatedObjectOnLoaded;
        }

        private void AssociatedObjectOnLoaded(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() => {AssociatedObject.Focus();}));
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.Loaded -= AssociatedObjectOnLoaded;
        }
    }
}
