/*
 * Prism pub-sub event that hands a string payload to its subscribers.
 */
using Prism.Events;

namespace DrameNix.Common.Events
{
	public class GRpcRecoveryDone : PubSubEvent<string>
	{
	}
}
