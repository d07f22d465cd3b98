/*
 * Property whose value is one nested reflection object. RefreshDescription leaves it out of the
 * description text.
 */
namespace DrameNix.Common.SocketObjectMonitor
{
    public class ReflectionReferenceProperty : ReflectionPropertyBase, IReflectionReferenceProperty
    {
        public ReflectionReferenceProperty(string propertyName, IReflectionObject value)
            : base(propertyName)
        {
            Value = value;
        }

        public IReflectionObject Value { get; set; }
    }
}
