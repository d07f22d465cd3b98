/*
 * Exposes the notification service to the view, so the view can bind to its displayed and pending
 * lists.
 */
using Prism.Mvvm;

namespace DrameNix.Common.Components.Notifications;

public class NotificationViewModel : BindableBase, INotificationViewModel
{
    public NotificationViewModel(INotificationService notificationService)
    {
        NotificationService = notificationService;
    }

    public INotificationService NotificationService { get; }
}
