/*
 * Result of a hoot connection: ToConnect is the hoot connection, and the log output names it or
 * reports it as empty.
 */
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Contracts;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
    public class HootConnectionResult :
        ConnectionResultBase,
        IConnectionResult<HootConnection>
    {
        public HootConnection ToConnect { get; set; }

        /// <summary>
        /// Assignments are ignored, so ReleaseReason always reads Hoot.
        /// </summary>
        public override ReleaseReason ReleaseReason { get { return ReleaseReason.Hoot; } set { } } 
        
        public override string GenerateLog(string identifier) => base.GenerateLog(identifier) ?? "";

        protected override string LogToConnect(string identifier)
        {
            if (this.ToConnect != null)
            {
                return "ToConnect: \n - " + this.ToConnect.GenerateLog(identifier);
            }

            return "ToConnect: Empty";
        }
    }
}
