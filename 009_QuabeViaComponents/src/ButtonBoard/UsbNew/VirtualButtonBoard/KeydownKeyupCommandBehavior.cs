/*
 * Attaches to a WPF Button and runs the bound Command on both mouse press and mouse release. Each
 * call receives a new parameter object holding CommandParameter as an IVirtualButtonBoardButton,
 * or null when it is another type, plus an IsKeyDown flag. The preview events tunnel, so they
 * reach this behavior before the Button handles the mouse for its Click logic. They fire for any
 * mouse button, CanExecute is never consulted, and a null Command does nothing. Both dependency
 * properties default to null.
 */
using C9ButtonBoard.Contracts;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace QuabeVia.Components.ButtonBoard.UsbNew.VirtualButtonBoard
{

    public class KeydownKeyupCommandBehavior : Behavior<Button>
    {

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(KeydownKeyupCommandBehavior), new PropertyMetadata(null));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }


        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(KeydownKeyupCommandBehavior), new PropertyMetadata(null));


        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.PreviewMouseDown += AssociatedObjectOnPreviewMouseDown;
            AssociatedObject.PreviewMouseUp += AssociatedObjectOnPreviewMouseUp;
        }

        private void AssociatedObjectOnPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            Command?.Execute(new VirtualButtonBoardButtonCommandParameter
            {
                Button = CommandParameter as IVirtualButtonBoardButton,
                IsKeyDown = false,
            });
        }

        private void AssociatedObjectOnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Command?.Execute(new VirtualButtonBoardButtonCommandParameter
            {
                Button = CommandParameter as IVirtualButtonBoardButton,
                IsKeyDown = true,
            });
        }
    }
}
