/*
 * Declares the notification publisher, with four Publish shapes ranging from a plain message to
 * split headings with click and close actions, plus a toast-or-publish choice. It exposes an
 * observable NotificationItemList and a PendingNotificationItems list, along with NotifyNext and
 * OnLogOff.
 */
using System.Collections.ObjectModel;
using System;
using System.Collections.Generic;

namespace DrameNix.Common.Components.Notifications
{
    public interface INotificationService
    {
        /// <summary>
        /// In this overload closeOnSettingsPageOpen comes before delay; the next two overloads
        /// reverse that order, so named arguments avoid a positional mix-up.
        /// </summary>
        void Publish(string message, NotificationLevel notificationLevel, bool comparePrevious = true, bool persist = false, bool closeOnSettingsPageOpen = false, TimeSpan? delay = null);

        /// <summary>
        /// Returns an INotificationItem, unlike the five-string overload below, which returns void.
        /// </summary>
        INotificationItem Publish(
            string head, 
            string highLight, 
            string tail,
            Action click, 
            NotificationLevel notificationLevel, 
            bool comparePrevious = true, 
            bool persist = false, 
            TimeSpan? delay = null,
            bool closeOnSettingsPageOpen = false,
            Action? close = null
            );

        void Publish(
            string head,
            string headHighlight,
            string headEnd,
            string headLink,
            string tail,
            Action click,
            NotificationLevel notificationLevel,
			bool comparePrevious = true,
            bool persist = false,
            TimeSpan? delay = null,
            bool closeOnSettingsPageOpen = false,
            Action? close = null
		);

        /// <summary>
        /// Returns the concrete MultiOptionClickableCountDownNotificationItem class rather than an
        /// interface; countDown and closeText default to null.
        /// </summary>
        public MultiOptionClickableCountDownNotificationItem PublishMultiOptionClickableCountDownNotification(
            string title,
            string optionText,
            Action optionCommand,
            Action closeCommand,
            NotificationLevel notificationLevel,
            int? countDown = null,
            string? closeText = null,
            bool comparePrevious = true,
            bool persist = false,
            TimeSpan? delay = null,
            bool closeOnSettingsPageOpen = false
        );

        void ToastOrPublish(string message, NotificationLevel notificationLevel, string toastMessage, string toastDetail, 
            bool comparePrevious = true,
            bool persist = false, 
            bool closeOnSettingsPageOpen = false,
            TimeSpan? delay = null,
            bool allowToast = true
            );

        ObservableCollection<NotificationItem> NotificationItemList { get; }
        /// <summary>
        /// A plain List, so unlike NotificationItemList it raises no change notifications.
        /// </summary>
        List<NotificationItem> PendingNotificationItems { get; }
        void OnLogOff();
        void NotifyNext();
    }
}
