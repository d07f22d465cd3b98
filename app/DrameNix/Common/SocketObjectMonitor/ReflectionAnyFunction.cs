/*
 * Filter that holds when at least one item of a named object-collection property satisfies an
 * inner filter, as parsed from "name.any(...)".
 */
using System.Linq;

namespace DrameNix.Common.SocketObjectMonitor
{
	public class ReflectionAnyFunction : ReflectionLinqFunctionBase
	{
		private readonly IReflectionFunction _innferFunction;

		public ReflectionAnyFunction(string propertyName, IReflectionFunction innferFunction)
			: base(propertyName)
		{
			_innferFunction = innferFunction;
		}

		public override bool Execute(IReflectionObject executionTarget)
		{
			// Names are matched case-insensitively, and only the first matching property is used.
			var obj = executionTarget.Properties
				.OfType<IReflectionObjectEnumerableProperty>()
				.FirstOrDefault(p => string.Equals(p.PropertyName, TargetPropertyName,
										System.StringComparison.InvariantCultureIgnoreCase));

			// A missing property gives false. An empty collection also gives false, through Any.
			if (obj == null)
				return false;

			return obj.Value.Any(m => _innferFunction.Execute(m));
		}
	}
}
