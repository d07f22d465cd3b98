/*
 * Turns mouse presses and releases on a WPF button into two separate executions of one bound
 * command. Each execution carries the virtual button and a flag that says whether this is the
 * press or the release. A plain Click would fire only once, after the release.
 */
using C9ButtonBoard.Wpf.VirtualButtonBoard;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace C9ButtonBoard.Wpf.VirtualButtonBoard
{
    /// <summary>
    /// The argument handed to the command. Button is null when the bound CommandParameter is not an
    /// IVirtualButtonBoardButton.
    /// </summary>
    public class VirtualButtonBoardButtonCommandParameter
    {
        public IVirtualButtonBoardButton Button { get; set; }
        public bool IsKeyDown { get; set; }
    }
    public class KeydownKeyupCommandBehavior : Behavior<Button>
    {
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
           "Command",
           typeof(ICommand),
           typeof(KeydownKeyupCommandBehavior),
           new PropertyMetadata(default(ICommand)));

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(
            name: "CommandParameter",
            propertyType: typeof(object),
            ownerType: typeof(KeydownKeyupCommandBehavior),
            typeMetadata: new PropertyMetadata(null));

        /// <summary>
        /// The preview events fire for any mouse button. Neither handler marks the event as
        /// handled, so the button's own click handling still runs.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewMouseDown += AssociatedObjectOnPreviewMouseDown;
            AssociatedObject.PreviewMouseUp += AssociatedObjectOnPreviewMouseUp;
        }

        private void AssociatedObjectOnPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // The cast uses "as", so a parameter of the wrong type reaches the command as a null
            // Button instead of throwing here.
            Command?.Execute(new VirtualButtonBoardButtonCommandParameter()
            {
                Button = CommandParameter as IVirtualButtonBoardButton,
                IsKeyDown = false
            }); ;
        }

        private void AssociatedObjectOnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Command?.Execute(new VirtualButtonBoardButtonCommandParameter()
            {
                Button = CommandParameter as IVirtualButtonBoardButton,
                IsKeyDown = true
            });
        }

    }
}
