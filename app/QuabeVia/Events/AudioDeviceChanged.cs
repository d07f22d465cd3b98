/*
 * Prism pub-sub event with no payload; subscribers receive only the notification.
 */
using Prism.Events;

namespace QuabeVia.Events
{
    public class AudioDeviceChanged : PubSubEvent
    {
    }
}
