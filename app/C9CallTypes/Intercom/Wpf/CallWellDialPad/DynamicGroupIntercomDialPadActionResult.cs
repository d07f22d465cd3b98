/*
 * Carries one dynamic group intercom dial pad request: the mode, the usernames to call again, and
 * the active connection of an ongoing call, with open and close state derived from the mode.
 */
using C9CallTypes.Intercom.Contracts.Services;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using System.Collections.Generic;

namespace C9CallTypes.Intercom.Wpf.CallWellDialPad
{
    public class DynamicGroupIntercomDialPadActionResult : DialPadActionResultBase, IDialPadActionResult
    {
        public DynamicGroupIntercomDialPadActionResult()
        {
            // Starts empty, but the setter accepts null, so readers still check for it.
            CallHistoryUsers = new List<string>();
        }

        public override string GenerateLog(string identifier)
        {
            return
                $"DynamicGroupIntercomDialPadActionResult - Target Device: {TargetDevice}, " +
                $"Action Mode: {ActionMode}, From CloudHub: {FromC9Device}";
        }

        public DynamicGroupIntercomDialPadMode ActionMode { get; set; }
        /// <summary>
        /// IsOpen and IsClose never both hold, and each mode makes exactly one of them true.
        /// </summary>
        public bool IsOpen => ActionMode == DynamicGroupIntercomDialPadMode.NewCall || ActionMode == DynamicGroupIntercomDialPadMode.OngoingCall;
        public bool IsClose => ActionMode == DynamicGroupIntercomDialPadMode.Close;
        public IEnumerable<string> CallHistoryUsers { get; set; }
        public IConnection ActiveConnection { get; set; }
    }

    public enum DynamicGroupIntercomDialPadMode
    {
        /// <summary>
        /// The default value, so a new result is in Close mode until ActionMode is set.
        /// </summary>
        Close,
        NewCall,
        OngoingCall
    }
}
