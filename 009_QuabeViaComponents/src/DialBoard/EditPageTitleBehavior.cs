/*
 * Turns a grid into an inline title editor. When the grid becomes visible, its text box gets focus
 * with all text selected. The bound command is executed with true to commit (Enter or pressing the
 * save button) or with false to cancel (Escape or the grid losing focus), and that parameter is
 * the only signal of which outcome was chosen.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace QuabeVia.Components.DialBoard
{
    public class EditPageTitleBehavior : Behavior<Grid>
    {
        public static readonly DependencyProperty ExecuteCommandProperty = DependencyProperty.Register(
            "ExecuteCommand", typeof(ICommand), typeof(EditPageTitleBehavior), new PropertyMetadata(null));

        public ICommand ExecuteCommand
        {
            get => (ICommand)GetValue(ExecuteCommandProperty);
            set => SetValue(ExecuteCommandProperty, value);
        }

        public static readonly DependencyProperty AssociatedTextBoxProperty = DependencyProperty.Register(
            "AssociatedTextBox", typeof (TextBox), typeof (EditPageTitleBehavior), new PropertyMetadata(default(TextBox)));

        public TextBox AssociatedTextBox
        {
            get { return (TextBox)GetValue(AssociatedTextBoxProperty); }
            set { SetValue(AssociatedTextBoxProperty, value); }
        }
        public static readonly DependencyProperty SaveButtonProperty = DependencyProperty.Register(
            "SaveButton", typeof (Button), typeof (EditPageTitleBehavior), new PropertyMetadata(default(Button)));

        public Button SaveButton
        {
            get { return (Button)GetValue(SaveButtonProperty); }
            set { SetValue(SaveButtonProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.IsVisibleChanged += AssociatedObjectOnIsVisibleChanged;
            AssociatedObject.PreviewKeyDown += AssociatedObjectOnPreviewKeyDown;
            // SaveButton must already be set when the behavior attaches, since it is dereferenced
            // here without a null check.
            SaveButton.PreviewMouseDown += SaveButtonOnPreviewMouseDown;
            AssociatedObject.LostFocus += AssociatedObjectOnLostFocus;
        }

        private void SaveButtonOnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            ExecuteCommand?.Execute(true);
        }

        private void AssociatedObjectOnLostFocus(object sender, RoutedEventArgs e)
        {
            ExecuteCommand?.Execute(false);
        }

        private void AssociatedObjectOnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // No key is marked handled, so Enter and Escape still continue on to the text box
            // after the command runs.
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
            if (AssociatedObject.IsVisible)
            {
                // Selection and focus are queued on the dispatcher instead of run inline, so they
                // happen after the visibility change has been processed. Nothing is done when the
                // grid becomes hidden.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    AssociatedTextBox.SelectAll();
                    AssociatedTextBox.Focus();
                }));
            }
        }
    }
}
