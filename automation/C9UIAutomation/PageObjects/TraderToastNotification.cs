/*
 * Reads the current user's Windows toast notifications, keeps those whose app display name equals
 * a given name, and parses each into a typed record. ToastNotificationInspector starts the
 * notification-access request when it is constructed. RetrieveNotifications waits for that
 * request, fetches the toasts, filters them, builds TraderToastNotification objects and swaps in
 * the new list. Each TraderToastNotification keeps the listener and its source notification, so
 * Remove can delete it from the system once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Windows.Foundation.Metadata;
using Windows.UI.Notifications;
using Windows.UI.Notifications.Management;

namespace C9UIAutomation.PageObjects
{
    internal class ToastNotificationInspector
    {
        #region Fields

        private readonly string _appName;
        private readonly UserNotificationListener _listener;
        /// <summary>
        /// Starts as an empty list, and each successful RetrieveNotifications replaces it with a
        /// new list.
        /// </summary>
        internal IReadOnlyList<ITraderToastNotification> Notifications { get; private set; } = new List<ITraderToastNotification>();
        private UserNotificationListenerAccessStatus _accessStatus;
        private readonly Task<UserNotificationListenerAccessStatus> _accessRequestTask;

        #endregion

        #region Constructor

        internal ToastNotificationInspector(string appName)
        {
            // Fails at construction on systems without the notification-listener API, so later
            // calls never meet a missing type.
            if (!ApiInformation.IsTypePresent("Windows.UI.Notifications.Management.UserNotificationListener"))
            {
                throw new Exception("ToastNotificationListener is not supported");
            }

            _appName = appName;
            _listener = UserNotificationListener.Current;
            // The access request runs on a thread-pool task, so the constructor does not block.
            // _accessStatus is written there and read only after _accessRequestTask.Wait.
            _accessRequestTask = Task.Run(async () =>
            {
                _accessStatus = await _listener.RequestAccessAsync();
                return _accessStatus;
            });
        }

        #endregion

        #region Methods

        /// <summary>
        /// Blocks until the notifications are read: Notifications is replaced before it returns,
        /// and an exception thrown here reaches the caller.
        /// </summary>
        internal void RetrieveNotifications()
        {
            // If the access request threw, Wait rethrows that error wrapped in an
            // AggregateException.
            _accessRequestTask.Wait();

            if (_accessStatus != UserNotificationListenerAccessStatus.Allowed)
            {
                throw new Exception("Access to notifications was not granted");
            }

            var relevantNotifications = new List<ITraderToastNotification>();

            // Blocks the calling thread on the asynchronous fetch, so this method stays
            // synchronous.
            var notifications = _listener.GetNotificationsAsync(NotificationKinds.Toast).AsTask().GetAwaiter().GetResult();

            // If BuildNotification throws for any toast, the whole retrieval stops and
            // Notifications keeps its previous list, because the assignment below is never
            // reached.
            relevantNotifications.AddRange(notifications.Where(notification => ContainsAppName(notification))
                                                        .Select(notification => BuildNotification(notification)));

            Notifications = new List<ITraderToastNotification>(relevantNotifications);
        }

        internal void ClearAllNotifications()
        {
            _listener.ClearNotifications();
        }
        #endregion

        #region Helpers

        private bool ContainsAppName(UserNotification notification)
        {
            try
            {
                // If AppInfo or DisplayInfo is null, the comparison sees null. The match is exact
                // and ordinal, so differences in case or whitespace exclude the toast.
                return notification.AppInfo?.DisplayInfo?.DisplayName == _appName;
            }
            catch
            {
                // Any error while reading app info counts as "not this app" instead of failing the
                // retrieval.
                return false;
            }
        }

        private TraderToastNotification BuildNotification(UserNotification notification)
        {
            return new TraderToastNotification(notification, _listener);
        }
        #endregion
    }

    public class TraderToastNotification : ITraderToastNotification
    {
        #region Fields

        private readonly UserNotificationListener _userNotificationListener;
        private UserNotification _userNotification;

        #endregion

        #region ITrader Interface
        private DateTimeOffset CreationTime { get; }
        public uint Id { get; }
        public string Title { get; }
        public string ButtonLabel { get; }
        public string Caller { get; }
        public string Extension { get; }
        public string Number { get; }
        /// <summary>
        /// Stays DateTime.MinValue for hoot, shoutdown and auto-answered intercom toasts, which
        /// carry no time element.
        /// </summary>
        public DateTime CallTime { get; } = DateTime.MinValue;

        internal TraderToastNotification(UserNotification userNotification, UserNotificationListener userNotificationListener)
        {
            _userNotification = userNotification;
            _userNotificationListener = userNotificationListener;

            CreationTime = userNotification.CreationTime;

            Id = userNotification.Id;

            // Only the first binding is read. Element 0 is the title, 1 is the body, and 2 is the
            // time text for call toasts. Having fewer elements makes the indexing throw.
            var visualElements = userNotification.Notification.Visual.Bindings[0].GetTextElements();

            Title = visualElements[0].Text;
            var content = visualElements[1].Text;

            if (Title == "Incoming Shoutdown" || Title == "Incoming Hoot" || Title == "Auto-Answered Intercom")
            {
                // The body lines have the form "label: value", and the text between the first and
                // second colon is kept. For example, "Button: Desk B\nCaller: Desk C" gives
                // ButtonLabel "Desk B" and Caller "Desk C".
                ButtonLabel = content.Split('\n')[0].Split(':')[1].Trim();
                Caller = content.Split('\n')[1].Split(':')[1].Trim();
                return;
            }
            else if (Title == "Incoming Intercom" || Title == "Incoming Ringdown")
            {
                ButtonLabel = content.Split('\n')[0].Split(':')[1].Trim();
                Caller = content.Split('\n')[1].Split(':')[1].Trim();
                // DateTime.Parse uses the current culture, so the time format must match the
                // machine's settings.
                CallTime = DateTime.Parse(visualElements[2].Text);
                return;
            }
            else if (Title == "Incoming Call")
            {
                Extension = content.Split('\n')[0].Trim();
                Caller = content.Split('\n')[1].Trim();
                Number = content.Split('\n')[2].Trim();
                CallTime = DateTime.Parse(visualElements[2].Text);
                return;
            }
            // Any other title throws. Through RetrieveNotifications, that cancels the whole
            // retrieval.
            throw new Exception("Could not recognise the data from the ToastNotification");
        }
        public void Remove()
        {
            if (_userNotification == null)
            {
                throw new Exception("Notification not found");
            }

            _userNotificationListener.RemoveNotification(_userNotification.Id);
            // Clearing the reference makes a second Remove throw "Notification not found" instead
            // of asking the listener again.
            _userNotification = null;
        }

        #endregion
    }
}
