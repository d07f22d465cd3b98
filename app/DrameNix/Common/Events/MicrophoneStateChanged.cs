/*
 * Prism pub-sub event that passes a single bool to its subscribers.
 */
using Prism.Events;

namespace DrameNix.Common.Events
{
    public class MicrophoneStateChanged : PubSubEvent<bool>
    {
    }
}
