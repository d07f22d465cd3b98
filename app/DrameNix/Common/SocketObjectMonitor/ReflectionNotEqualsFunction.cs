// Stands in for ReflectionNotEqualsFunction, which no part holds: the "name!=value" filter that
// ReflectionFunctionParser builds, the counterpart of ReflectionEqualsFunction.
using System.Linq;

namespace DrameNix.Common.SocketObjectMonitor
{
	public class ReflectionNotEqualsFunction : ReflectionComparsionFunctionBase
	{
		public ReflectionNotEqualsFunction(string propertyName, string value)
			: base(propertyName, value)
		{
		}

		public override bool Execute(IReflectionObject executionTarget)
		{
			var obj = executionTarget.Properties
				.OfType<IReflectionValueProperty>()
				.FirstOrDefault(p => string.Equals(p.PropertyName, TargetPropertyName,
										System.StringComparison.InvariantCultureIgnoreCase));

			if (obj == null)
				return false;

			return obj.Value != TargetPropertyValue;
		}
	}
}
