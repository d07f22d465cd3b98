using Prism.Events;

namespace DrameNix.Common.Events
{
    /// <summary>
    /// Emitted to close all incoming call balloons
    /// </summary>
    public class IncomingCloseAllBalloons : PubSubEvent { }
}
