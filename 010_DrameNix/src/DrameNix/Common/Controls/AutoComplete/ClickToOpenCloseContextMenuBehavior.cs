/*
 * Attached to a Button, this behavior toggles the dropdown of the referenced AutoCompleteTextBox.
 * Each left press alternately sets its IsOpen to true and false, starting with true, and the
 * sequence restarts from true when the button is unloaded.
 */
using DrameNix.Common.Controls.AutoComplete;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace DrameNix.Common.Controls.AutoComplete
{
    public class ClickToOpenCloseContextMenuBehavior : Behavior<Button>
    {
        public static readonly DependencyProperty AutoCompleteTextBoxProperty = DependencyProperty.Register(
            "AutoCompleteTextBox", typeof(AutoCompleteTextBox), typeof(ClickToOpenCloseContextMenuBehavior), new PropertyMetadata(default(AutoCompleteTextBox))
        );
        public AutoCompleteTextBox AutoCompleteTextBox
        {
            get => (AutoCompleteTextBox)this.GetValue(AutoCompleteTextBoxProperty);
            set => base.SetValue(AutoCompleteTextBoxProperty, value);
        }

        /// <summary>
        /// Holds the value that the next press writes to IsOpen. Only presses flip it and only
        /// Unloaded resets it; it never reads IsOpen back.
        /// </summary>
        bool _shouldOpen = true;

        #region Dependency properties

        public static readonly DependencyProperty TargetContextMenuProperty = DependencyProperty.Register(
            "TargetContextMenu", typeof(ContextMenu), typeof(ClickToOpenCloseContextMenuBehavior), new PropertyMetadata(default(ContextMenu))
        );

        public ContextMenu TargetContextMenu
        {
            get { return (ContextMenu)GetValue(TargetContextMenuProperty); }
            set { SetValue(TargetContextMenuProperty, value); }
        }

        #endregion

        protected override void OnAttached()
        {
            base.OnAttached();
            // The preview event is raised before the Button's own click handling, so it still
            // arrives when that handling marks the press handled.
            AssociatedObject.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
            AssociatedObject.Unloaded += OnUnloaded;
        }

        private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // AutoCompleteTextBox must be bound before the first press.
            AutoCompleteTextBox.IsOpen = _shouldOpen;
            // Next time the menu should close and vice versa
            _shouldOpen = !_shouldOpen;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Reset to default state if dialog gets opened without a full view refresh
            _shouldOpen = true;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
        }
    }
}
