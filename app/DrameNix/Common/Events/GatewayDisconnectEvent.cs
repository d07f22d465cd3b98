/*
 * Prism pub-sub event without a payload, raised as a bare notification.
 */
using Prism.Events;

namespace DrameNix.Common.Events
{
    public class GatewayDisconnectEvent : PubSubEvent
    {
    }
}
