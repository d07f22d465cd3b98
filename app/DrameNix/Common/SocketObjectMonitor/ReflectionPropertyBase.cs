/*
 * Base for reflection properties. It holds a name fixed at construction, gets change notification
 * from Prism's BindableBase, and reports IsProperty as true.
 */
using Prism.Mvvm;

namespace DrameNix.Common.SocketObjectMonitor
{
    public abstract class ReflectionPropertyBase : BindableBase, IReflectionProperty
    {
        protected ReflectionPropertyBase(string propertyName)
        {
            PropertyName = propertyName;
        }

        // ReSharper disable once MemberCanBeProtected.Global
        public string PropertyName { get; }

        public bool IsProperty => true;
    }
}
