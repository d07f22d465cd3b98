/*
 * Dial pad view model for a call well: it holds the typed text, caret position, selected extension
 * and line appearance choices, and exposes commands for send, box-on send, key presses, paste and
 * focus. Mode-specific behaviour (can-send, send, paste and tones on entry) goes to a strategy
 * taken from a factory and replaced whenever DialPadMode changes. InsertAtCaret and BackSpace keep
 * the caret in range and rewrite TextBoxString. Its setter refreshes an open dial-tone item's
 * progress and asks the strategy to send tones; the two editing methods then raise TextBoxUpdate
 * with the new text and caret. Changing the extension resets Privacy and the preferred line
 * appearance.
 */
using DrameNix.Common.CallWell;
using DrameNix.Common.DialPadState;
using QuabeVia.Components.ExtensionAppearances;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using C9Logging.Contracts;

namespace QuabeVia.Components.CallWell
{
    public class CallWellDialPadButtonPad : BindableBase, ICallWellDialPadButtonPad, INotifyPropertyChanged
    {
        private readonly ILogService _logService;
        private readonly ICallWellDialPadButtonPadStrategyFactory _callWellDialPadButtonPadStrategyFactory;
        /// <summary>
        /// The current mode's strategy, which is replaced by the DialPadMode setter.
        /// </summary>
        private ICallWellDialPadButtonPadStrategy _callWellDialPadButtonPadStrategy;
        private DialPadButtonPadMode _dialPadMode;
        private DialPadButtonPadButtonEnum _pressedDigit;
        private string _textBoxString;
        private IAppearanceExtension<IAppearance> _selectedExtension;
        private bool _disableChangingExtension;
        private bool _focusOnLoad;
        private bool _allowBoxOn;
        private string _preferredLineAppearance;
        private int _caretPosition;

        /// <summary>
        /// Raised with the new text and caret only by InsertAtCaret and BackSpace.
        /// </summary>
        public event CallWellDialPadTextBoxUpdate TextBoxUpdate;

        public CallWellDialPadButtonPad(ILogService logService, ICallWellDialPadButtonPadStrategyFactory callWellDialPadButtonPadStrategyFactory, ISpeedDialExtensionManagerFactory speedDialExtensionManagerFactory, ITraderDialPadService traderDialPadService, DialPadButtonPadMode dialPadMode, IAppearanceExtension<IAppearance> selectedExtension = null)
        {
            _logService = logService;
            // FocusOnLoad stays true until SetFocusOnLoadCommand changes it.
            FocusOnLoad = true;
            _callWellDialPadButtonPadStrategyFactory = callWellDialPadButtonPadStrategyFactory;
            DialPadService = traderDialPadService;
            SpeedDialExtensionManagerFactory = speedDialExtensionManagerFactory;
            SendCommand = new DelegateCommand(OnSend, CanSend);
            BoxOnSendCommand = new DelegateCommand(OnBoxOnSend, CanBoxOnSend);
            DigitPressedCommand = new DelegateCommand<KeyPressCommandParameter>(OnKeyPress);
            PasteCommand = new DelegateCommand(OnPaste);
            SetFocusOnLoadCommand = new DelegateCommand<bool?>(SetFocusOnLoad);
            DialPadMode = dialPadMode;

            // The DialPadMode setter fetches a strategy only when the mode differs from the
            // field's default, so the strategy is fetched here unconditionally. This must precede
            // the TextBoxString assignment, whose setter calls the strategy.
            _callWellDialPadButtonPadStrategy = _callWellDialPadButtonPadStrategyFactory.GetStrategy(DialPadMode);
            // Picks the listed extension equal to the argument, or to the default registered
            // extension when the argument is null; no match leaves null.
            SelectedExtension = SpeedDialExtensionManagerFactory.Extensions.FirstOrDefault(ex => Equals(ex, selectedExtension ?? SpeedDialExtensionManagerFactory.GetDefaultRegisteredExtension()));
            // The field starts null, so setting empty counts as a change and runs the refresh as
            // well as the tone call.
            TextBoxString = string.Empty;
        }

