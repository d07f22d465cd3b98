using C9CallTypes.Group.Contracts;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;

namespace C9CallTypes.Group.Connection
{
    /// <summary>
    /// Adds only its own log line to the parent connection: call type, device and DORBEDEX ref.
    /// </summary>
    public class GroupConnection : ParentConnectionBase, IGroupConnection
    {

        public GroupConnection(IConnectionUnderlying underlying, AudioDeviceTarget device) : base(underlying, device)
        {
        }

        protected override string LogOwnConnectionInfo()
        {

            return $"CallType: {ConnectionType}. " +
                   $"Device: {Device}. " +
                   $"C9Ref: {Id}";
        }
    }
}
