/*
 * Prism pub-sub event that delivers an int payload to subscribers.
 */
using Prism.Events;

namespace DrameNix.Common.Events
{
	public class AutoAnswerEvent : PubSubEvent<int>
	{

	}
}
