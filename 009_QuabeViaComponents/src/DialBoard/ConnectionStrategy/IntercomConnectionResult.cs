/*
 * Result of an intercom connection: ToConnect is the intercom connection, named in GenerateLog
 * output or reported as empty.
 */
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
    public class IntercomConnectionResult :
        ConnectionResultBase,
        IConnectionResult<IntercomConnection>
    {
        public IntercomConnection ToConnect { get; set; }

        /// <summary>
        /// The setter ignores values, so ReleaseReason always reads Intercom.
        /// </summary>
        public override ReleaseReason ReleaseReason { get { return ReleaseReason.Intercom; } set { } } 
        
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
