/*
 * A Prism pub-sub event whose payload is a single string.
 */
using Prism.Events;

namespace QuabeVia.Events;

public class ConnectionCreated : PubSubEvent<string>
{
}
