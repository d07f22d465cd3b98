namespace C9CallTypes.Pbx.Contracts.Services.DialPadService
{
    using System;
    using System.Windows.Input;
    using C9CallTypes.Pbx.Contracts.Services.CallManager;
    using MineTra.Contracts;
    using DrameNix.Common.Components.Audio;
    using DrameNix.Contracts;


    public partial interface IDialPadService
    {
        /// <summary>
        /// Raised when the dial pad switches mode; the argument is the new mode.
        /// </summary>
        event Action<DialPadMode> DialPadModeChanged;

        /// <summary>
        /// Gets the DialPadState (type DialPadMode).
        /// </summary>
        DialPadMode DialPadState { get; }

        /// <summary>
        /// Gets the TargetDevice (type AudioDeviceTarget).
        /// </summary>
        AudioDeviceTarget TargetDevice { get; }

        /// <summary>
        /// Gets the AudioDeviceManager (type IAudioDeviceManager).
        /// </summary>
        IAudioDeviceManager AudioDeviceManager { get; }

        /// <summary>
        /// Gets the call connected to the target device, typically the active call.
        /// </summary>
        ICallModel TargetCall { get; }

        /// <summary>
        /// Gets a boolean value indicating that the dialpad is in dial tone mode.
        /// </summary>
        bool IsInDialToneMode { get; }

        /// <summary>
        /// Gets a value indicating whether [is target device on microphone call].
        /// Used to determine the state of the right speaker button located at the right side of the bottom dial pad. 
        /// </summary>
        bool IsMicrophoneOnCall { get; }

        /// <summary>
        /// Gets a value indicating whether the Dialpad device target is the right handset and shows there is an active call
        /// on this device.
        /// </summary>
        /// <remarks>
        /// Used to determine the state and icon for the topmost speaker button on the left side of the bottom dialpad.
        /// </remarks>
        bool IsRightHandSetOnCall { get; }

        /// <summary>
        /// Gets a value indicating whether the Dialpad device target is the left handset and shows there is an active call
        /// on this device.
        /// </summary>
        /// <remarks>
        /// Used to determine the state and icon for the bottom most speaker button on the left side of the bottom dialpad.
        /// </remarks>
        bool IsLeftHandSetOnCall { get; }

        /// <summary>
        /// Command that toggles the target audio device.
        /// </summary>
        ICommand ToggleDeviceCommand { get; }

        /// <summary>
        /// Called after the device of the call has been toggled.
        /// </summary>
        void OnDeviceToggled(ICallModel call);

        /// <summary>
        /// Receives each change to the dial pad text, with its value before and after.
        /// </summary>
        void OnTextChanged(string previous, string current);

        /// <summary>
        /// Opens or closes the dial pad. The logic value says which pad or which caller is
        /// involved, and allowDialToneMode permits entering dial tone mode.
        /// </summary>
        void ToggleDialPad(ToggleDialPadLogic logic, bool allowDialToneMode = true);

        /// <summary>
        /// Tries to turn dial tone mode on or off. SwitchMode changes the mode directly.
        /// </summary>
        void TrySetDialToneMode(bool enable);

        void SwitchMode(bool dialTone);

        /// <summary>
        /// Makes the dial pad follow a change of audio device.
        /// </summary>
        void FollowDeviceTargetChange(AudioDeviceTarget deviceTarget);

        void CloseDialPad();
    }

    /// <summary>
    /// Identifies which dial pad, or the start manager, asked for a ToggleDialPad.
    /// </summary>
    public enum ToggleDialPadLogic
    {
        TopDialPad,
        BottomDialPad,
        PbxStartManager,

        // Members below are added from the callers.
        AutoSelect,
        DialTone,
        TryDialNewFromSearchBar
    }
}
