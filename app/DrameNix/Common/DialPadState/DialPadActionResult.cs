/*
 * Carries the outcome of a dial-pad action as a plain mutable set of properties, and renders them
 * as a single log line through GenerateLog for the ILogInfo contract.
 */
using MineTra.Contracts;
using DrameNix.Common.DialPadState.CallConnections;

namespace DrameNix.Common.DialPadState
{
  public class DialPadActionResult: ILogInfo
  {
    public AudioDeviceTarget TargetDevice { get; set; }
    public string Extension { get; set; }
    public DialPadActionMode ActionMode { get; set; }
    public bool ShowActiveCalls { get; set; }
    public bool IsToneMode { get; set; }
    public bool DisableChangingExtension { get; set; }
    public NotificationActionResult NotificationActionResult { get; set; }
    public string PreferredLineAppearance { get; set; }

    public string Character { get; set; }
    public bool FromCloudHub { get; set; }
    public bool? Privacy { get; set; }

    /// <summary>
    /// Builds the text by interpolating each property in declaration order except
    /// NotificationActionResult; a null string or a null Privacy prints as empty text, and
    /// identifier does not appear in the output.
    /// </summary>
    public string GenerateLog(string identifier)
    {
      return $"DialPadResult - TargetDevice: {TargetDevice}, Extension: {Extension}, ActionMode: {ActionMode}, ShowActiveCalls: {ShowActiveCalls}, " +
             $"IsToneMode: {IsToneMode}, DisableChangingExtension: {DisableChangingExtension}, PreferredLineAppearance: {PreferredLineAppearance}, " +
             $"Character: {Character}, FromCloudHub: {FromCloudHub}, Privacy: {Privacy}";
    }
  }
}
