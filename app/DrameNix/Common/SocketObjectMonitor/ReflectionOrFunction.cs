// Stands in for ReflectionOrFunction, which no part holds: the "or(left,right)" filter that
// ReflectionFunctionParser builds, the counterpart of ReflectionAndFunction.
namespace DrameNix.Common.SocketObjectMonitor
{
	public class ReflectionOrFunction : ReflectionLogicalFunctionBase
	{
		public ReflectionOrFunction(IReflectionFunction left, IReflectionFunction right)
			: base(left, right)
		{
		}

		public override bool Execute(IReflectionObject executionTarget)
		{
			return Left.Execute(executionTarget) || Right.Execute(executionTarget);
		}
	}
}
