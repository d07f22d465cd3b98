/*
 * Property holding a single string. Equality filters compare it, and RefreshDescription prints it
 * as "name: value".
 */
namespace DrameNix.Common.SocketObjectMonitor
{
    public class ReflectionValueProperty : ReflectionPropertyBase, IReflectionValueProperty
    {
        public ReflectionValueProperty(string propertyName, string value)
            : base(propertyName)
        {
            Value = value;
        }

        public string Value { get; set; }
    }
}
