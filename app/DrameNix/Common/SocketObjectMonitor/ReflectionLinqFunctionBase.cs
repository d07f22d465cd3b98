/*
 * Base for filters that act on a named collection property, which is stored in TargetPropertyName.
 */
namespace DrameNix.Common.SocketObjectMonitor
{
	public abstract class ReflectionLinqFunctionBase : ReflectionFunctionBase
	{
		protected ReflectionLinqFunctionBase(string propertyName)
		{
			TargetPropertyName = propertyName;
		}

		protected string TargetPropertyName { get; set; }
	}
}
