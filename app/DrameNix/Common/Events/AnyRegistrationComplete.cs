/*
 * Prism pub-sub event published with a bool payload to its subscribers.
 */
using Prism.Events;

namespace DrameNix.Common.Events
{
    public class AnyRegistrationComplete : PubSubEvent<bool>
    {
    }
}
