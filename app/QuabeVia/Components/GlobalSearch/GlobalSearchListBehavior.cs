/*
 * Lets a search TextBox drive the result list below it from the keyboard. While the behavior is
 * attached, Up and Down move the selection through one bound command, and Return runs the selected
 * item's action through another. The behavior holds no list state of its own: both commands come
 * from bindings and are skipped when unset.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace QuabeVia.Components.GlobalSearch
{
    public class GlobalSearchListBehavior : Behavior<TextBox>
    {
        #region Public Properties

        public static readonly DependencyProperty ChangeSelectionCommandProperty = DependencyProperty.Register("ChangeSelectionCommand", typeof(ICommand), typeof(GlobalSearchListBehavior), new PropertyMetadata(default(ICommand)));

        public static readonly DependencyProperty InvokeSelectedItemActionCommandProperty = DependencyProperty.Register("InvokeSelectedItemActionCommand", typeof(ICommand), typeof(GlobalSearchListBehavior), new PropertyMetadata(default(ICommand)));

        public ICommand ChangeSelectionCommand
        {
            get => (ICommand)GetValue(ChangeSelectionCommandProperty);
            set => SetValue(ChangeSelectionCommandProperty, value);
        }

        public ICommand InvokeSelectedItemActionCommand
        {
            get => (ICommand)GetValue(InvokeSelectedItemActionCommandProperty);
            set => SetValue(InvokeSelectedItemActionCommandProperty, value);
        }

        #endregion Public Properties

        #region Overrides

        protected override void OnAttached()
        {
            base.OnAttached();

            // listen for up and down arrow key inputs - these will traverse the list below this view
            AssociatedObject.PreviewKeyDown += AssociatedObjectOnPreviewKeyDown;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.PreviewKeyDown -= AssociatedObjectOnPreviewKeyDown;
        }

        #endregion Overrides

        #region Private Methods

        /// <summary>
        /// PreviewKeyDown tunnels, so this runs before the TextBox handles the key. Down passes
        /// true and Up passes false to ChangeSelectionCommand. Neither arrow is marked handled, so
        /// the TextBox still receives it. CanExecute is not consulted before either command runs.
        /// </summary>
        private void AssociatedObjectOnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down)
            {
                ChangeSelectionCommand?.Execute(true);
            }
            else if (e.Key == Key.Up)
            {
                ChangeSelectionCommand?.Execute(false);
            }
            else if (e.Key == Key.Return)
            {
                InvokeSelectedItemActionCommand?.Execute(null);
                // Marking Return handled stops it from reaching the TextBox and later handlers
                // once the action has run.
                e.Handled = true;
            }
        }

        #endregion Private Methods
    }
}
