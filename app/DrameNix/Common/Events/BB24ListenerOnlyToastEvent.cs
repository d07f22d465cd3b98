/*
 * Prism pub-sub event that carries a NotificationToastData object to subscribers.
 */
using Prism.Events;

namespace DrameNix.Common.Events
{
    public class BB24ListenerOnlyToastEvent : PubSubEvent<NotificationToastData>
    {

    }
}
