/*
 * Attaches to a button so that a click runs a bound command and then closes a bound context menu.
 * A menu entry can then act and dismiss its menu in one step. The click handler is added in
 * OnAttached and removed in OnDetaching, and all three settings are dependency properties, so XAML
 * can bind them.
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
        /// All three properties default to null, and the click handler tolerates null in each.
        /// </summary>
        public static readonly DependencyProperty ContextMenuProperty = DependencyProperty.Register("ContextMenu", typeof(ContextMenu), typeof(InvokeCommandCloseContextMenuBehavior), new PropertyMetadata(null));
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(InvokeCommandCloseContextMenuBehavior), new PropertyMetadata(null));
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(object), typeof(InvokeCommandCloseContextMenuBehavior), new PropertyMetadata(null));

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
            AssociatedObject.Click += AssociatedObjectOnClick;
        }

        private void AssociatedObjectOnClick(object sender, RoutedEventArgs e)
        {
            // A null Command is skipped, and the menu is still closed.
            Command?.Execute(CommandParameter);

            // The menu closes only after the command has run. With no ContextMenu bound, only the
            // command runs.
            if (ContextMenu != null)
            {
                ContextMenu.IsOpen = false;
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // Unsubscribing drops the button's reference to this behavior once it is detached.
            AssociatedObject.Click -= AssociatedObjectOnClick;
        }
    }
}