        public string TextBoxString
        {
            get => _textBoxString;
            set
            {
                // Previous text is normalised from null to empty before being handed to the
                // strategy.
                var prev = _textBoxString ?? string.Empty;

                if (SetProperty(ref _textBoxString, value))
                {
                    if (DialPadService.DialPadItem is ICallWellDialToneDialPadItem dt)
                        dt.RefreshDialPadProgressCallWell(DialPadService.OpenPosition);
                }

                // This runs even when the value is unchanged, and receives the text as it was
                // before the assignment.
                _callWellDialPadButtonPadStrategy.SendToneOnEntry(this, prev);
            }
        }

        public void SendToneOnEntry()
        {
            // Unlike the setter, this passes the current text rather than the previous one.
            _callWellDialPadButtonPadStrategy.SendToneOnEntry(this, TextBoxString);
        }

        public IAppearanceExtension<IAppearance> SelectedExtension
        {
            get => _selectedExtension;
            set
            {
                // Previous is recorded before comparing, so reassigning the same extension makes
                // Previous equal the current one.
                PreviousSelectedExtension = SelectedExtension;
                if (SetProperty(ref _selectedExtension, value))
                {
                    Privacy = null;

                    // Unlike the TextBoxString setter, this refreshes only while the dial pad is
                    // open.
                    if (DialPadService.DialPadItem is ICallWellDialToneDialPadItem dt && DialPadService.IsDialPadOpen())
                        dt.RefreshDialPadProgressCallWell(DialPadService.OpenPosition);

                    // Clearing this moves any non-empty old value into
                    // PreviousPreferredLineAppearance.
                    PreferredLineAppearance = string.Empty;
                }
            }
        }

        public IAppearanceExtension<IAppearance> PreviousSelectedExtension { get; set; }
        public bool IsALineAppearanceSelected { get; set; }
        public ISpeedDialExtensionManagerFactory SpeedDialExtensionManagerFactory { get; }
        public ICommand SendCommand { get; }
        public ICommand BoxOnSendCommand { get; }
        public ICommand SetFocusOnLoadCommand { get; }

        public bool DisableChangingExtension
        {
            get => _disableChangingExtension;
            set => SetProperty(ref _disableChangingExtension, value);
        }

        public ITraderDialPadService DialPadService { get; private set; }
        public ICommand DigitPressedCommand { get; }
        public DelegateCommand PasteCommand { get; }

        public bool AllowBoxOn
        {
            get => _allowBoxOn;
            set => SetProperty(ref _allowBoxOn, value);
        }

        public DialPadButtonPadMode DialPadMode
        {
            get => _dialPadMode;
            set
            {
                if (SetProperty(ref _dialPadMode, value))
                {
                    _callWellDialPadButtonPadStrategy = _callWellDialPadButtonPadStrategyFactory.GetStrategy(_dialPadMode);
                }
            }
        }

        public DialPadButtonPadButtonEnum PressedDigit
        {
            get => _pressedDigit;
            set => SetProperty(ref _pressedDigit, value);
        }

        public bool FocusOnLoad
        {
            get => _focusOnLoad;
            private set => SetProperty(ref _focusOnLoad, value);
        }

        public void Clear()
        {
            // The caret is reset before the text shrinks, and setting the text still triggers the
            // strategy's tone handling.
            CaretPosition = 0;
            TextBoxString = string.Empty;
            Privacy = null;
            PreferredLineAppearance = string.Empty;
            IsALineAppearanceSelected = false;
        }

        public void SetExtension(string extension)
        {
            if (!string.IsNullOrEmpty(extension))
            {
                // Matches ExtensionNumber case-insensitively; a null or empty argument, or no
                // match, falls back to the default registered extension.
                var ext = SpeedDialExtensionManagerFactory.Extensions.FirstOrDefault(a => string.Equals(a.ExtensionNumber, extension, StringComparison.InvariantCultureIgnoreCase));
                if (ext != null)
                {
                    SelectedExtension = ext;
                    return;
                }
            }

            SelectedExtension = SpeedDialExtensionManagerFactory.GetDefaultRegisteredExtension();
        }

        public string GetExtension()
        {
            return SelectedExtension?.ExtensionNumber;
        }

