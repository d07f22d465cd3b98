/*
 * Prism pub-sub event that delivers a string payload to subscribers.
 */
using Prism.Events;

namespace DrameNix.Common.Events
{
    public class RecordingFileReadyForProcessing : PubSubEvent<string>
    {
    }
}
