/*
 * Prism pub-sub event carrying an IncomingCallInfo payload to subscribers.
 */
using Prism.Events;

namespace DrameNix.Common.Events
{
    public class IgnorableIncomingCall : PubSubEvent<IncomingCallInfo>
    {
    }
}
