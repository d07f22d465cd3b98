/*
 * A Prism pub-sub event whose payload is a single int.
 */
using Prism.Events;

namespace QuabeVia.Events;

public class SelectDevice : PubSubEvent<int>
{
}
