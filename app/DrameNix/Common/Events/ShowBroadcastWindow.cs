/*
 * Prism pub-sub event that sends a string payload to subscribers.
 */
using Prism.Events;

namespace DrameNix.Common.Events
{
    public class ShowBroadcastWindow : PubSubEvent<string> { }
}
