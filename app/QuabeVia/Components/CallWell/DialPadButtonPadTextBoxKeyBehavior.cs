/*
 * Keeps a dial pad text box and a dial tone dial pad model in sync in both directions, and reports
 * keyboard and paste input through bound commands. Key down and key up both go to
 * DigitPressedCommand with the key mapped to a dial pad button. Key up also copies the text and
 * caret into the model, while the model's TextBoxUpdate event writes text and caret back into the
 * box. The service can arrive before or after attaching: OnAttached wires it if it is already set,
 * and the property-changed callback moves the subscriptions when it changes later.
 */
#region Namespaces

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using DrameNix.Common.CallWell;
using Prism.Commands;

#endregion


namespace QuabeVia.Components.CallWell
{
    /// <summary>
    /// Handle the key behaviors for the text box.
    /// </summary>
    public class DialPadButtonPadTextBoxKeyBehavior : Behavior<TextBox>
    {
        public static readonly DependencyProperty CaretPositionDependencyProperty = DependencyProperty.Register("CaretPosition", typeof(int), typeof(DialPadButtonPadTextBoxKeyBehavior), new PropertyMetadata(0));

        /// <summary>
        /// Trader DialPadService view model.
        /// </summary>
        public static readonly DependencyProperty DialPadServiceDependencyProperty = DependencyProperty.Register("DialPadService", typeof(ITraderDialPadService), typeof(DialPadButtonPadTextBoxKeyBehavior), new PropertyMetadata(null, OnDialPadServiceChanged));

        /// <summary>
        /// Command to execute when a digit is pressed.
        /// </summary>
        public static readonly DependencyProperty DigitPressedCommandDependencyProperty = DependencyProperty.Register("DigitPressedCommand", typeof(ICommand), typeof(DialPadButtonPadTextBoxKeyBehavior), new PropertyMetadata(null));

        /// <summary>
        /// Command to execute when the user tries to paste the clip board into the text box.
        /// </summary>
        public static readonly DependencyProperty PasteCommandDependencyProperty = DependencyProperty.Register("PasteCommand", typeof(ICommand), typeof(DialPadButtonPadTextBoxKeyBehavior), new PropertyMetadata(null));

        public int CaretPosition
        {
            get => (int)GetValue(CaretPositionDependencyProperty);
            set => SetValue(CaretPositionDependencyProperty, value);
        }

        public ITraderDialPadService DialPadService
        {
            get => (ITraderDialPadService)GetValue(DialPadServiceDependencyProperty);
            set => SetValue(DialPadServiceDependencyProperty, value);
        }

        public ICommand DigitPressedCommand
        {
            get => (ICommand)GetValue(DigitPressedCommandDependencyProperty);
            set => SetValue(DigitPressedCommandDependencyProperty, value);
        }

        /// <summary>
        /// The dependency property is typed ICommand, but this getter casts to DelegateCommand, so
        /// the bound value must be a DelegateCommand or reading it throws InvalidCastException. The
        /// cast is what allows the parameterless Execute call used on paste.
        /// </summary>
        public DelegateCommand PasteCommand
        {
            get => (DelegateCommand)GetValue(PasteCommandDependencyProperty);
            set => SetValue(PasteCommandDependencyProperty, value);
        }

