/*
 * Holds the outcome of a dial pad action for a dynamic group intercom: the chosen mode, the active
 * connection and the user names taken from call history. IsOpen and IsClose are derived from
 * ActionMode.
 */
namespace DrameNix.Common.DialPadState
{
    using System.Collections.Generic;
    using DrameNix.Common.CallWell;
    using DrameNix.Common.DialPadState.CallConnections;

    public class DynamicGroupIntercomDialPadActionResult : DialPadActionResultBase, IDialPadActionResult
    {
        public DynamicGroupIntercomDialPadActionResult()
        {
            // Starts as an empty list, so CallHistoryUsers is not null until something assigns it.
            this.CallHistoryUsers = new List<string>();
        }

        public override string GenerateLog(string identifier)
        {
            // TargetDevice and FromC9Device are not declared in this class, so they come from
            // DialPadActionResultBase.
            return $"DynamicGroupIntercomDialPadActionResult - Target Device: {TargetDevice}, Action Mode: {ActionMode}, From CloudHub: {FromC9Device}";
        }

        public DynamicGroupIntercomDialPadMode ActionMode { get; set; }

        /// <summary>
        /// Both NewCall and OngoingCall count as open; any mode other than these and Close leaves
        /// IsOpen and IsClose both false.
        /// </summary>
        public bool IsOpen { get { return ActionMode == DynamicGroupIntercomDialPadMode.NewCall || ActionMode == DynamicGroupIntercomDialPadMode.OngoingCall; } }

        public bool IsClose { get { return ActionMode == DynamicGroupIntercomDialPadMode.Close; } }

        public IEnumerable<string> CallHistoryUsers { get; set; }

        public IConnection ActiveConnection { get; set; }
    }
}
