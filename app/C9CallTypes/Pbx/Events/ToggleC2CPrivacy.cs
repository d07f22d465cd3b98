/*
 * Declares a Prism event whose payload is an untyped object.
 */
using Prism.Events;

namespace C9CallTypes.Pbx.Events
{
    public class ToggleC2CPrivacy : PubSubEvent<object>
    {
    }
}
