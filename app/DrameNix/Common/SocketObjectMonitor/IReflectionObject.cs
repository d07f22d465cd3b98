// Stands in for IReflectionObject, which no part holds: a monitored object as the list of its
// properties, which the filters and the descriptor read.
using System.Collections.Generic;

namespace DrameNix.Common.SocketObjectMonitor
{
    public interface IReflectionObject : IReflection
    {
        IList<IReflectionProperty> Properties { get; }
    }
}
