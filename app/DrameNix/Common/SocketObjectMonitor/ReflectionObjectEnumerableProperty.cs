// Stands in for ReflectionObjectEnumerableProperty, which no part holds: the base of
// BindableReflectionObjectEnumerableProperty, a property holding a list of objects.
using System.Collections.Generic;

namespace DrameNix.Common.SocketObjectMonitor
{
    public class ReflectionObjectEnumerableProperty : ReflectionPropertyBase, IReflectionObjectEnumerableProperty
    {
        public ReflectionObjectEnumerableProperty(string propertyName, IList<IReflectionObject> value)
            : base(propertyName)
        {
            Value = value;
        }

        public IEnumerable<IReflectionObject> Value { get; }
    }
}
