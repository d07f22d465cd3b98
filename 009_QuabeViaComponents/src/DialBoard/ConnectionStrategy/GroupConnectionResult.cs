/*
 * Result of a group connection: ToConnect holds the group connection, and the log output names it
 * or reports it as empty.
 */
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
    public class GroupConnectionResult :
        ConnectionResultBase,
        IConnectionResult<GroupConnection>
    {

        /// <summary>
        /// The setter discards values, so ReleaseReason always reads DialTone.
        /// </summary>
        public override ReleaseReason ReleaseReason { get { return ReleaseReason.DialTone; }
            set { } }

        public GroupConnection ToConnect { get; set; }
        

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
