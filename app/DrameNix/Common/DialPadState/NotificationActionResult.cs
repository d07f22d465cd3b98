/*
 * Pairs a notification level with a message text; the constructor sets both, and both stay
 * settable afterwards.
 */
using DrameNix.Common.Components.Notifications;

namespace DrameNix.Common.DialPadState
{
    public class NotificationActionResult
    {
        public NotificationActionResult(NotificationLevel notificationLevel, string message)
        {
            this.NotificationLevel = notificationLevel;
            this.Message = message;
        }

        public NotificationLevel NotificationLevel { get; set; }

        public string Message { get; set; }
    }
}
