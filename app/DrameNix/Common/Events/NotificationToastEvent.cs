/*
 * Prism event carrying NotificationToastData, a plain holder of settable Title, Detail and Tag
 * strings.
 */
using Prism.Events;

namespace DrameNix.Common.Events
{
    public class NotificationToastEvent : PubSubEvent<NotificationToastData> { }

    public class NotificationToastData
    {
        public string Title { get; set; }
        public string Detail { get; set; }
        public string Tag { get; set; }
    }
}
