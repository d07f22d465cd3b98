/*
 * Turns mouse presses on a Button into paired command calls. Pressing a mouse button runs Command
 * with a parameter whose IsKeyDown is true, and releasing it runs Command again with IsKeyDown
 * false. The handlers are hooked only in OnAttached, so nothing fires until the behavior is
 * attached to a button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace C9CloudHub.Wpf.VirtualCloudHub.Behavior
{
    public class CloudHubKeydownKeyupCommandBehavior : Behavior<Button>
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(CloudHubKeydownKeyupCommandBehavior), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(CloudHubKeydownKeyupCommandBehavior), new PropertyMetadata(null));

        public ICommand Command
        {
            get => (ICommand) GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            // The tunnelling Preview events run before the Button's own click handling, so both
            // the press and the release still reach these handlers.
            AssociatedObject.PreviewMouseDown += AssociatedObjectOnPreviewMouseDown;
            AssociatedObject.PreviewMouseUp += AssociatedObjectOnPreviewMouseUp;
        }

        private void AssociatedObjectOnPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // A null Command skips the call. A fresh parameter object is built for every event.
            Command?.Execute(new VirtualCloudHubButtonCommandParameter {IsKeyDown = false});
        }

        private void AssociatedObjectOnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Command?.Execute(new VirtualCloudHubButtonCommandParameter {IsKeyDown = true});
        }
    }
}
