namespace QuabeVia.Components.DynamicIntercom
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Interactivity;
    using System.Windows.Controls;

    [ExcludeFromCodeCoverage]
    public class FocusBehaviour : Behavior<Control>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            // The handler is removed in OnDetaching, so the behaviour holds no reference to the
            // control after detach.
            this.AssociatedObject.IsVisibleChanged += this.OnVisibleChanged;
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.IsVisibleChanged -= this.OnVisibleChanged;
            base.OnDetaching();
        }

        private void OnVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only the transition to visible triggers focus; hiding the control does nothing.
            if (this.AssociatedObject.IsVisible)
            {
                // This dispatcher must be used to handle the focus action at the end of UI rendering.
                // Otherwise, the focus action will be ignored in many cases.
                this.AssociatedObject.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Give the control keyboard focus as a precaution in case focus was lost.
                    Keyboard.Focus(this.AssociatedObject);

                    // Control is focused.
                    this.AssociatedObject.Focus();
                }));
            }
        }
    }
}
