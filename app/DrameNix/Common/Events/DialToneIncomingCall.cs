/*
 * Declares a Prism pub/sub event whose payload is a DialToneIncomingCallInfo object.
 */
namespace DrameNix.Common.Events
{
    using global::Prism.Events;

    public class DialToneIncomingCall : PubSubEvent<DialToneIncomingCallInfo>
    {
    }
}
