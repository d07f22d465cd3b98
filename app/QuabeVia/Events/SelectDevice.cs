/*
 * Prism pub-sub event whose payload is a single int value.
 */
using Prism.Events;

namespace QuabeVia.Events
{
    public class SelectDevice : PubSubEvent<int>
    {
    }
}
