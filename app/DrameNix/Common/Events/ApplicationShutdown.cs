using Prism.Events;

namespace DrameNix.Common.Events
{
	/// <summary>
	/// Event when the Shell is about to be terminated.
	/// </summary>
	public class ApplicationShutdown : PubSubEvent<string>
	{

	}
}
