/*
 * Defines a Prism publish-subscribe event that carries a single string payload to subscribers.
 */
namespace DalbeDex.Common.Events
{
    public class DialVoiceMailEvent : Prism.Events.PubSubEvent<string>
    {
     
    }

}
