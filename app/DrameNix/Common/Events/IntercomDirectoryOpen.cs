/*
 * Declares a Prism pub/sub event with a bool payload, marked obsolete.
 */
namespace DrameNix.Common.Events
{
    using global::Prism.Events;

    [System.Obsolete("No longer listened to")]
    public class IntercomDirectoryOpen : PubSubEvent<bool>
    {
    }
}
