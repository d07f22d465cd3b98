/*
 * Reads a value by following a dot-separated chain of public fields through reflection, one name
 * per step.
 */
using System.Linq;
using System.Reflection;

namespace C9CloudHub.Wpf.VirtualCloudHub.Converters
{
    public static class UsbPacketExtensions
    {
        
        /// <summary>
        /// For "A.B", field A is read from target, then field B from that value. A null link or a
        /// name that is not a public field returns default(T), and properties are never followed.
        /// </summary>
        public static T GetReflectedField<T>(this object target, string field)
        {
            var fields = field.Split('.');
            var currentTarget = target;

            foreach (var item in fields)
            {
                if (currentTarget == null)
                    return default;
                
                var fieldInfo = currentTarget.GetType().GetFields().FirstOrDefault(lf => lf.Name == item);
                if (fieldInfo != null)
                    currentTarget = fieldInfo.GetValue(currentTarget);
                else
                    return default;
            }

            // The final cast throws InvalidCastException if the value is not a T.
            return (T)currentTarget;
        }
    }
}
