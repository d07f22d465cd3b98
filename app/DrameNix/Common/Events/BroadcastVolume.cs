using Prism.Events;

namespace DrameNix.Common.Events
{
    /// <summary>
    /// An event for setting the volume of the broadcast audio fader
    /// </summary>
    public class BroadcastVolume : PubSubEvent<int> { }
}
