/*
 * One notification banner that manages its own lifetime. PushNotification schedules it on the
 * dispatcher, and can drop it when the latest pending or displayed item has the same message and
 * level. HandleNotificationMessage then either queues it, when three items are shown, or adds it
 * to the displayed list and waits for a timeout or cancellation. RemoveItem cancels that wait and
 * removes the item. Both removal paths call NotifyNext, so the next pending item is pushed into
 * the freed slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DispatcherProvider;
using Prism.Commands;
using Prism.Mvvm;

namespace DrameNix.Common.Components.Notifications;

public class NotificationItem : BindableBase, INotificationItem
{
    private readonly INotificationService _notificationService;
    /// <summary>
    /// Cancelled only by RemoveItem. It ends both the unbounded wait of persistent items and the
    /// timed wait of the others.
    /// </summary>
    private readonly CancellationTokenSource _cancellationToken;
    private readonly ITaskFactory _taskFactory;
    private readonly IDispatcherProvider _dispatcherProvider;

    public NotificationItem(ITaskFactory taskFactory, IDispatcherProvider dispatcherProvider, INotificationService notificationService, string notificationMessage, NotificationLevel notificationLevel, bool persist = false, bool closeOnSettingsPageOpen = false)
    {
        Message = notificationMessage;
        NotificationLevel = notificationLevel;
        CloseOnSettingsPageOpen = closeOnSettingsPageOpen;
        Persist = persist;
        _notificationService = notificationService;
        _cancellationToken = new CancellationTokenSource();
        _taskFactory = taskFactory;
        _dispatcherProvider = dispatcherProvider;

        // Removes the item passed as the parameter, which need not be this instance.
        RemoveItemCommand = new DelegateCommand<NotificationItem>(n =>
        {
            n.RemoveItem();
        });    
    }

    public string Message { get; }

    public bool CloseOnSettingsPageOpen { get; }

    public NotificationLevel NotificationLevel { get; }

    public bool Persist { get; set; }

    public ICommand RemoveItemCommand { get; }

    public void PushNotification(bool comparePrevious, TimeSpan? delay = null)
    {
        if (!comparePrevious)
        {
            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(async () =>
            {
                await HandleNotificationMessage(delay);
            }));
        }
        else
        {
            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(async () =>
            {
                // Compares against the newest pending item when any exist, since that is the item
                // queued just before this one. Otherwise it compares against the newest displayed
                // item.
                var previousItem = _notificationService.PendingNotificationItems.Any() ? _notificationService.PendingNotificationItems.LastOrDefault() : _notificationService.NotificationItemList.LastOrDefault();

                if (previousItem != null)
                {
                    if (previousItem.Message == Message && previousItem.NotificationLevel == NotificationLevel)
                    {
                        return;
                    }
                }      

                await HandleNotificationMessage(delay);
            }));
        }
    }

    protected async Task HandleNotificationMessage(TimeSpan? delay = null)
    {
        // When exactly three items are displayed, this one joins the pending list. NotifyNext
        // later pushes it again with comparePrevious false.
        if (_notificationService.NotificationItemList.Count == 3)
        {
            _notificationService.PendingNotificationItems.Add(this);
        }
        else
        {
            _notificationService.NotificationItemList.Add(this);

            try
            {
                if (Persist)
                {
                    // A -1 ms delay means no timeout under Task.Delay's rules, so a persistent
                    // item stays until its token is cancelled.
                    await _taskFactory.Delay(TimeSpan.FromMilliseconds(-1), _cancellationToken.Token);

                    if (_cancellationToken.IsCancellationRequested)
                    {
                        _notificationService.NotificationItemList.Remove(this);
                        _notificationService.NotifyNext();
                    }
                }
                else
                {
                    // Non-persistent items default to three seconds.
                    delay ??= TimeSpan.FromSeconds(3);
                    await _taskFactory.Delay(delay.Value, _cancellationToken.Token);
                    
                    // Skips removal when RemoveItem has already cancelled and removed the item, so
                    // NotifyNext is not called twice for one slot.
                    if (!_cancellationToken.IsCancellationRequested)
                    {
                        _notificationService.NotificationItemList.Remove(this);
                        _notificationService.NotifyNext();
                    }
                }
            }
            catch (TaskCanceledException)
            {
            }
        }
    }

    public void RemoveItem()
    {
        _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
        {
            // The Contains check makes a repeated RemoveItem, or removing an item that is still
            // pending, do nothing.
            if (_notificationService.NotificationItemList.Contains(this))
            {
                _cancellationToken.Cancel();
                _notificationService.NotificationItemList.Remove(this);
                _notificationService.NotifyNext();
            }
        }));
    }
}
