/*
 * Declares the dial pad's button pad model. Digits arrive through DigitPressedCommand,
 * PressedDigit and the editable TextBoxString, and the pad also offers paste, backspace, clear,
 * send and box-on send, plus the extension and line appearance choices for the call. DialPadMode
 * selects new-call or dial-tone behaviour, and the strategy interface for each mode takes this pad
 * as its argument.
 */
using System.ComponentModel;
using System.Windows.Input;
using Prism.Commands;

namespace DrameNix.Common.CallWell
{
    public interface ICallWellDialPadButtonPad : INotifyPropertyChanged
    {
        bool AllowBoxOn { get; set; }
        DialPadButtonPadMode DialPadMode { get; set; }
        ITraderDialPadService DialPadService { get;}
        ICommand DigitPressedCommand { get; }
        DialPadButtonPadButtonEnum PressedDigit { get; set; }
        DelegateCommand PasteCommand { get; }
        string TextBoxString { get; set; }
        ICommand SendCommand { get; }
        ICommand BoxOnSendCommand { get; }
        bool DisableChangingExtension { get; set; }

        void Clear();
        void SetExtension(string extension);
        string GetExtension();
        string PreferredLineAppearance { get; set; }
        /// <summary>
        /// Both are nullable booleans, so each can be true, false or left unset.
        /// </summary>
        bool? Privacy { get; set; }
        bool? RecordingOnDemand { get; set; }
        void AppendCharacter(string character);
        void SetFocusOnLoad(bool? focus);
        void BackSpace();

        DrameNix.Common.DialPadState.IConnectionUnderlying GetConnectionForDialTone();
        void SendToneOnEntry();

        bool IsALineAppearanceSelected { get; set; }
        DrameNix.Common.DialPadState.IAppearanceExtension<DrameNix.Common.DialPadState.IAppearance> PreviousSelectedExtension { get; set; }
        DrameNix.Common.DialPadState.IAppearanceExtension<DrameNix.Common.DialPadState.IAppearance> SelectedExtension { get; set; }

        string PreviousPreferredLineAppearance { get; set; }
    }
}
