/*
 * Dial-tone result that tells the dial pad what to do: the extension and line appearance to use,
 * display and tone flags, and optional privacy and recording-on-demand settings. IsOpen and
 * IsClose are derived from ActionMode, so only ActionMode needs to be set. GenerateLog writes
 * every field on one line.
 */
using MineTra.Contracts;
using DrameNix.Common.DialPadState.CallConnections;

namespace DrameNix.Common.DialPadState
{
    public class DialToneDialPadActionResult : DialPadActionResultBase, IDialPadActionResult, ILogInfo
    {
        public string Extension { get; set; }

        public bool ShowActiveCalls { get; set; }

        public bool IsToneMode { get; set; }
        
        public bool DisableChangingExtension { get; set; }
   
        public string PreferredLineAppearance { get; set; }
        public string Character { get; set; }
        
        /// <summary>
        /// Nullable; a null value prints as an empty field in the log.
        /// </summary>
        public bool? Privacy { get; set; }

        /// <summary>
        /// Both IsOpen and IsClose are false for any mode other than Activating or Deactivating.
        /// </summary>
        public bool IsOpen => ActionMode == DialPadActionMode.Activating;

        public bool IsClose => ActionMode == DialPadActionMode.Deactivating;
        
        public bool? RecordingOnDemand { get; set; }

        public DialPadActionMode ActionMode { get; set; }


        public override string GenerateLog(string identifier)
        {
            return $"DialToneDialPadActionResult - Target Device: {TargetDevice}, " +
                   $"Extension: {Extension}, Action Mode: {ActionMode}, Show Active Calls: {ShowActiveCalls}, " +
                   $"Is Tone Mode: {IsToneMode}, Disable Changing Extension: {DisableChangingExtension}, Preferred Line Appearance: {PreferredLineAppearance}, " +
                   $"Character: {Character}, From CloudHub: {FromC9Device}, Privacy: {Privacy}, RecordingOnDemand: {RecordingOnDemand}";
        }
    }
}
