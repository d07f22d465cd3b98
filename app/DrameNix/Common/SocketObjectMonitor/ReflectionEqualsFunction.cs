/*
 * Filter that holds when an object's named value property equals a given string, as parsed from
 * "name==value".
 */
using System.Linq;

namespace DrameNix.Common.SocketObjectMonitor
{
	public class ReflectionEqualsFunction : ReflectionComparsionFunctionBase
	{
		public ReflectionEqualsFunction(string propertyName, string value)
			: base(propertyName, value)
		{
		}

		public override bool Execute(IReflectionObject executionTarget)
		{
			// The property name matches case-insensitively, and the first matching value property
			// wins.
			var obj = executionTarget.Properties
				.OfType<IReflectionValueProperty>()
				.FirstOrDefault(p => string.Equals(p.PropertyName, TargetPropertyName, 
										System.StringComparison.InvariantCultureIgnoreCase));

			if (obj == null)
				return false;

			// The value comparison is ordinal and case-sensitive. Example: name "status" finds
			// property Status, but "open" does not equal "Open".
			return obj.Value == TargetPropertyValue;
		}
	}
}
