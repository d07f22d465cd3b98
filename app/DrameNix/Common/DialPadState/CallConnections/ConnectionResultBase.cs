/*
 * Base for the result of a connection strategy. Four lists name existing connections to release,
 * hold, mute or unmute. Settable properties carry the dial-pad result, the refresh and
 * notification choices and the outcome. GenerateLog turns all of this into multi-line text, with
 * each listed connection logging itself under its heading.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MineTra.Contracts;

namespace DrameNix.Common.DialPadState.CallConnections
{
    public abstract class ConnectionResultBase : IConnectionResult
    {
        /// <summary>
        /// The lists are created here and exposed without setters, so callers fill them in place
        /// rather than replacing them.
        /// </summary>
        protected ConnectionResultBase()
        {
            ToRelease = new List<IConnection>();
            ToHold = new List<IConnection>();
            ToMute = new List<IConnection>();
            ToUnmute = new List<IConnection>();
        }

        public IList<IConnection> ToRelease { get; }

        public IList<IConnection> ToHold { get; }

        public IList<IConnection> ToMute { get; }

        public IList<IConnection> ToUnmute { get; }

        public IDialPadActionResult DialPadResult { get; set; }

        public bool RefreshCallWell { get; set; }

        public bool IgnoreClearPreSelection { get; set; }

        public ConnectionResultOutcome Outcome { get; set; }

        public string NotificationMsg { get; set; }

        public bool IsSwitchingDevice { get; set; }

        public abstract ReleaseReason ReleaseReason { get; set; }

        public virtual string GenerateLog(string identifier)
        {
            var sbLog = new StringBuilder();
            sbLog.AppendLine($"ButtonStore Strategy Result. IsSwitchingDevice: {IsSwitchingDevice}. Id: {identifier}");
            // The subclass supplies the line describing what will be connected, placed right after
            // the header.
            sbLog.AppendLine(LogToConnect(identifier));

            // Release and hold always print a heading, showing Empty when there is nothing. Mute
            // and unmute are left out entirely when empty.
            if (ToRelease.Any())
            {
                sbLog.AppendLine("ToRelease:");
                foreach (var conn in ToRelease) sbLog.AppendLine(" - " + conn.GenerateLog(identifier));
            }
            else
            {
                sbLog.AppendLine("ToRelease: Empty");
            }

            if (ToHold.Any())
            {
                sbLog.AppendLine("ToHold:");
                foreach (var conn in ToHold) sbLog.AppendLine(" - " + conn.GenerateLog(identifier));
            }
            else
            {
                sbLog.AppendLine("ToHold: Empty");
            }

            if (ToMute.Any())
            {
                sbLog.AppendLine("ToMute:");
                foreach (var conn in ToMute) sbLog.AppendLine(" - " + conn.GenerateLog(identifier));
            }

            if (ToUnmute.Any())
            {
                sbLog.AppendLine("ToUnmute:");
                foreach (var conn in ToUnmute) sbLog.AppendLine(" - " + conn.GenerateLog(identifier));
            }

            // The dial-pad result is added with Append, not AppendLine, so it ends the text
            // without a trailing newline.
            if (DialPadResult != null) sbLog.Append(DialPadResult.GenerateLog(identifier));

            return sbLog.ToString();
        }

        protected abstract string LogToConnect(string identifier);
    }
}
