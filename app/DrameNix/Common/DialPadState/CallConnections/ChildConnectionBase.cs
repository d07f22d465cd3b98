// Stands in for ChildConnectionBase, which no part holds: a connection that hangs under a parent
// connection (ParentConnectionBase.Add sets and Remove clears its Parent).
using MineTra.Contracts;

namespace DrameNix.Common.DialPadState.CallConnections
{
    public abstract class ChildConnectionBase : ConnectionBase, IChildConnection
    {
        protected ChildConnectionBase(IConnectionUnderlying underlying, AudioDeviceTarget device) : base(underlying, device)
        {
        }

        public IParentConnection Parent { get; set; }
    }
}
