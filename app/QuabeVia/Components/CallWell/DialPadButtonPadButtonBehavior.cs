#region Namespaces

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using DrameNix.Common.CallWell;

#endregion


namespace QuabeVia.Components.CallWell
{
    /// <summary>
    /// Handle the behaviors for the standard button.
    /// </summary>
    public class DialPadButtonPadButtonBehavior : Behavior<Button>
    {
        public static readonly DependencyProperty DialPadServiceDependencyProperty = DependencyProperty.Register("DialPadService", typeof(ITraderDialPadService), typeof(DialPadButtonPadButtonBehavior), new PropertyMetadata(null));

        /// <summary>
        /// The <see cref="DialPadButtonPadButtonEnum" /> the button represents.
        /// </summary>
        public static readonly DependencyProperty DigitStringProperty = DependencyProperty.Register("Digit", typeof(DialPadButtonPadButtonEnum), typeof(DialPadButtonPadButtonBehavior), new UIPropertyMetadata());

        /// <summary>
        /// The text box element on the phone.
        /// </summary>
        public static readonly DependencyProperty DigitTextBoxProperty = DependencyProperty.Register("DigitTextBox", typeof(TextBox), typeof(DialPadButtonPadButtonBehavior), new UIPropertyMetadata());

        public ITraderDialPadService DialPadService
        {
            get { return (ITraderDialPadService)GetValue(DialPadServiceDependencyProperty); }
            set { SetValue(DialPadServiceDependencyProperty, value); }
        }

        public DialPadButtonPadButtonEnum Digit
        {
            get { return (DialPadButtonPadButtonEnum)GetValue(DigitStringProperty); }
            set { SetValue(DigitStringProperty, value); }
        }

        public TextBox DigitTextBox
        {
            get { return (TextBox)GetValue(DigitTextBoxProperty); }
            set { SetValue(DigitTextBoxProperty, value); }
        }

        private const string Plus = "+";

        private Button AssociatedButton
        {
            get { return AssociatedObject; }
        }

        protected override void OnAttached()
        {
            // this should never be null, but just in case something changes later make sure it is not null
            if (AssociatedObject != null)
            {
                // default behavior
                base.OnAttached();

                AssociatedButton.PreviewMouseLeftButtonUp += AssociatedObject_LeftMouseUp;
                AssociatedButton.PreviewMouseRightButtonUp += AssociatedObject_RightMouseUp;
                // DigitTextBox must already be set when the behavior attaches, or this
                // subscription throws.
                DigitTextBox.TextChanged += DigitTextBox_TextChanged;
            }
        }

        private void DigitTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // When the text box is first focused (by a mouse left click) Windows will select all the text.
            // If that happends and then a new dial pad button is clicked (IE mouse left click), that new char
            // will be inserted over all the text previously selected.  Thus the only text in the dial pad will be
            // the number just inserted.  Deselect all the text here.
            if (DigitTextBox.IsFocused)
            {
                // Clearing the selection here keeps a later button click inserting at the caret
                // instead of replacing the whole text.
                DigitTextBox.SelectionLength = 0;
            }
        }

        private void AssociatedObject_LeftMouseUp(object sender, MouseButtonEventArgs e)
        {
            DigitTextBox.Focus();
            // Assigning SelectedText inserts at the caret, replacing any current selection.
            DigitTextBox.SelectedText = DigitToString(Digit);
            // Inserting through SelectedText leaves the caret before the new character, so it is
            // advanced past it; every inserted string is one character long.
            DigitTextBox.CaretIndex += 1;

            UpdateDialPadModelFromTextBox();
        }

        private void AssociatedObject_RightMouseUp(object sender, MouseButtonEventArgs e)
        {
            // A right click on the zero button enters a plus sign; on any other button it only
            // focuses the box.
            if (Digit == DialPadButtonPadButtonEnum.Zero)
            {
                DigitTextBox.Focus();
                DigitTextBox.SelectedText = Plus;
                DigitTextBox.CaretIndex += 1;
            }
            else
            {
                DigitTextBox.Focus();
            }

            // Runs for every right click, so the model is resynced even when nothing was typed.
            UpdateDialPadModelFromTextBox();
        }

        private void UpdateDialPadModelFromTextBox()
        {
            // Only dial tone dial pads keep a text model; for any other dial pad item the text box
            // is left unsynced.
            if (!(DialPadService.DialPadItem is ICallWellDialToneDialPadItem dialPadItem))
            {
                return;
            }

            // The model is written on the UI thread because it is read back from the text box
            // there.
            Application.Current.Dispatcher.Invoke(() =>
            {
                dialPadItem.DialPadButtonPad.TextBoxString = DigitTextBox.Text;

                // take the caret index from the text box and set in the dial pad button pad service.
                dialPadItem.DialPadButtonPad.CaretPosition = DigitTextBox.CaretIndex;
            });
        }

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
                    // Relies on Digit1 to Digit9 having the enum values 1 to 9; renumbering the
                    // enum would insert the wrong character.
                    return ((int) digit).ToString();

                case DialPadButtonPadButtonEnum.Star:
                    return "*";

                case DialPadButtonPadButtonEnum.Zero:
                    return "0";

                case DialPadButtonPadButtonEnum.Hash:
                    return "#";

                default:
                    // Any other value, including None, throws, so a button must be bound to a dial
                    // pad value.
                    throw new ArgumentOutOfRangeException(nameof(digit), digit, null);
            }
        }

        protected override void OnDetaching()
        {
            // this should never be null, but just in case something changes later make sure it is not null
            if (AssociatedObject != null)
            {
                AssociatedObject.PreviewMouseLeftButtonUp -= AssociatedObject_LeftMouseUp;
                AssociatedObject.PreviewMouseRightButtonUp -= AssociatedObject_RightMouseUp;
                DigitTextBox.TextChanged -= DigitTextBox_TextChanged;

                base.OnDetaching();
            }
        }
    }
}
