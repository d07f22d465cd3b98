/*
 * Declares a view model exposing its INotificationService through a read-only property.
 */
namespace DrameNix.Common.Components.Notifications
{
    public interface INotificationViewModel
    {
        INotificationService NotificationService { get; }
    }
}
