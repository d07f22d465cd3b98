/*
 * Result of executing a connection strategy. It holds lists of connections to release, hold, mute
 * and unmute, plus a release reason, outcome, notification text, dial-pad result, and flags for
 * call-well refresh and for ignoring pre-selection clearing. The generic form adds the connection
 * to connect.
 */
using System.Collections.Generic;

namespace DrameNix.Common.DialPadState.CallConnections
{
    public interface IConnectionResult : ILogInfo
    {
        IList<IConnection> ToRelease { get; }
        IList<IConnection> ToHold { get; }
        IList<IConnection> ToMute { get; }
        IList<IConnection> ToUnmute { get; }
        IDialPadActionResult DialPadResult { get; set; }
        ReleaseReason ReleaseReason { get; set; }
        bool RefreshCallWell { get; set; }
        bool IgnoreClearPreSelection { get; set; }
        ConnectionResultOutcome Outcome { get; set; }
        string NotificationMsg { get; set; }
    }

    public interface IConnectionResult<out T> : IConnectionResult where T : IConnection
    {
        T ToConnect { get; }
    }
}