        public string PreferredLineAppearance
        {
            get => _preferredLineAppearance;
            set
            {
                // Only a non-empty current value is remembered, and there is no change
                // notification. Example: setting "A", then "", then "B" leaves
                // PreviousPreferredLineAppearance as "A".
                if (!string.IsNullOrEmpty(PreferredLineAppearance))
                {
                    PreviousPreferredLineAppearance = PreferredLineAppearance;
                }

                _preferredLineAppearance = value;
            }
        }

        public string PreviousPreferredLineAppearance { get; set; }
        public bool? Privacy { get; set; }
        public bool? RecordingOnDemand { get; set; }

        private bool CanSend()
        {
            return _callWellDialPadButtonPadStrategy.CanSend(this);
        }

        private bool CanBoxOnSend()
        {
            // Box-on needs both the strategy's send check and AllowBoxOn.
            return CanSend() && AllowBoxOn;
        }

        /// <summary>
        /// Where the carret will be inserted and the index number will indicated where any modification will take place.
        /// </summary>
        public int CaretPosition
        {
            get => _caretPosition;
            set => SetProperty(ref _caretPosition, value);
        }

        /// <summary>
        /// Inserts the char at the cursor position in the textbox and moves the caret foward
        /// </summary>
        public void InsertAtCaret(string textToInsert)
        {
            // An out-of-range caret snaps to the end. Example: with text "123" and caret 7, the
            // caret becomes 3; inserting "4" gives "1234" and caret 4.
            if (CaretPosition < 0 || CaretPosition > TextBoxString.Length)
            {
                CaretPosition = TextBoxString.Length;
            }

            TextBoxString = TextBoxString.Insert(CaretPosition, textToInsert);

            CaretPosition += textToInsert.Length;

            TextBoxUpdate?.Invoke(TextBoxString, CaretPosition);
        }

        /// <summary>
        /// Removes the char at the cursor position in the textbox and moves the caret back
        /// </summary>
        public void BackSpace()
        {
            // At caret zero there is nothing before the caret to delete.
            if (CaretPosition == 0)
            {
                return;
            }

            // An out-of-range caret, negative included, moves to the end; with empty text it
            // resets to zero and stops.
            if (CaretPosition < 0 || CaretPosition > TextBoxString.Length)
            {
                if (TextBoxString.Length == 0)
                {
                    CaretPosition = 0;
                    return;
                }

                CaretPosition = TextBoxString.Length;
            }

            // Example: with text "123" and caret 2, the caret becomes 1 and index 1 is removed,
            // giving "13".
            CaretPosition--;

            TextBoxString = TextBoxString.Remove(CaretPosition, 1);

            TextBoxUpdate?.Invoke(TextBoxString, CaretPosition);
        }

        public void SetFocusOnLoad(bool? focus)
        {
            // A null argument turns focus-on-load off.
            FocusOnLoad = focus.GetValueOrDefault();
        }

        private void OnSend()
        {
            _callWellDialPadButtonPadStrategy.Send(this, false);
        }

        private void OnBoxOnSend()
        {
            // Only box-on sends is logged as a KPI.
            _logService.Kpi("Box-On started from Call Well Dial Pad");
            _callWellDialPadButtonPadStrategy.Send(this, true);
        }

        private void OnPaste()
        {
            _callWellDialPadButtonPadStrategy.OnPaste(this);
        }

        private void OnKeyPress(KeyPressCommandParameter keyPress)
        {
            // Key-down records the button unless it is None. Key-up clears PressedDigit only when
            // the released button is the one recorded, so releasing an older key leaves the newer
            // press shown.
            if (keyPress.KeyDown)
            {
                if (keyPress.Button != DialPadButtonPadButtonEnum.None)
                {
                    PressedDigit = keyPress.Button;
                }
            }
            else if (keyPress.Button == PressedDigit)
            {
                PressedDigit = DialPadButtonPadButtonEnum.None;
            }
        }

        public IConnectionUnderlying GetConnectionForDialTone()
        {
            // The connection is looked up for the device on which the dial pad is currently open.
            return SpeedDialExtensionManagerFactory.GetConnectionForDialToneOnDevice(DialPadService.OpenPosition);
        }
    }
}
