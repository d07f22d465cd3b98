/*
 * Drives an inline title editor hosted in a Grid. When the grid becomes visible, its text box is
 * fully selected and focused. Key, button and focus events are turned into ExecuteCommand calls:
 * Return and a press on SaveButton pass true, while Escape and focus leaving the grid pass false.
 * The text box and the button are separate dependency properties and are not looked up inside the
 * grid.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace QuabeVia.Components.DialBoard
{
    public class EditPageTitleBehavior : Behavior<Grid>
    {
        public static readonly DependencyProperty ExecuteCommandProperty = DependencyProperty.Register(
            nameof(ExecuteCommand), typeof(ICommand), typeof(EditPageTitleBehavior), new PropertyMetadata(null));

        public static readonly DependencyProperty AssociatedTextBoxProperty = DependencyProperty.Register(
            nameof(AssociatedTextBox), typeof(TextBox), typeof(EditPageTitleBehavior), new PropertyMetadata(default(TextBox)));

        public static readonly DependencyProperty SaveButtonProperty = DependencyProperty.Register(
            nameof(SaveButton), typeof(System.Windows.Controls.Button), typeof(EditPageTitleBehavior), new PropertyMetadata(default(System.Windows.Controls.Button)));

        public ICommand ExecuteCommand
        {
            get => (ICommand)GetValue(ExecuteCommandProperty);
            set => SetValue(ExecuteCommandProperty, value);
        }

        public TextBox AssociatedTextBox
        {
            get => (TextBox)GetValue(AssociatedTextBoxProperty);
            set => SetValue(AssociatedTextBoxProperty, value);
        }

        public System.Windows.Controls.Button SaveButton
        {
            get => (System.Windows.Controls.Button)GetValue(SaveButtonProperty);
            set => SetValue(SaveButtonProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            this.AssociatedObject.IsVisibleChanged += AssociatedObjectOnIsVisibleChanged;
            this.AssociatedObject.PreviewKeyDown += AssociatedObjectOnPreviewKeyDown;
            // SaveButton is dereferenced here, so it must already be set when the behavior
            // attaches; assigning a different button later does not move this subscription.
            SaveButton.PreviewMouseDown += SaveButtonOnPreviewMouseDown;
            this.AssociatedObject.LostFocus += AssociatedObjectOnLostFocus;
        }

        /// <summary>
        /// Handling the press on PreviewMouseDown makes the true call come before the focus change
        /// the press causes, so any false from LostFocus follows it.
        /// </summary>
        private void SaveButtonOnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            ExecuteCommand?.Execute(true);
        }

        /// <summary>
        /// LostFocus bubbles, so this runs whenever any focused element inside the grid loses
        /// focus, including focus moving between the grid's own children.
        /// </summary>
        private void AssociatedObjectOnLostFocus(object sender, RoutedEventArgs e)
        {
            ExecuteCommand?.Execute(false);
        }

        /// <summary>
        /// Other keys pass through untouched, and Return and Escape are not marked handled, so the
        /// text box still receives them.
        /// </summary>
        private void AssociatedObjectOnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ExecuteCommand?.Execute(true);
            }
            else if (e.Key == Key.Escape)
            {
                ExecuteCommand?.Execute(false);
            }
        }

        private void AssociatedObjectOnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.AssociatedObject.IsVisible)
            {
                // Queued on the dispatcher so selection and focus apply after the visibility
                // change is processed; AssociatedTextBox must be set by then.
                this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    AssociatedTextBox.SelectAll();
                    AssociatedTextBox.Focus();
                }));
            }
        }
    }
}
