/*
 * Backs a dial pad: it holds the typed text, the chosen extension and the line appearance, and
 * exposes commands for send, box-on send, paste, key presses and focus. Sending, paste handling,
 * send availability and per-keystroke tones are delegated to a strategy that the factory picks
 * from DialPadMode, and the strategy is swapped whenever the mode changes. Text and extension
 * changes also refresh the dial tone progress for the dial pad service's open position. The
 * constructor must set DialPadService and the strategy before the first TextBoxString assignment,
 * because that setter uses both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrameNix.Contracts;
using DrameNix.Common.IO;
using DrameNix.Common.ValidationEngine;
using DrameNix.Common.ValidationEngine.Rules;
using DrameNix.Common.Validation.Rules;
using DrameNix.Common.DialPadState;
using DrameNix.Common.Helpers;
using DrameNix.Common.Models;
using DrameNix.Common.Pbx.Models;
using DrameNix.Common.CallWell;
using DrameNix.Common.CallWell.Events;
using MineTra.Contracts;
using DrameNix.Common.Events;
using Prism.Events;
using Prism.Commands;
using Prism.Mvvm;
using QuabeVia.Components.ExtensionAppearances;
using System.Windows.Input;
using C9Logging.Contracts;

namespace QuabeVia.Components.CallWell
{
    public class CallWellDialPadButtonPad : BindableBase, ICallWellDialPadButtonPad
    {
        private readonly ILogService _logService;
        private readonly ICallWellDialPadButtonPadStrategyFactory _callWellDialPadButtonPadStrategyFactory;
        private ICallWellDialPadButtonPadStrategy _callWellDialPadButtonPadStrategy;
        private DialPadButtonPadMode _dialPadMode;
        private DialPadButtonPadButtonEnum _pressedDigit;
        private string _textBoxString;
        private IAppearanceExtension<IAppearance> _selectedExtension;
        private bool _disableChangingExtension;
        private bool _focusOnLoad;
        private bool _allowBoxOn;
        private string _preferredLineAppearance;


        public CallWellDialPadButtonPad(ILogService logService, ICallWellDialPadButtonPadStrategyFactory callWellDialPadButtonPadStrategyFactory, ISpeedDialExtensionManagerFactory speedDialExtensionManagerFactory, ITraderDialPadService traderDialPadService, DialPadButtonPadMode dialPadMode, IAppearanceExtension<IAppearance> selectedExtension = null)
        {
            _logService = logService;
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
            // The DialPadMode setter fetches a strategy only when the value differs from the
            // field. If dialPadMode equals the enum's default, no strategy would be set, and this
            // line covers that case.
            _callWellDialPadButtonPadStrategy = _callWellDialPadButtonPadStrategyFactory.GetStrategy(DialPadMode);
            // Picks the entry in Extensions equal to the requested extension, or to the default
            // registered one when none is passed. If no entry matches, SelectedExtension becomes
            // null.
            SelectedExtension = SpeedDialExtensionManagerFactory.Extensions.FirstOrDefault(ex => Equals(ex, selectedExtension ?? SpeedDialExtensionManagerFactory.GetDefaultRegisteredExtension()));
            // The field starts as null, so assigning an empty string counts as a change. The
            // setter therefore runs, refreshing dial tone progress and calling SendToneOnEntry
            // with an empty previous value.
            TextBoxString = string.Empty;
        }

        public string TextBoxString
        {
            get => _textBoxString;
            set
            {
                // A null previous value is passed to the strategy as an empty string.
                var previousValue = _textBoxString ?? string.Empty;
                if (SetProperty(ref _textBoxString, value))
                {
                    if (DialPadService.DialPadItem is CallWellDialToneDialPadItem callWellDialToneDialPadItem)
                    {
                        callWellDialToneDialPadItem.RefreshDialPadProgressCallWell(DialPadService.OpenPosition);
                    }

                    // The strategy gets this pad and the text as it was before the edit. The
                    // parameterless SendToneOnEntry below passes the current text instead.
                    _callWellDialPadButtonPadStrategy.SendToneOnEntry(this, previousValue);
                }
            }
        }

        public void SendToneOnEntry()
        {
            _callWellDialPadButtonPadStrategy.SendToneOnEntry(this, TextBoxString);
        }

        public IAppearanceExtension<IAppearance> SelectedExtension
        {
            get => _selectedExtension;
            set
            {
                // This is recorded before SetProperty, so it is overwritten even when the new
                // value equals the current one.
                PreviousSelectedExtension = SelectedExtension;
                if (SetProperty(ref _selectedExtension, value))
                {
                    // On a real change, privacy is cleared, progress is refreshed only while the
                    // dial pad is open, and the preferred line appearance is reset. That reset
                    // moves a non-empty current value into PreviousPreferredLineAppearance.
                    if (Privacy != null)
                    {
                        Privacy = null;
                    }

                    if (DialPadService.DialPadItem is CallWellDialToneDialPadItem dialPadItem && DialPadService.IsDialPadOpen())
                    {
                        dialPadItem.RefreshDialPadProgressCallWell(DialPadService.OpenPosition);
                    }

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

        private bool CanSend()
        {
            return _callWellDialPadButtonPadStrategy.CanSend(this);
        }

        public bool AllowBoxOn
        {
            get => _allowBoxOn;
            set => SetProperty(ref _allowBoxOn, value);
        }

        /// <summary>
        /// Box-on needs both the strategy's send check and AllowBoxOn to be true.
        /// </summary>
        private bool CanBoxOnSend()
        {
            return CanSend() && AllowBoxOn;
        }

        public void AppendCharacter(string character)
        {
            TextBoxString = TextBoxString += character;
        }

        public void SetFocusOnLoad(bool? focus)
        {
            // A null argument is treated as false.
            FocusOnLoad = focus.GetValueOrDefault();
        }

        public DialPadButtonPadMode DialPadMode
        {
            get => _dialPadMode;
            set
            {
                if (SetProperty(ref _dialPadMode, value))
                {
                    // Swapping the strategy here makes later Send, CanSend, paste and tone calls
                    // follow the new mode.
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

        /// <summary>
        /// Removes the last character. On empty text nothing changes and none of the setter's side
        /// effects run.
        /// </summary>
        public void BackSpace()
        {
            var text = TextBoxString;
            if (text.Length > 0)
            {
                TextBoxString = text.Substring(0, text.Length - 1);
            }
        }

        private void OnSend()
        {
            _callWellDialPadButtonPadStrategy.Send(this);
        }

        private void OnBoxOnSend()
        {
            _logService.Kpi("Box-On started from Call Well Dial Pad");
            _callWellDialPadButtonPadStrategy.Send(this, true);
        }

        private void OnPaste() 
        {
            _callWellDialPadButtonPadStrategy.OnPaste(this);
        }

        /// <summary>
        /// Key up clears PressedDigit only if the released button is the one still recorded.
        /// Example: press 1, then press 2 (PressedDigit = 2), then release 1. Since 1 differs from
        /// 2, the 2 stays shown until it is released.
        /// </summary>
        private void OnKeyPress(KeyPressCommandParameter keyPress)
        {
            if (keyPress.KeyDown)
            {
                PressedDigit = keyPress.Button;
            }
            else if (keyPress.Button == PressedDigit)
            {
                PressedDigit = DialPadButtonPadButtonEnum.Undefined;
            }
        }

        /// <summary>
        /// Resets text, privacy, preferred line appearance and the line-appearance flag. The text
        /// reset goes through the setter, so non-empty text triggers the progress refresh and the
        /// tone strategy.
        /// </summary>
        public void Clear()
        {
            TextBoxString = string.Empty;
            Privacy = null;
            PreferredLineAppearance = string.Empty;
            IsALineAppearanceSelected = false;
        }

        /// <summary>
        /// Matches ExtensionNumber ignoring case. An empty argument, or no match, falls back to the
        /// default registered extension.
        /// </summary>
        public void SetExtension(string extension)
        {
            if (!string.IsNullOrEmpty(extension))
            {
                var priorityExt = SpeedDialExtensionManagerFactory.Extensions.FirstOrDefault(a => string.Equals(a.ExtensionNumber, extension, StringComparison.InvariantCultureIgnoreCase));
                if (priorityExt != null)
                {
                    SelectedExtension = priorityExt;
                    return;
                }
            }

            SelectedExtension = SpeedDialExtensionManagerFactory.GetDefaultRegisteredExtension();
        }

        public string GetExtension()
        {
            return SelectedExtension?.ExtensionNumber;
        }

        /// <summary>
        /// Looks up the dial tone connection for whichever device the dial pad service currently
        /// has open.
        /// </summary>
        public IConnectionUnderlying GetConnectionForDialTone()
        {
            return SpeedDialExtensionManagerFactory.GetConnectionForDialToneOnDevice(DialPadService.OpenPosition);
        }

        public string PreferredLineAppearance
        {
            get => _preferredLineAppearance;
            // Raises no change notification. PreviousPreferredLineAppearance keeps the last
            // non-empty value: setting "A" then "" leaves it as "A", and a further "" leaves it
            // unchanged because the current value is already empty.
            set
            {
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
    }
}
