/*
 * Base for filters that combine two sub-filters, Left and Right, which subclasses evaluate in
 * Execute.
 */
namespace DrameNix.Common.SocketObjectMonitor
{
	public abstract class ReflectionLogicalFunctionBase : ReflectionFunctionBase
	{
		protected ReflectionLogicalFunctionBase(IReflectionFunction left, IReflectionFunction right)
		{
			Left = left;
			Right = right;
		}

		protected IReflectionFunction Left { get; set; }
		protected IReflectionFunction Right { get; set; }
	}
}
