/*
 * Runs a bound command each time the attached context menu closes, passing CommandParameter as its
 * argument.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace QuabeVia.Components.DialBoard
{
    public class CommandOnCloseBehavior : Behavior<ContextMenu>
    {
        /// <summary>
        /// Executed on every close without a CanExecute check; when it is unbound, closing does
        /// nothing.
        /// </summary>
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command",
            typeof(ICommand), typeof(CommandOnCloseBehavior), new PropertyMetadata(null));

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        /// <summary>
        /// Read at close time, so the value bound when the menu closes is the one passed.
        /// </summary>
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register("CommandParameter",
            typeof(object), typeof(CommandOnCloseBehavior), new PropertyMetadata(null));

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            // Subscribed here and removed in OnDetaching, so each close runs the command once per
            // attached menu.
            AssociatedObject.Closed += AssociatedObjectOnClose;
        }

        private void AssociatedObjectOnClose(object sender, RoutedEventArgs e)
        {
            Command?.Execute(CommandParameter);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.Closed -= AssociatedObjectOnClose;
        }
    }
}
