/*
 * Gives keyboard focus to the attached control each time it becomes visible; a change to hidden
 * does nothing. Both focus calls are queued on the control's dispatcher, so they run after the
 * visibility change has been handled rather than during it, and they come one after the other on
 * the same control.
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
                AssociatedObject.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    Keyboard.Focus(AssociatedObject);
                    AssociatedObject.Focus();
                }));
            }
        }
    }
}
