/*
 * Logical AND of two filters. Right is not evaluated when Left returns false, because &&
 * short-circuits.
 */
namespace DrameNix.Common.SocketObjectMonitor
{
	public class ReflectionAndFunction : ReflectionLogicalFunctionBase
	{
		public ReflectionAndFunction(IReflectionFunction left, IReflectionFunction right)
			: base(left, right)
		{
		}

		public override bool Execute(IReflectionObject executionTarget)
		{
			return Left.Execute(executionTarget) && Right.Execute(executionTarget);
		}
	}
}
