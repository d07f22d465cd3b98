/*
 * Carries the result of registering a connection: what to connect, the lists of connections to
 * release, hold, mute or unmute, the call type that holds each audio device, and the matched
 * requests. The constructor creates every collection empty, so consumers can add to them without
 * null checks. ToHold is the only collection with a setter, so it is the only one that can be
 * replaced. GenerateLog turns the release and hold lists and the dial-pad result into multi-line
 * text.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using C9CallTypes.Intercom.Contracts.Connection;
using MineTra.Contracts;
using DrameNix.Common.DialPadState.CallConnections;

namespace DrameNix.Common.DialPadState
{
    public class ConnectionRegistrationResult : IConnectionResult, ILogInfo
    {
        
        public ConnectionRegistrationResult()
        {
            ToRelease = new List<IConnection>();
            DeviceInUse = new Dictionary<AudioDeviceTarget, CallType>();
            ToHold = new List<IConnection>();
            ToMute = new List<IConnection>();
            ToUnmute = new List<IConnection>();
            
        }
        public IConnection ToConnect { get; set; }
        public IList<IConnection> ToRelease { get; }
        /// <summary>
        /// GenerateLog reads ToHold without a null check, so a replacement list must not be null.
        /// </summary>
        public IList<IConnection> ToHold { get; set; }
        public IList<IConnection> ToMute { get; }
        public IList<IConnection> ToUnmute { get; }
        /// <summary>
        /// Keyed by device target, so each device maps to at most one call type.
        /// </summary>
        public IDictionary<AudioDeviceTarget, CallType> DeviceInUse { get; }
        public ReleaseReason ReleaseReason { get; set; }
        public bool RefreshCallWell { get; set; }
        public bool IgnoreClearPreSelection { get; set; }
        public ConnectionResultOutcome Outcome { get; set; }
        public string NotificationMsg { get; set; }
        public IDialPadActionResult DialPadResult { get; set; }

        public ICdtRequest MatchedRequest { get; set; }
        public ISipIntercomCallInfo MatchedSipIntercomRequest { get; set; }
        
        /// <summary>
        /// Only ToRelease, ToHold and DialPadResult are logged; the mute, unmute and device entries
        /// are left out. Each connection writes its own line through its GenerateLog, and an empty
        /// list is written as "Empty".
        /// </summary>
        public string GenerateLog(string identifier)
        {
            var builder = new StringBuilder();
            

            if (ToRelease.Any())
            {
                builder.AppendLine("ToRelease:");
                foreach (var connection in ToRelease)
                {
                    builder.AppendLine(connection.GenerateLog(identifier));
                }
            }
            else
            {
                builder.AppendLine("ToRelease: Empty");
            }

            if (ToHold.Any())
            {
                builder.AppendLine("ToHold:");
                foreach (var connection in ToHold)
                {
                    builder.AppendLine(connection.GenerateLog(identifier));
                }
            }
            else
            {
                builder.AppendLine("ToHold: Empty");
            }

            // DialPadResult is optional. Its text is appended without a trailing newline.
            if (DialPadResult != null)
            {
                builder.Append(DialPadResult.GenerateLog(identifier));
            }
            
            return builder.ToString();
        }
    }
}
