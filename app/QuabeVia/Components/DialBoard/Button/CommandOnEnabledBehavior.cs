/*
 * Attaches to a TextBox and runs the bound ExecuteCommand, with the TextBox as its parameter, each
 * time the box's IsEnabled value changes in either direction. The handler is subscribed in
 * OnAttached and removed in OnDetaching.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
namespace QuabeVia.Components.DialBoard.Button
{
    public class CommandOnEnabledBehavior : Behavior<TextBox>
    {
        public static readonly DependencyProperty ExecuteCommandProperty =
           DependencyProperty.Register("ExecuteCommand", typeof(ICommand), typeof(CommandOnEnabledBehavior), new PropertyMetadata(null));

        public ICommand ExecuteCommand
        {
            get { return (ICommand)GetValue(ExecuteCommandProperty); }
            set { SetValue(ExecuteCommandProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.IsEnabledChanged += RunCommand;
        }

        private void RunCommand(object sender, DependencyPropertyChangedEventArgs e)
        { 
                // If ExecuteCommand is not yet bound, the enable change is ignored.
                ExecuteCommand?.Execute(AssociatedObject);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // Unsubscribing keeps the handler from running for a TextBox this behavior no longer
            // belongs to.
            AssociatedObject.IsEnabledChanged -= RunCommand;
        }
    }
}
