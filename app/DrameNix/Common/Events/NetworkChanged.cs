/*
 * Prism event whose payload holds a single settable NetworkType value.
 */
using Prism.Events;

namespace DrameNix.Common.Events
{
    public class NetworkChanged : PubSubEvent<NetworkStatusInfo> { }

    public class NetworkStatusInfo
    {
        public NetworkType Type { get; set; }
    }
}