        /// <summary>
        /// Runs on every change of DialPadService, including the first value a binding supplies.
        /// The KeyUp handler is moved only when the behavior is already attached; before that,
        /// OnAttached adds it.
        /// </summary>
        private static void OnDialPadServiceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is DialPadButtonPadTextBoxKeyBehavior behavior))
            {
                return;
            }

            if (e.OldValue is ITraderDialPadService oldDialPadService)
            {
                if (oldDialPadService.DialPadItem is ICallWellDialToneDialPadItem oldDialPadItem)
                {
                    oldDialPadItem.DialPadButtonPad.TextBoxUpdate -= behavior.UpdateTextBoxFromDialPadModel;
                }

                if (behavior.AssociatedObject != null)
                {
                    behavior.AssociatedObject.KeyUp -= behavior.UpdateDialPadModelFromTextBox;
                }
            }

            if (e.NewValue is ITraderDialPadService newDialPadService)
            {
                // Only a dial tone item gets a model subscription. The KeyUp handler is still
                // added for other item kinds, but it returns early for them.
                if (newDialPadService.DialPadItem is ICallWellDialToneDialPadItem newDialPadItem)
                {
                    newDialPadItem.DialPadButtonPad.TextBoxUpdate += behavior.UpdateTextBoxFromDialPadModel;
                }

                if (behavior.AssociatedObject != null)
                {
                    // Use the key up event, because the text box has already been updated.
                    behavior.AssociatedObject.KeyUp += behavior.UpdateDialPadModelFromTextBox;
                }
            }
        }

        #region Overridden Methods

        /// <summary>
        /// When nothing is attached, the method returns before calling base and no handler is
        /// added.
        /// </summary>
        protected override void OnAttached()
        {
            if (AssociatedObject == null)
            {
                return;
            }

            // default behavior
            base.OnAttached();

            // Both key events share one handler, which tells a press from a release by e.IsDown.
            AssociatedObject.KeyDown += AssociatedObject_KeyPress;
            AssociatedObject.KeyUp += AssociatedObject_KeyPress;

            // handle paste.
            DataObject.AddPastingHandler(AssociatedObject, AssociatedObject_Paste);

            // register DialPadService.
            if (DialPadService != null)
            {
                if (DialPadService.DialPadItem is ICallWellDialToneDialPadItem dialPadItem)
                {
                    dialPadItem.DialPadButtonPad.TextBoxUpdate += UpdateTextBoxFromDialPadModel;
                }

                AssociatedObject.KeyUp += UpdateDialPadModelFromTextBox;
            }
        }

        /// <seealso cref="UpdateTextBoxFromDialPadModel(string, int)"/>
        private void UpdateDialPadModelFromTextBox(object sender, EventArgs e)
        {
            // Does nothing without a service or a dial tone item. It runs on KeyUp, when the text
            // box already holds the edited text; Invoke runs the copy on the UI thread and blocks
            // until it finishes.
            if (!(DialPadService?.DialPadItem is ICallWellDialToneDialPadItem dialPadItem))
            {
                return;
            }

            Application.Current.Dispatcher.Invoke(() =>
            {
                dialPadItem.DialPadButtonPad.TextBoxString = AssociatedObject.Text;

                // take the caret index from the text box and set in the dial pad service.
                dialPadItem.DialPadButtonPad.CaretPosition = AssociatedObject.CaretIndex;
            });
        }

        /// <seealso cref="UpdateDialPadModelFromTextBox"/>
        private void UpdateTextBoxFromDialPadModel(string textBoxString, int caretIndex)
        {
            // Invoke marshals the write to the UI thread, whichever thread raises TextBoxUpdate.
            // Setting Text here raises no KeyUp, so the value is not echoed back into the model.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // update the text box with the dial pad service string.
                AssociatedObject.Text = textBoxString;

                // update the caret index in the text box with this index.
                AssociatedObject.CaretIndex = caretIndex;
            });
        }

        private void AssociatedObject_Paste(object sender, DataObjectPastingEventArgs e)
        {
            // Only string content counts, and empty or whitespace-only text does not run
            // PasteCommand. The paste is not cancelled, so the text box still inserts the text
            // itself.
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                var content = e.DataObject.GetData(typeof(string)) as string;
                if (!String.IsNullOrWhiteSpace(content))
                {
                    PasteCommand?.Execute();
                }
            }
        }

        private void AssociatedObject_KeyPress(object sender, KeyEventArgs e)
        {
            var tb = sender as TextBox;
            if (tb == null)
            {
                return;
            }

            // Every key is sent to the command, including keys that map to None. For example,
            // numpad 5 sends Five with IsDown true on KeyDown, then Five with IsDown false on
            // KeyUp.
            var parameter = new KeyPressCommandParameter(ConvertKeyToNumber(e.Key, e.KeyboardDevice.Modifiers), e.IsDown);
            DigitPressedCommand?.Execute(parameter);
        }

        /// <summary>
        /// Take the key that was pressed and convert to the number representation.
        /// </summary>
        /// <param name="key">Key that was pressed on the key board.</param>
        /// <param name="modifiers">Any modifier keys that were also pressed.</param>
        /// <returns>Button that the key represents, default is none.</returns>
        public static DialPadButtonPadButtonEnum ConvertKeyToNumber(Key key, ModifierKeys modifiers)
        {
            // With Shift held, only the star (Shift+8) and pound (Shift+3) keys are dial pad keys.
            if (modifiers == ModifierKeys.Shift && key != Key.D3 && key != Key.D8)
            {
                // The modifiers must equal exactly Shift for this test to apply: Shift+5 returns
                // None here, while Shift+8 and Shift+3 go on to the switch. Combinations such as
                // Ctrl+Shift skip this test entirely.
                return DialPadButtonPadButtonEnum.None;
            }

            // Number-row 8 and 3 check the live Shift state on Keyboard rather than the modifiers
            // argument. Shift+8 gives Star and Shift+3 gives Hash, while unshifted they give Eight
            // and Three; NumPad8 always gives Eight.
            switch (key)
            {
                case Key.D8:
                    return Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift) ? DialPadButtonPadButtonEnum.Star : DialPadButtonPadButtonEnum.Eight;

                case Key.D3:
                    return Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift) ? DialPadButtonPadButtonEnum.Hash : DialPadButtonPadButtonEnum.Three;

                case Key.D1:
                case Key.NumPad1:
                    return DialPadButtonPadButtonEnum.One;

                case Key.D2:
                case Key.NumPad2:
                    return DialPadButtonPadButtonEnum.Two;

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
                // Numpad plus maps to the Zero button, the same button whose right click enters
                // '+'.
                case Key.Add:
                    return DialPadButtonPadButtonEnum.Zero;

                case Key.Multiply:
                    return DialPadButtonPadButtonEnum.Star;

                case Key.OemPlus:
                    return Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift) ? DialPadButtonPadButtonEnum.Zero : DialPadButtonPadButtonEnum.None;

                default:
                    return DialPadButtonPadButtonEnum.None;
            }
        }

        /// <summary>
        /// Unlike OnAttached, base.OnDetaching runs even when AssociatedObject is null. Removing a
        /// handler that was never added has no effect on a .NET event, so the KeyUp removal is
        /// harmless when no service was set.
        /// </summary>
        protected override void OnDetaching()
        {
            if (AssociatedObject != null)
            {
                AssociatedObject.KeyDown -= AssociatedObject_KeyPress;
                AssociatedObject.KeyUp -= AssociatedObject_KeyPress;

                DataObject.RemovePastingHandler(AssociatedObject, AssociatedObject_Paste);

                // The service's item is read at detach time, not kept from when the subscription
                // was made.
                if (DialPadService?.DialPadItem is ICallWellDialToneDialPadItem dialPadItem)
                {
                    dialPadItem.DialPadButtonPad.TextBoxUpdate -= UpdateTextBoxFromDialPadModel;
                }

                AssociatedObject.KeyUp -= UpdateDialPadModelFromTextBox;
            }

            base.OnDetaching();
        }

        #endregion
    }
}
