/*
 * Prism pub-sub event whose payload is a single string value.
 */
using Prism.Events;

namespace DrameNix.Common.Events
{
	public class HostWindowUpdate : PubSubEvent<string>
	{
	}
}
