// Stands in for IReflectionProperty and the property kinds, which no part holds: a named property
// of a monitored object holding a value, one nested object or a list of objects.
using System.Collections.Generic;

namespace DrameNix.Common.SocketObjectMonitor
{
    public interface IReflectionProperty : IReflection
    {
        string PropertyName { get; }
    }

    public interface IReflectionValueProperty : IReflectionProperty
    {
        string Value { get; }
    }

    public interface IReflectionReferenceProperty : IReflectionProperty
    {
        IReflectionObject Value { get; }
    }

    public interface IReflectionObjectEnumerableProperty : IReflectionProperty
    {
        IEnumerable<IReflectionObject> Value { get; }
    }
}
