/*
 * Declares a notification that raises property changes and carries a message and a level. It can
 * be pushed, optionally delayed by a nullable TimeSpan, or removed.
 */
using System.ComponentModel;
using System.Windows.Input;
using System;

namespace DrameNix.Common.Components.Notifications
{
    public interface INotificationItem: INotifyPropertyChanged
    {
        public string Message { get; }
        public NotificationLevel NotificationLevel { get; }
        public void PushNotification(bool comparePrevious, TimeSpan? delay = null);
        public void RemoveItem();
        public ICommand RemoveItemCommand { get; }
    }
}
