/*
 * A Prism pub-sub event whose payload is a single bool.
 */
using Prism.Events;

namespace QuabeVia.Events;

public class MoveToHandset : PubSubEvent<bool>
{
}
