/*
 * Connection that holds a list of child connections, with add, remove and a count method.
 */
using System.Collections.Generic;
using MineTra.Contracts;

namespace DrameNix.Common.DialPadState.CallConnections
{
    public interface IParentConnection : IConnection
    {
        IList<IChildConnection> Children { get; }
        void Add(IChildConnection connection);
        void Remove(IChildConnection connection);
        int Count();
    }
}
