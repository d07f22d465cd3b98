/*
 * Group call connection that can hold child connections through ParentConnectionBase and logs its
 * own call type, device and reference id.
 */
using MineTra.Contracts;

namespace DrameNix.Common.DialPadState.CallConnections
{
    public class GroupConnection : ParentConnectionBase
    {
        public GroupConnection(IConnectionUnderlying underlying, AudioDeviceTarget device) : base(underlying, device)
        {
        }

        protected override string LogOwnConnectionInfo()
        {
            return $"CallType: {ConnectionType}. Device: {Device}. C9Ref: {Id}";
        }
    }
}
