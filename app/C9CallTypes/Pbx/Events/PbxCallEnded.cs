/*
 * Declares a Prism pub-sub event that carries one string payload.
 */
using Prism.Events;

namespace C9CallTypes.Pbx.Events
{
    public class PbxCallEnded : PubSubEvent<string>
    {
    }
}
