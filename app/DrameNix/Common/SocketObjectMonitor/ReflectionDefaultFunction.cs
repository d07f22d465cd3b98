/*
 * Filter that accepts every object, which the parser returns for blank filters. The static
 * constructor creates the shared Instance, but its public setter allows replacing it.
 */
namespace DrameNix.Common.SocketObjectMonitor
{
	public class ReflectionDefaultFunction : IReflectionFunction
	{
		static ReflectionDefaultFunction()
		{
			Instance = new ReflectionDefaultFunction();
		}
		public static IReflectionFunction Instance { get; set; }
		private ReflectionDefaultFunction()
		{

		}

		public bool Execute(IReflectionObject executionTarget)
		{
			return true;
		}
	}
}
