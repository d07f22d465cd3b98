using Prism.Events;

namespace DrameNix.Common.Events
{
    /// <summary>
    /// This class let you know when a channel has an incoming call.
    /// </summary>
    public class IncomingCall : PubSubEvent<IncomingCallInfo> { }
}
