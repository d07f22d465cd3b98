// Stands in for the shout-down connection contract that ShoutDownConnection implements; it is appended under a parent connection.
using DrameNix.Common.DialPadState.CallConnections;

namespace C9CallTypes.ShoutDown.Contracts;

public interface IShoutDownConnection : IChildConnection
{
}
