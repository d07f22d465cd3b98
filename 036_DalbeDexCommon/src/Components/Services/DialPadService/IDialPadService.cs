using System;
using System.Windows;
using System.Windows.Controls;
using DalbeDex.Common.Components.CallManager.LineManager;
using DalbeDex.Common.Models;
using DrameNix.Common.Pbx;
using MineTra.Contracts;

namespace DalbeDex.Common.Components.Services.DialPadService
{
  /// <summary>
  /// Tracks dial pad mode, the target audio device and the call on that device.
  /// </summary>
  public interface IDialPadService
  {
    /// <summary>
    /// Alerts when the dial pad mode changes
    /// </summary>
    event Action<DialPadMode> DialPadModeChanged;

    /// <summary>
    /// Gets the current state of the dial pad
    /// </summary>
    DialPadMode DialPadState { get; }

    /// <summary>
    /// Gets the current target device
    /// </summary>
    AudioDeviceTarget TargetDevice { get; }

    /// <summary>
    /// Target Audio device stored in local field
    /// </summary>
    DrameNix.Common.Components.Audio.IAudioDeviceManager AudioDeviceManager { get; }

    /// <summary>
    /// Get's the call associated with the device we're targeting
    /// </summary>
    CallManager.CallModel TargetCall { get; }

    /// <summary>
    /// Returns true if ToggleDialPad with toggleMode ToggleDialPadLogic.EnableToneMode was called, false otherwise
    /// </summary>
    bool IsInDialToneMode { get; }

    /// <summary>
    /// Whether each audio device currently carries a call.
    /// </summary>
    bool IsMicrophoneOnCall { get; }
    bool IsRightHandSetOnCall { get; }
    bool IsLeftHandSetOnCall { get; }
    /// <summary>
    /// Command bound in the UI to toggle the target device.
    /// </summary>
    System.Windows.Input.ICommand ToggleDeviceCommand { get; }

    /// <summary>
    /// Called whenever any call or the dial pad toggles
    /// </summary>
    void OnDeviceToggled(CallManager.CallModel call);
    /// <summary>
    /// Something has changed in the dial field.
    /// </summary>
    void OnTextChanged(string previous, string current);

    /// <summary>
    /// Tell the display to toggle the state of the dial pad
    /// </summary>
    /// <param name="logic">The logic to apply</param>
    void ToggleDialPad(DialPadService.ToggleDialPadLogic logic, bool allowDialToneMode = true);

    /// <summary>
    /// Method used to toggle dial tone mode. If no line is active or available,
    /// this method will return without doing anything.
    /// </summary>
    /// <param name="enable">Determines whether to turn it on or off</param>
    void TrySetDialToneMode(bool enable);

    /// <summary>
    /// Switch modes between a dial pad and dial tome
    /// </summary>
    /// <param name="dialTone">True to activate dial tone mode. False to turn it off</param>
    void SwitchMode(bool dialTone);

    /// <summary>
    /// Allow the dial pad to follow the device target of an incoming call or outgoing call
    /// </summary>
    void FollowDeviceTargetChange(AudioDeviceTarget deviceTarget);

    /// <summary>
    /// Closes the dial pad. 
    /// </summary>
    void CloseDialPad();
  }
}
