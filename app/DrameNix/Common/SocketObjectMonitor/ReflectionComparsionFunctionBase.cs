/*
 * Base for filters that compare one named property with a fixed string. Subclasses read both
 * values in Execute.
 */
namespace DrameNix.Common.SocketObjectMonitor
{
	public abstract class ReflectionComparsionFunctionBase : ReflectionFunctionBase
	{
		protected ReflectionComparsionFunctionBase(string propertyName, string value)
		{
			TargetPropertyName = propertyName;
			TargetPropertyValue = value;
		}

		protected string TargetPropertyName { get; set; }
		protected string TargetPropertyValue { get; set; }
	}
}
