/*
 * A Prism pub-sub event with no payload; subscribers are only notified.
 */
using Prism.Events;

namespace QuabeVia.Events;

public class AudioDeviceChanged : PubSubEvent
{
}
