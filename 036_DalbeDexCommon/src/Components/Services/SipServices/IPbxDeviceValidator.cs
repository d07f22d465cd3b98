using DrameNix.Common.DialPadState;
using DrameNix.Common.Pbx;
using MineTra.Contracts;

namespace DalbeDex.Common.Components.Services.SipServices
{
  /// <summary>
  /// Checks whether audio devices allow a call.
  /// </summary>
  public interface IPbxDeviceValidator
  {
    /// <summary>
    /// Determines if there are available devices that can make calls
    /// </summary>
    /// <param name="deviceTarget">Optional parameter to specify the device to check</param>
    /// <returns>True if there is availability. False otherwise</returns>
    bool CanMakeCall(AudioDeviceTarget? deviceTarget = null);
    /// <summary>
    /// Called when the media engine has been initialized. Calling this method will warn the
    /// user to check their devices if speakers aren't setup to be sent over the default
    /// audio card
    /// </summary>
    void SetDefaultAudioDeviceWarning();
    /// <summary>
    /// Setup and TearDown bracket the validator's lifetime.
    /// </summary>
    void Setup();
    void TearDown();
  }
}
