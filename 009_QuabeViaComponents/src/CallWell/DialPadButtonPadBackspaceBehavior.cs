/*
 * Removes the last character of a dial pad number when the attached button is released with the
 * left mouse button. On each release it looks up the "DigitStringTextBox" part inside the
 * NumberTextBox's template, focuses it and shortens its text. The handler is hooked in OnAttached
 * and unhooked in OnDetaching.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace QuabeVia.Components.CallWell
{
    public class DialPadButtonPadBackspaceBehavior : Behavior<ButtonBase>
    {
        public static readonly DependencyProperty NumberTextBoxProperty = DependencyProperty.Register("NumberTextBox", typeof(TextBox), typeof(DialPadButtonPadBackspaceBehavior), new UIPropertyMetadata());
        
        public TextBox NumberTextBox
        {
            get => (TextBox)GetValue(NumberTextBoxProperty);
            set => SetValue(NumberTextBoxProperty, value);
        }

        private ButtonBase AssociatedButton => AssociatedObject;

        protected override void OnAttached()
        {
            if (AssociatedObject != null)
            {
                base.OnAttached();
                AssociatedButton.PreviewMouseLeftButtonUp += AssociatedObject_LeftMouseUp;
            }
        }

        private void AssociatedObject_LeftMouseUp(object sender, MouseButtonEventArgs e)
        {
            // FindName returns null until the template has been applied, or when the template has
            // no part of that name; the click then does nothing.
            var textBox = NumberTextBox.Template.FindName("DigitStringTextBox", NumberTextBox) as TextBox;

            if (textBox != null)
            {
                textBox.Focus();

                var text = textBox.Text;

                // Empty text is left as it is. Otherwise one character is removed from the end
                // whatever the caret position, so "5551" becomes "555".
                if (text.Length > 0)
                {
                    textBox.Text = text.Substring(0, text.Length - 1);
                }
            }
        }

        protected override void OnDetaching()
        {
            if (AssociatedObject != null)
            {
                AssociatedObject.PreviewMouseLeftButtonUp -= AssociatedObject_LeftMouseUp;
                base.OnDetaching();
            }
        }
    }
}
