/*
 * Declares a Prism pub/sub event with an untyped object payload, so subscribers must cast it
 * themselves.
 */
namespace DrameNix.Common.Events
{
    using global::Prism.Events;

    public class ToggleC2CPrivacy : PubSubEvent<object> { }
}
