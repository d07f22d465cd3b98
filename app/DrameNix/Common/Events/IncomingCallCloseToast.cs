/*
 * Prism pub-sub event carrying an IncomingCallCloseToastInfo payload to subscribers.
 */
using Prism.Events;

namespace DrameNix.Common.Events
{
    public class IncomingCallCloseToast : PubSubEvent<IncomingCallCloseToastInfo> { }
}
