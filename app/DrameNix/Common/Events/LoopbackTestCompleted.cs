using DrameNix.Common.Components.Gateway;
using Prism.Events;
using DrameNix.Common.Components.RestCall;

namespace DrameNix.Common.Events
{
    /// <summary>
    /// Raised when the LoopbackTest's audio test is completed
    /// </summary>
    public class LoopbackTestCompleted : PubSubEvent<bool> { }
}
