/*
 * A notification whose text is split into segments, with two commands. One runs the caller's click
 * action and the other the optional close action; each logs a KPI event and then removes the item
 * from the displayed list. The base message joins all five segments with single spaces.
 */
using System;
using System.Windows.Input;
using C9Logging.Contracts;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DispatcherProvider;
using Prism.Commands;

namespace DrameNix.Common.Components.Notifications;

public class ClickableNotificationItem : NotificationItem, IClickableNotificationItem
{
    readonly ILogService _logService = LogService.Instance;
    public ClickableNotificationItem(string headStart, string headHighlight, string headEnd, string headLink, string tail, Action click,
        ITaskFactory taskFactory, IDispatcherProvider dispatcherProvider, INotificationService notificationService, NotificationLevel notificationLevel,
        bool persist = false, bool closeOnSettingsPageOpen = false, Action close = null)
        : base(taskFactory, dispatcherProvider, notificationService,
            string.Concat(headStart, " ", headHighlight, " ", headEnd, " ", headLink, " ", tail),
        notificationLevel, persist, closeOnSettingsPageOpen)
    {
        HeadStart = headStart;
        HeadLink = headLink;
        HeadHighlight = headHighlight;
        HeadEnd = headEnd;
        Tail = tail;
        ClickCommand = new DelegateCommand(() =>
        {
            _logService.Kpi("Notification CTA button clicked. Button: " + headLink);

            // The click action runs before removal. If it throws, RemoveItem is not reached.
            click();
            RemoveItem();
        });
        CloseCommand = new DelegateCommand(() =>
        {
            _logService.Kpi("Notification banner closed.");
            // close may be null; removal happens either way.
            close?.Invoke();
            RemoveItem();
        });
    }

    public string HeadStart { get; }

    public string HeadHighlight { get; }

    public string HeadEnd { get; }

    public string HeadLink { get; }

    public string Tail { get; }

    public ICommand ClickCommand { get; }

    public ICommand CloseCommand { get; }
}
