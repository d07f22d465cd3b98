using System.ComponentModel;
using System.Windows.Input;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using Prism.Commands;
using Prism.Mvvm;

namespace DrameNix.Common.CallWell
{
    /// <summary>
    /// This is the CallWell TextBox that is accessible outside of the DialPadWindow to be able to access the Callwell 
    /// Text box
    /// </summary>
    public interface ICallWellDialPadButtonPad : INotifyPropertyChanged
    {
        /// <summary>
        /// Enables or disables Box On
        /// </summary>
        bool AllowBoxOn { get; set; }

        /// <summary>
        /// The cursor position of the dial pad button pad      
        /// </summary>
        int CaretPosition { get; set; }

        /// <summary>
        /// The dial pad mode of the dial pad button pad
        /// </summary>
        DialPadButtonPadMode DialPadMode { get; set; }

        /// <summary>
        /// The DialPadService for the telephony calls
        /// </summary>      
        ITraderDialPadService DialPadService { get; }

        /// <summary>
        /// Digit Pressed Command
        /// </summary>
        ICommand DigitPressedCommand { get; }

        /// <summary>
        /// Event fired when the text box is updated programatically from the dialpad calls
        /// </summary>
        event CallWellDialPadTextBoxUpdate TextBoxUpdate;

        /// <summary>
        /// Get the Dial Pad Extension
        /// </summary>
        /// <returns>The string of the extension</returns>
        string GetExtension();

        /// <summary>
        /// The last digit to be set
        /// </summary>
        DialPadButtonPadButtonEnum PressedDigit { get; set; }

        /// <summary>
        /// Command for pasting to the textbox
        /// </summary>
        DelegateCommand PasteCommand { get; }

        /// <summary>
        /// Preferred line appearance for the dial pad to use
        /// </summary>
        string PreferredLineAppearance { get; set; }

        /// <summary>
        /// Privacy for the dial pads
        /// </summary>
        bool? Privacy { get; set; }

        /// <summary>
        /// Recording on demand for the dial pads
        /// </summary>
        bool? RecordingOnDemand { get; set; }

        /// <summary>
        /// The Text Box String
        /// </summary>
        string TextBoxString { get; set; }

        /// <summary>
        /// Send Command. Triggered when pressing the Send button on the pad
        /// </summary>
        ICommand SendCommand { get; }

        /// <summary>
        /// Secondary send command that allows us to do special functions for
        /// broadcasting to a box on that type call and appearance
        /// </summary>
        ICommand BoxOnSendCommand { get; }

        /// <summary>
        /// Disables changing extension on a telephony call
        /// </summary>
        bool DisableChangingExtension { get; set; }

        /// <summary>
        /// Clear the pad
        /// </summary>
        void Clear();

        /// <summary>
        /// Inserts at the caret location

        /// </summary>
        /// <param name="textToInsert">Text to insert into the box at the accurate location</param>
        void InsertAtCaret(string textToInsert);

        /// <summary>
        /// Sets the dial pad focus on load
        /// </summary>
        /// <param name="focus"></param>
        void SetFocusOnLoad(bool? focus);

        /// <summary>
        /// Deletes one character from the accurate location in the textbox
        /// </summary>
        void BackSpace();

        /// <summary>
        /// Gets the connection for the dial tone to be played
        /// </summary>
        /// <returns></returns>
        IConnectionUnderlying GetConnectionForDialTone();

        /// <summary>
        /// Sets the extension from a call
        /// </summary>
        /// <param name="extension"></param>
        void SetExtension(string extension);

        /// <summary>
        /// Sends the tone on entry as press of buttons
        /// </summary>
        void SendToneOnEntry();

        /// <summary>
        /// Boolean to determine whether the selected extension is a line appearance
        /// </summary>
        bool IsALineAppearanceSelected { get; set; }

        /// <summary>
        /// Previously Selected Extension
        /// This is used to go back when someone doesn't have enough access to the extension
        /// </summary>
        IAppearanceExtension<IAppearance> PreviousSelectedExtension { get; set; }

        /// <summary>
        /// Selected extension for the call
        /// </summary>
        IAppearanceExtension<IAppearance> SelectedExtension { get; set; }

        /// <summary>
        /// Previously Selected Preferred Line Appearance
        /// </summary>
        string PreviousPreferredLineAppearance { get; set; }
    }


    /// <summary>
    /// Callwell dialpad textbox update args
    /// </summary>
    /// <param name="textBoxString"></param>
    /// <param name="caretIndex"></param>
    public delegate void CallWellDialPadTextBoxUpdate(string textBoxString, int caretIndex);
}
