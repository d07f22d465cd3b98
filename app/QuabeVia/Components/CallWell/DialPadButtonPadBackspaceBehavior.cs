#region Namespaces

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;

#endregion


namespace QuabeVia.Components.CallWell
{
    /// <summary>
    /// Handle the behavior for the backspace key.
    /// </summary>
    public class DialPadButtonPadBackspaceBehavior : Behavior<ButtonBase>
    {
        /// <summary>
        /// This is the phone number text box
        /// </summary>
        public static readonly DependencyProperty NumberTextBoxProperty = DependencyProperty.Register("NumberTextBox", typeof(TextBox), typeof(DialPadButtonPadBackspaceBehavior), new UIPropertyMetadata());

        public TextBox NumberTextBox
        {
            get { return (TextBox)GetValue(NumberTextBoxProperty); }
            set { SetValue(NumberTextBoxProperty, value); }
        }

        #region Private Properties

        private ButtonBase AssociatedButton
        {
            get { return AssociatedObject; }
        }

        #endregion

        #region Overridden Methods

        protected override void OnAttached()
        {
            // this should never be null, but just in case something changes later make sure it is not null
            if (AssociatedObject != null)
            {
                // default behavior
                base.OnAttached();

                // The preview event is used so the deletion happens before the button itself
                // handles the mouse up.
                AssociatedButton.PreviewMouseLeftButtonUp += AssociatedObject_LeftMouseUp;
            }
        }

        private void AssociatedObject_LeftMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Focus first so the caret index read below belongs to the text box as the user last
            // left it.
            NumberTextBox.Focus();

            // With the caret at index zero there is nothing before it to remove, so the click only
            // focuses the box.
            if (NumberTextBox.CaretIndex > 0)
            {
                var deleteIndex = NumberTextBox.CaretIndex - 1;

                // Deletes the single character before the caret; for text "1234" with caret at 3
                // this gives "124" and caret 2. Any selected text is ignored.
                NumberTextBox.Text = NumberTextBox.Text.Remove(deleteIndex, 1);
                // Setting Text moves the caret, so it is put back where the removed character was.
                NumberTextBox.CaretIndex = deleteIndex;
            }
        }

        protected override void OnDetaching()
        {
            // this should never be null, but just in case something changes later make sure it is not null
            if (AssociatedObject != null)
            {
                AssociatedObject.PreviewMouseLeftButtonUp -= AssociatedObject_LeftMouseUp;

                base.OnDetaching();
            }
        }

        #endregion
    }
}
