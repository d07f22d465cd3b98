/*
 * Prism pub-sub event with a single string as its payload.
 */
using Prism.Events;

namespace DrameNix.Common.Events
{
    public class ShowToast : PubSubEvent<string> { }
}
