/*
 * Lets a Ctrl+click move a check box between indeterminate (null) and unchecked, using
 * PreviewMouseDown. Plain clicks pass through untouched, and the handler is removed on detach.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace QuabeVia.Components.Community.ConnectionInvite
{
    public class IgnoreCheckBoxNullStateBehavior : Behavior<CheckBox>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewMouseDown += AssociatedObjectOnPreviewMouseUp;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PreviewMouseDown -= AssociatedObjectOnPreviewMouseUp;
        }

        private void AssociatedObjectOnPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // only ctrl+click defines the indeterminate state
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                // Null becomes false. Checked or unchecked becomes null, so repeated Ctrl+clicks
                // alternate between null and false.
                if (AssociatedObject.IsChecked == null)
                {
                    AssociatedObject.SetValue(ToggleButton.IsCheckedProperty, false);
                }
                else
                {
                    AssociatedObject.SetValue(ToggleButton.IsCheckedProperty, null);
                }
                // Marking the event handled keeps the check box's own mouse-down handling from
                // running on top of the value set here.
                e.Handled = true;
            }
        }
    }
}
