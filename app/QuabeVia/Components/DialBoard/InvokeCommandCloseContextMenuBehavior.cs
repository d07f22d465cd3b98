/*
 * Lets a button inside a context menu run a bound command and then close that menu with one click.
 * The command, its parameter and the menu are bound as dependency properties. OnAttached hooks the
 * button's Click, and OnDetaching unhooks it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace QuabeVia.Components.DialBoard
{
    public class InvokeCommandCloseContextMenuBehavior : Behavior<ButtonBase>
    {
        /// <summary>
        /// The menu to close after the command runs, normally the menu that hosts the button.
        /// </summary>
        public static readonly DependencyProperty ContextMenuProperty =
            DependencyProperty.Register(nameof(ContextMenu), typeof(ContextMenu), typeof(InvokeCommandCloseContextMenuBehavior), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(InvokeCommandCloseContextMenuBehavior), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register(nameof(CommandParameter), typeof(object), typeof(InvokeCommandCloseContextMenuBehavior), new PropertyMetadata(null));

        public ContextMenu ContextMenu
        {
            get => (ContextMenu)GetValue(ContextMenuProperty);
            set => SetValue(ContextMenuProperty, value);
        }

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

        protected override void OnAttached()
        {
            base.OnAttached();

            this.AssociatedObject.Click += this.AssociatedObjectOnClick;
        }

        /// <summary>
        /// The command runs first, with CommandParameter as its argument, and the menu closes
        /// afterwards. A null Command skips execution but the menu still closes, and a null
        /// ContextMenu leaves nothing to close.
        /// </summary>
        private void AssociatedObjectOnClick(object sender, RoutedEventArgs e)
        {
            Command?.Execute(CommandParameter);
            if (ContextMenu != null)
            {
                ContextMenu.IsOpen = false;
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            this.AssociatedObject.Click -= this.AssociatedObjectOnClick;
        }
    }
}
