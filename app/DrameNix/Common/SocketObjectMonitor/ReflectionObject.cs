// Stands in for ReflectionObject, which no part holds: the base of BindableReflectionObject, a
// monitored object with its properties.
using System.Collections.Generic;
using Prism.Mvvm;

namespace DrameNix.Common.SocketObjectMonitor
{
    public class ReflectionObject : BindableBase, IReflectionObject
    {
        public ReflectionObject(IList<IReflectionProperty> properties)
        {
            Properties = properties;
        }

        public IList<IReflectionProperty> Properties { get; }

        public bool IsProperty => false;
    }
}
