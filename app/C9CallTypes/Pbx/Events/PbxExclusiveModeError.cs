/*
 * Declares a Prism pub-sub event whose payload is a single string.
 */
using Prism.Events;

namespace C9CallTypes.Pbx.Events
{
    public class PbxExclusiveModeError : PubSubEvent<string>
    {
    }
}
