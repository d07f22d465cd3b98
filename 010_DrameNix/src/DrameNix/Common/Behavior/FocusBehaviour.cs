/*
 * Gives keyboard focus to the attached control each time it becomes visible; hiding it does
 * nothing.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace DrameNix.Common.Behavior
{
    [ExcludeFromCodeCoverage]
    public class FocusBehaviour : Behavior<Control>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.IsVisibleChanged += OnVisibleChanged;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.IsVisibleChanged -= OnVisibleChanged;
            base.OnDetaching();
        }

        private void OnVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (AssociatedObject.IsVisible)
            {
                // Focus is queued on the dispatcher so it is set after the visibility change has
                // been processed. Keyboard.Focus sets keyboard focus, and Focus sets logical focus
                // as well.
                AssociatedObject.Dispatcher.BeginInvoke((Action) (() =>
                {
                    Keyboard.Focus(AssociatedObject);
                    AssociatedObject.Focus();
                }));
            }
        }
    }
}
