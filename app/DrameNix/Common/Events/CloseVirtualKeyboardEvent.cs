/*
 * Prism pub-sub event with no payload; subscribers receive only the notification.
 */
using Prism.Events;

namespace DrameNix.Common.Events
{
    public sealed class CloseVirtualKeyboardEvent : PubSubEvent { }
}
