/*
 * A Prism pub-sub event that hands subscribers a WebRtcEngineDevice payload.
 */
using MineTra.Contracts;
using Prism.Events;

namespace QuabeVia.Events;

public class AudioDeviceRecovered : PubSubEvent<WebRtcEngineDevice>
{
}
