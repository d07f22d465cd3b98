/*
 * Carries the outcome of a connection attempt: the PBX connection to attach, a keep-mute flag,
 * that connection's audio device and a release reason. Its log text is the base log plus the
 * connection's own log.
 */
using System.Text;
using C9CallTypes.Pbx.Contracts.Connection;
using MineTra.Contracts;
using DrameNix.Common.DialPadState.CallConnections;

namespace C9CallTypes.Pbx.Connection
{
    public class C2CConnectionResult : ConnectionResultBase, IConnectionResult<IPbxConnection>
    {
        public IPbxConnection ToConnect { get; set; }

        public bool KeepMute { get; set; }

        /// <summary>
        /// Reports None while there is nothing to connect.
        /// </summary>
        public AudioDeviceTarget Device => ToConnect?.Device ?? AudioDeviceTarget.None;

        public override ReleaseReason ReleaseReason { get; set; }

        public override string GenerateLog(string identifier)
        {
            // A null base log becomes empty text, so the result is never null.
            var logBuilder = new StringBuilder(base.GenerateLog(identifier) ?? "");
            return logBuilder.ToString();
        }

        protected override string LogToConnect(string identifier)
        {
            // With no connection, the log reads Empty instead of nesting the connection's log.
            return ToConnect != null ? $"ToConnect: \n  - {ToConnect.GenerateLog(identifier)}" : $"ToConnect: Empty";
        }
    }
}
