/*
 * Holds what a hoot connection attempt produced: the optional hoot connection to join plus the
 * outcome kept by the base, with log text built on the base log.
 */
using MineTra.Contracts;
using C9CallTypes.Hoot.Contracts;
using DrameNix.Common.DialPadState;
using C9CallTypes.Composite.Contracts;
using DrameNix.Common.DialPadState.CallConnections;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
    public class HootConnectionResult : ConnectionResultBase, IConnectionResult<IHootConnection>
    {
        public IHootConnection? ToConnect { get; set; }
        /// <summary>
        /// Reads always return None, and any assigned value is discarded.
        /// </summary>
        public override ReleaseReason ReleaseReason { get => ReleaseReason.None; set { } }

        public override string GenerateLog(string identifier)
        {
            // Turns a null base log into an empty string, so callers never get null.
            return base.GenerateLog(identifier) ?? "";
        }

        protected override string LogToConnect(string identifier)
        {
            // Without a connection this gives "ToConnect: Empty"; otherwise the connection's own
            // log follows a line break and " - ".
            return ToConnect is not null ? $"ToConnect: \n - {ToConnect.GenerateLog(identifier)}" : "ToConnect: Empty";
        }
    }
}
