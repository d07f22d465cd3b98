/*
 * Prism pub-sub event whose payload is a WebRtcEngineDevice instance.
 */
using MineTra.Contracts;
using Prism.Events;

namespace QuabeVia.Events
{
    public class AudioDeviceFailed : PubSubEvent<WebRtcEngineDevice>
    {
    }
}
