/*
 * Prism pub-sub event whose subscribers receive a string payload.
 */
using Prism.Events;

namespace DrameNix.Common.Events
{
    public class CloseCallHistory : PubSubEvent<string> { }
}
