// Stands in for the group connection contract that GroupConnection implements; callers reach its children.
using DrameNix.Common.DialPadState.CallConnections;

namespace C9CallTypes.Group.Contracts
{
    public interface IGroupConnection : IParentConnection
    {
    }
}
