// Stands in for Prism.Interactivity.InvokeCommandAction of the Prism.Wpf package: a trigger action that runs its Command
// with the parameter it is invoked with, or with CommandParameter when that is set.
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Prism.Interactivity
{
    public class InvokeCommandAction : TriggerAction<UIElement>
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
            nameof(Command), typeof(ICommand), typeof(InvokeCommandAction));

        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(
            nameof(CommandParameter), typeof(object), typeof(InvokeCommandAction));

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        protected override void Invoke(object parameter)
        {
            var command = Command;
            if (command == null)
                return;

            var commandParameter = ReadLocalValue(CommandParameterProperty) != DependencyProperty.UnsetValue ? CommandParameter : parameter;
            if (command.CanExecute(commandParameter))
                command.Execute(commandParameter);
        }
    }
}
