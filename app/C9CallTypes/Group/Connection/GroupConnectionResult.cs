using DrameNix.Common.DialPadState.CallConnections;

namespace C9CallTypes.Group.Connection
{
    public class GroupConnectionResult : ConnectionResultBase, IConnectionResult<GroupConnection>
    {

        /// <summary>
        /// The release reason always reads Controller; assignments are ignored.
        /// </summary>
        public override ReleaseReason ReleaseReason { get => ReleaseReason.Controller; set { } }

        //If the Connection Result Outcome of the Strategy is 'Success', this member retains the new connection that was created.
        public GroupConnection ToConnect { get; set; }

        public override string GenerateLog(string identifier){

            // Never returns null, so log concatenation is always safe.
            return base.GenerateLog(identifier) ?? "";
        }

        protected override string LogToConnect(string identifier)
        {
			if (ToConnect != null)
            {
                return "ToConnect: \n - " + ToConnect.GenerateLog(identifier);
            }

            return "ToConnect: Empty";
        }
    }
}
