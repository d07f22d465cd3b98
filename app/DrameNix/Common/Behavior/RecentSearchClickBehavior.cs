/*
 * Lets any control run a command on a mouse click through two attached properties, Command and
 * CommandParameter, set in markup. Setting Command hooks the element's MouseDown event. Each click
 * then reads both properties from the clicked element and executes the command when it allows it.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;


namespace DrameNix.Common.Behavior
{
    [ExcludeFromCodeCoverage]
    public class RecentSearchClickBehavior : Behavior<Control>
    {
        public static readonly DependencyProperty CommandProperty = 
            DependencyProperty.RegisterAttached("Command", typeof(ICommand), typeof(RecentSearchClickBehavior), new PropertyMetadata(null, OnCommandChanged));
        
        public static readonly DependencyProperty CommandParameterProperty = 
            DependencyProperty.RegisterAttached("CommandParameter", typeof(object), typeof(RecentSearchClickBehavior), new PropertyMetadata(null));

        public static ICommand GetCommand(DependencyObject obj) => (ICommand)obj.GetValue(CommandProperty);
        
        public static void SetCommand(DependencyObject obj, ICommand value) => obj.SetValue(CommandProperty, value);

        public static object GetCommandParameter(DependencyObject obj) => obj.GetValue(CommandParameterProperty);
        
        public static void SetCommandParameter(DependencyObject obj, object value) => obj.SetValue(CommandParameterProperty, value);

        /// <summary>
        /// Removing the handler before adding it keeps at most one MouseDown subscription per
        /// element, even when Command is replaced. Setting Command to null leaves the element
        /// unhooked, and targets that are not UIElements are ignored.
        /// </summary>
        private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is UIElement element)
            {
                element.MouseDown -= OnMouseDown;
                if (e.NewValue != null)
                {
                    element.MouseDown += OnMouseDown;
                }
            }
        }

        /// <summary>
        /// Command and parameter are read at click time, so a parameter changed after Command was
        /// set is still honoured. Any mouse button triggers it.
        /// </summary>
        private static void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            var element = sender as UIElement;
            var command = GetCommand(element);
            var parameter = GetCommandParameter(element);

            if (command != null && command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }
    }
}
