/*
 * Turns keyboard presses in a dial pad text box into dial pad button commands and reports pastes.
 * KeyDown and KeyUp both map the key through ConvertKeyToNumber. For a recognised key they run
 * DigitPressedCommand with a KeyPressCommandParameter whose flag is true on down and false on up,
 * so the command sees both press and release. A paste of non-blank string data runs PasteCommand.
 * All three handlers are added in OnAttached and removed in OnDetaching.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using DrameNix.Common.CallWell;

namespace QuabeVia.Components.CallWell
{
    public class DialPadButtonPadTextBoxKeyBehavior : Behavior<TextBox>
    {
        /// <summary>
        /// Command run with a KeyPressCommandParameter for every recognised key down and key up.
        /// </summary>
        public static readonly DependencyProperty DigitPressedCommandDependencyProperty = DependencyProperty.Register("DigitPressedCommand", typeof(ICommand), typeof(DialPadButtonPadTextBoxKeyBehavior), new PropertyMetadata(null));
        /// <summary>
        /// Command run with no argument when non-blank text is pasted.
        /// </summary>
        public static readonly DependencyProperty PasteCommandDependencyProperty = DependencyProperty.Register("PasteCommand", typeof(ICommand), typeof(DialPadButtonPadTextBoxKeyBehavior), new PropertyMetadata(null));

        public ICommand DigitPressedCommand
        {
            get => (ICommand)GetValue(DigitPressedCommandDependencyProperty);
            set => SetValue(DigitPressedCommandDependencyProperty, value);
        }

        public Prism.Commands.DelegateCommand PasteCommand
        {
            get => (Prism.Commands.DelegateCommand)GetValue(PasteCommandDependencyProperty);
            set => SetValue(PasteCommandDependencyProperty, value);
        }

        protected override void OnAttached()
        {
            if (AssociatedObject != null)
            {
                base.OnAttached();
                AssociatedObject.KeyDown += AssociatedObject_KeyDown;
                AssociatedObject.KeyUp += AssociatedObject_KeyUp;
                DataObject.AddPastingHandler(AssociatedObject, AssociatedObject_Paste);
            }
        }

        protected override void OnDetaching()
        {
            if (AssociatedObject != null)
            {
                AssociatedObject.KeyDown -= AssociatedObject_KeyDown;
                AssociatedObject.KeyUp -= AssociatedObject_KeyUp;
                DataObject.RemovePastingHandler(AssociatedObject, AssociatedObject_Paste);
                base.OnDetaching();
            }
        }

        private void AssociatedObject_Paste(object sender, DataObjectPastingEventArgs e)
        {
            // The paste is not cancelled here, so the text box still receives the text after
            // PasteCommand runs; blank or non-string data runs nothing.
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                var text = (string)e.DataObject.GetData(typeof(string));

                if (!string.IsNullOrWhiteSpace(text))
                {
                    PasteCommand?.Execute();
                }
            }
        }

        private void AssociatedObject_KeyDown(object sender, KeyEventArgs e)
        {
            var textBox = sender as TextBox;

            if (textBox != null)
            {
                var button = ConvertKeyToNumber(e.Key);

                // Keys that map to None, such as letters, send no command.
                if (button != DialPadButtonPadButtonEnum.None)
                {
                    var parameter = new KeyPressCommandParameter(button, true);
                    DigitPressedCommand?.Execute(parameter);
                }
            }
        }

        private void AssociatedObject_KeyUp(object sender, KeyEventArgs e)
        {
            var textBox = sender as TextBox;

            if (textBox != null)
            {
                var button = ConvertKeyToNumber(e.Key);

                if (button != DialPadButtonPadButtonEnum.None)
                {
                    var parameter = new KeyPressCommandParameter(button, false);
                    DigitPressedCommand?.Execute(parameter);
                }
            }
        }

        /// <summary>
        /// Converts the given key code to the corresponding dial pad button.
        /// To support different culture, the Preview/Down event is not handling number characters typed.
        /// </summary>
        public DialPadButtonPadButtonEnum ConvertKeyToNumber(Key key)
        {
            // Shift is read live from Keyboard when the event runs, not from the key event. On key
            // up the result therefore depends on whether Shift is still held: pressing Shift+8 and
            // letting go of Shift first sends Star on down and Eight on up.
            switch (key)
            {
                case Key.D8:
                    // On the top-row 8, Shift gives Star and a plain press gives Eight.
                    if (!Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.RightShift))
                    {
                        return DialPadButtonPadButtonEnum.Eight;
                    }

                    return DialPadButtonPadButtonEnum.Star;
                case Key.D3:
                    // On the top-row 3, Shift gives Hash and a plain press gives Three.
                    if (!Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.RightShift))
                    {
                        return DialPadButtonPadButtonEnum.Three;
                    }

                    return DialPadButtonPadButtonEnum.Hash;
                case Key.D1:
                case Key.NumPad1:
                    return DialPadButtonPadButtonEnum.One;
                case Key.D2:
                case Key.NumPad2:
                    return DialPadButtonPadButtonEnum.Two;
                // NumPad3 has its own case because D3 is handled above with a Shift check; NumPad8
                // below is separate for the same reason.
                case Key.NumPad3:
                    return DialPadButtonPadButtonEnum.Three;
                case Key.D4:
                case Key.NumPad4:
                    return DialPadButtonPadButtonEnum.Four;
                case Key.D5:
                case Key.NumPad5:
                    return DialPadButtonPadButtonEnum.Five;
                case Key.D6:
                case Key.NumPad6:
                    return DialPadButtonPadButtonEnum.Six;
                case Key.D7:
                case Key.NumPad7:
                    return DialPadButtonPadButtonEnum.Seven;
                case Key.NumPad8:
                    return DialPadButtonPadButtonEnum.Eight;
                case Key.D9:
                case Key.NumPad9:
                    return DialPadButtonPadButtonEnum.Nine;
                case Key.D0:
                case Key.NumPad0:
                // The keypad Add key maps to Zero, the same button whose right release types "+"
                // in the button behavior.
                case Key.Add:
                    return DialPadButtonPadButtonEnum.Zero;
                case Key.Multiply:
                    return DialPadButtonPadButtonEnum.Star;
                case Key.OemPlus:
                    // OemPlus counts only with Shift held, as Zero; a plain OemPlus gives None.
                    if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                    {
                        return DialPadButtonPadButtonEnum.Zero;
                    }

                    return DialPadButtonPadButtonEnum.None;
                default:
                    return DialPadButtonPadButtonEnum.None;
            }
        }
    }
}
