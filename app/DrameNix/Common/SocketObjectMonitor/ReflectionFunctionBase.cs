/*
 * Abstract root of the filter classes, leaving Execute to each subclass.
 */
namespace DrameNix.Common.SocketObjectMonitor
{
	public abstract class ReflectionFunctionBase : IReflectionFunction
	{
		public abstract bool Execute(IReflectionObject executionTarget);
	}
}
