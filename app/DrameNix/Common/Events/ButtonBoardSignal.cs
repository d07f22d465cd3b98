/*
 * Prism pub-sub event that passes a single int to its subscribers.
 */
using Prism.Events;

namespace DrameNix.Common.Events
{
    public class ButtonBoardSignal : PubSubEvent<int>
    {
    }
}
