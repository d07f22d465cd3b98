/*
 * Prism pub-sub event whose subscribers receive a single bool payload.
 */
using Prism.Events;

namespace DrameNix.Common.Events
{
    public class AlwaysOnTopEvent : PubSubEvent<bool>{}
}
