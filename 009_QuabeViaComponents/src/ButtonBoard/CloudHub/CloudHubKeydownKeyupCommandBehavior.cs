/*
 * Attached to a WPF Button, turns each mouse press and each mouse release into a separate
 * execution of the bound command. This lets an on-screen CloudHub button report key-down and
 * key-up on their own, the way the hardware does.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using DrameNix.Common.DialPadState.CloudHub;

namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    public class CloudHubKeydownKeyupCommandBehavior : Behavior<Button>
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
            "Command", typeof(ICommand), typeof(CloudHubKeydownKeyupCommandBehavior), new PropertyMetadata(null));

        public ICommand Command
        {
            get { return (ICommand) GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(
            "CommandParameter", typeof(object), typeof(CloudHubKeydownKeyupCommandBehavior),
            new PropertyMetadata(null));

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        /// <summary>
        /// Preview events tunnel before the Button's own mouse handling, so these handlers run even
        /// though the Button marks the bubbling mouse events as handled.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewMouseDown += AssociatedObjectOnPreviewMouseDown;
            AssociatedObject.PreviewMouseUp += AssociatedObjectOnPreviewMouseUp;
        }

        /// <summary>
        /// Fires for any mouse button and does nothing when no command is bound. The parameter
        /// carries only the key-down flag, which is false here and true on press.
        /// </summary>
        private void AssociatedObjectOnPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            Command?.Execute(new VirtualCloudHubButtonCommandParameter
            {
                IsKeyDown = false
            });
        }

        private void AssociatedObjectOnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Command?.Execute(new VirtualCloudHubButtonCommandParameter
            {
                IsKeyDown = true
            });
        }
    }
}
