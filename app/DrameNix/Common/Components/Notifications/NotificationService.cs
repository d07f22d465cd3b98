/*
 * Owns the displayed notification list and the pending queue, which NotificationItem instances
 * manage themselves. Each Publish overload builds a plain, clickable or multi-option countdown
 * item and calls PushNotification, which handles the rest. ToastOrPublish raises a toast event
 * instead when the UI service allows toasts. NotifyNext is the hand-off items call after leaving
 * the displayed list, and it moves the oldest pending item in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using DrameNix.Common.UserInterfaceControl;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Events;
using Prism.Events;
using Prism.Mvvm;

namespace DrameNix.Common.Components.Notifications;

public class NotificationService : BindableBase, INotificationService
{
    private List<NotificationItem> _pendingNotificationItems;
    private ObservableCollection<NotificationItem> _notificationItemList;
    private ITaskFactory _taskFactory;
    private IDispatcherProvider _dispatcherProvider;
    private readonly IEventAggregator _eventAggregator;
    private readonly IUserInterfaceControlService _userInterfaceControlService;

    /// <summary>
    /// Set by every constructor call, so the most recently constructed service is the one reachable
    /// here.
    /// </summary>
    public static NotificationService Instance;

    public NotificationService(ITaskFactory taskFactory, IDispatcherProvider dispatcherProvider, IEventAggregator eventAggregator, IUserInterfaceControlService userInterfaceControlService)
    {
        _taskFactory = taskFactory;
        _dispatcherProvider = dispatcherProvider;
        _eventAggregator = eventAggregator;
        _userInterfaceControlService = userInterfaceControlService;
        _pendingNotificationItems = new();
        NotificationItemList = new ObservableCollection<NotificationItem>();
        Instance = this;
    }

    public void Publish(string message, NotificationLevel notificationLevel, bool comparePrevious = true, bool persist = false,
        bool closeOnSettingsPageOpen = false, TimeSpan? delay = null)
    {
        // comparePrevious and delay are not stored on the item; they affect only this first push.
        var item = new NotificationItem(_taskFactory, _dispatcherProvider, this, message, notificationLevel, persist, closeOnSettingsPageOpen);
        item.PushNotification(comparePrevious, delay);
    }

    public INotificationItem Publish(string head, string highLight, string tail, Action click, NotificationLevel notificationLevel, bool comparePrevious = true,
        bool persist = false, TimeSpan? delay = null, bool closeOnSettingsPageOpen = false, Action close = null)
    {
        // This overload has no highlight or end segment. The highLight argument fills the link
        // slot, so it becomes HeadLink, the text logged as the clicked button, and nulls fill the
        // other two slots.
        var item = new ClickableNotificationItem(head, null, null, highLight, tail, click, _taskFactory, _dispatcherProvider, this, notificationLevel, persist, closeOnSettingsPageOpen, close);
        item.PushNotification(comparePrevious, delay);
        return item;
    }
    
    public void Publish(string head, string headHighlight, string headEnd, string headLink, string tail, Action click, NotificationLevel notificationLevel, bool comparePrevious = true,
        bool persist = false, TimeSpan? delay = null, bool closeOnSettingsPageOpen = false, Action close = null)
    {
        var item = new ClickableNotificationItem(head, headHighlight, headEnd, headLink, tail, click,  _taskFactory, _dispatcherProvider, this, notificationLevel, persist, closeOnSettingsPageOpen, close);
        item.PushNotification(comparePrevious, delay);
    }

    public MultiOptionClickableCountDownNotificationItem PublishMultiOptionClickableCountDownNotification(string title, string optionText,
        Action optionCommand, Action closeCommand, NotificationLevel notificationLevel, int? countDown = null, string closeText = null,
        bool comparePrevious = true, bool persist = false, TimeSpan? delay = null, bool closeOnSettingsPageOpen = false)
    {
        // Returned to the caller, unlike the void overloads, so the countdown item stays reachable
        // after publishing.
        var item = new MultiOptionClickableCountDownNotificationItem(title, optionText, optionCommand, closeCommand, _taskFactory, _dispatcherProvider, this,
            notificationLevel, countDown, closeText, persist, closeOnSettingsPageOpen);
        item.PushNotification(comparePrevious, delay);
        return item;
    }

    public void ToastOrPublish(string message, NotificationLevel notificationLevel, string toastMessage, string toastDetail, bool comparePrevious = true,
        bool persist = false, bool closeOnSettingsPageOpen = false, TimeSpan? delay = null, bool allowToast = true)
    {
        // The toast-or-banner decision runs on the dispatcher, so DisplayToastForNotification is
        // evaluated there and not on the caller's thread.
        _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
        {
            if (allowToast && _userInterfaceControlService.DisplayToastForNotification())
            {
                //If comparePrevious is false, the toast shouldn't be compared with the last toast notification.
                //Use a unique tag to disable the compare.
                var tag = comparePrevious ? toastMessage + toastDetail : Guid.NewGuid().ToString();
                // For example, toastMessage "A" and detail "B" with comparePrevious true give the
                // tag "AB", which matches any earlier toast with the same text.
                _eventAggregator.GetEvent<NotificationToastEvent>().Publish(new NotificationToastData { Title = toastMessage, Detail = toastDetail, Tag = tag });
            }
            else
            {
                // Falls back to a plain banner, which applies its own duplicate check when
                // comparePrevious is true.
                Publish(message, notificationLevel, comparePrevious, persist, closeOnSettingsPageOpen, delay);
            }
        }));
    }

    public List<NotificationItem> PendingNotificationItems
    {
        get { return _pendingNotificationItems; }
        set { SetProperty(ref _pendingNotificationItems, value); }
    }

    public ObservableCollection<NotificationItem> NotificationItemList 
    { 
        get { return _notificationItemList; }
        set { SetProperty(ref _notificationItemList, value); }
    }

    public void OnLogOff()
    {
        // Only the displayed list is cleared; the pending queue is left as it is.
        NotificationItemList.Clear();
    }

    public void NotifyNext()
    {
        // Takes the oldest pending item in list order. It is pushed with comparePrevious false, so
        // it is never dropped as a duplicate of what is shown.
        var notificationItem = PendingNotificationItems.FirstOrDefault();
        if (notificationItem != null)
        {
            PendingNotificationItems.Remove(notificationItem);
            notificationItem.PushNotification(false);
        }
    }
}
