/*
 * Moves focus to the attached control once, when it finishes loading, with the call queued on the
 * dispatcher so it runs after the load pass.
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
            Dispatcher.BeginInvoke((Action) (() => AssociatedObject.Focus()));
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.Loaded -= AssociatedObjectOnLoaded;
        }
    }
}
