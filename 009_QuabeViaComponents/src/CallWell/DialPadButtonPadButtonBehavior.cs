/*
 * Types a dial pad symbol into a number text box when the attached button is released. The left
 * button types the symbol of the Digit property. The right button types "+" on the Zero button and
 * only focuses the box on the others. Both act on the "DigitStringTextBox" part of DigitTextBox's
 * template and write through SelectedText, so the symbol replaces any selection or goes in at the
 * caret. A text change handler keeps the caret at the end while that part has focus.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using DrameNix.Common.CallWell;

namespace QuabeVia.Components.CallWell
{
    public class DialPadButtonPadButtonBehavior : Behavior<Button>
    {
        /// <summary>
        /// Text typed by a right-button release on the Zero button.
        /// </summary>
        private const string Plus = "+";

        public static readonly DependencyProperty DigitStringProperty = DependencyProperty.Register("Digit", typeof(DialPadButtonPadButtonEnum), typeof(DialPadButtonPadButtonBehavior), new UIPropertyMetadata());
        public static readonly DependencyProperty DigitTextBoxProperty = DependencyProperty.Register("DigitTextBox", typeof(TextBox), typeof(DialPadButtonPadButtonBehavior), new UIPropertyMetadata());

        public DialPadButtonPadButtonEnum Digit
        {
            get => (DialPadButtonPadButtonEnum)GetValue(DigitStringProperty);
            set => SetValue(DigitStringProperty, value);
        }

        public TextBox DigitTextBox
        {
            get => (TextBox)GetValue(DigitTextBoxProperty);
            set => SetValue(DigitTextBoxProperty, value);
        }

        private Button AssociatedButton => AssociatedObject;

        protected override void OnAttached()
        {
            if (AssociatedObject != null)
            {
                base.OnAttached();
                AssociatedButton.PreviewMouseLeftButtonUp += AssociatedObject_LeftMouseUp;
                AssociatedButton.PreviewMouseRightButtonUp += AssociatedObject_RightMouseUp;
                // DigitTextBox must already be set when the behavior attaches, because its
                // TextChanged event is hooked here.
                DigitTextBox.TextChanged += DigitTextBox_TextChanged;
            }
        }

        private void DigitTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var textBox = DigitTextBox.Template.FindName("DigitStringTextBox", DigitTextBox) as TextBox;

            // Only while the inner box has focus is the caret moved to the end with nothing
            // selected, so the next SelectedText assignment adds after the existing digits instead
            // of replacing them.
            if (textBox != null && textBox.IsFocused)
            {
                textBox.CaretIndex = textBox.Text.Length;
                textBox.SelectionLength = 0;
            }
        }

        private void AssociatedObject_LeftMouseUp(object sender, MouseButtonEventArgs e)
        {
            var textBox = DigitTextBox.Template.FindName("DigitStringTextBox", DigitTextBox) as TextBox;

            if (textBox != null)
            {
                textBox.Focus();
                // Setting SelectedText replaces the current selection, or inserts at the caret
                // when nothing is selected.
                textBox.SelectedText = DigitToString(Digit);
            }
        }

        private void AssociatedObject_RightMouseUp(object sender, MouseButtonEventArgs e)
        {
            var textBox = DigitTextBox.Template.FindName("DigitStringTextBox", DigitTextBox) as TextBox;

            if (textBox != null)
            {
                // Only the Zero button types on a right release; on every other button the release
                // just moves focus to the box.
                if (Digit == DialPadButtonPadButtonEnum.Zero)
                {
                    textBox.Focus();
                    textBox.SelectedText = Plus;
                }
                else
                {
                    textBox.Focus();
                }
            }
        }

        /// <summary>
        /// Maps a button to the single character it types.
        /// </summary>
        private string DigitToString(DialPadButtonPadButtonEnum digit)
        {
            switch (digit)
            {
                case DialPadButtonPadButtonEnum.One:
                case DialPadButtonPadButtonEnum.Two:
                case DialPadButtonPadButtonEnum.Three:
                case DialPadButtonPadButtonEnum.Four:
                case DialPadButtonPadButtonEnum.Five:
                case DialPadButtonPadButtonEnum.Six:
                case DialPadButtonPadButtonEnum.Seven:
                case DialPadButtonPadButtonEnum.Eight:
                case DialPadButtonPadButtonEnum.Nine:
                    // This returns the enum's underlying number as text, so One to Nine must have
                    // the values 1 to 9; with Seven = 7 the result is "7".
                    return ((int)digit).ToString();
                case DialPadButtonPadButtonEnum.Star:
                    return "*";
                case DialPadButtonPadButtonEnum.Zero:
                    return "0";
                case DialPadButtonPadButtonEnum.Hash:
                    return "#";
                default:
                    // None or any unlisted value throws, so Digit must be set to a real key before
                    // the button is clicked.
                    throw new ArgumentOutOfRangeException(nameof(digit), digit, null);
            }
        }

        protected override void OnDetaching()
        {
            if (AssociatedObject != null)
            {
                AssociatedObject.PreviewMouseLeftButtonUp -= AssociatedObject_LeftMouseUp;
                AssociatedObject.PreviewMouseRightButtonUp -= AssociatedObject_RightMouseUp;
                base.OnDetaching();
            }
        }
    }
}
