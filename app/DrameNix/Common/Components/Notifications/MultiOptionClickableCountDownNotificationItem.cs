/*
 * Shows a banner with an action button and a close button, each wrapping a caller-supplied action
 * so the banner removes itself once that action has run. The countdown is optional and only stored
 * here; nothing in this class decrements it.
 */
using System;
using System.Windows.Input;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DispatcherProvider;
using Prism.Commands;

namespace DrameNix.Common.Components.Notifications;

/// <summary>
/// Countdown banner; CountDown raises change notifications so the view can show each tick.
/// </summary>
public class MultiOptionClickableCountDownNotificationItem : NotificationItem, IMultiOptionClickableCountDownNotificationItem
{
    /// <summary>
    /// Stays null when the caller passes no countdown.
    /// </summary>
    private int? _countDown;

    public MultiOptionClickableCountDownNotificationItem(string title, string optionText, Action optionCommand, Action closeCommand,
        ITaskFactory taskFactory, IDispatcherProvider dispatcherProvider, INotificationService notificationService, NotificationLevel notificationLevel,
        int? countDown = null, string closeText = null, bool persist = false, bool closeOnSettingsPageOpen = false)
        : base(taskFactory, dispatcherProvider, notificationService, title, notificationLevel, persist, closeOnSettingsPageOpen)
    {
        Title = title;
        OptionText = optionText;
        CloseText = closeText;
        // Goes through the setter, so the first value also passes through SetProperty.
        CountDown = countDown;
        // The caller's action runs before RemoveItem, so if it throws, the item stays on screen.
        OptionCommand = new DelegateCommand(() =>
        {
            optionCommand();
            RemoveItem();
        });
        CloseCommand = new DelegateCommand(() =>
        {
            closeCommand();
            RemoveItem();
        });
    }

    public string Title { get; }
    public string OptionText { get; }
    public string CloseText { get; }
    public ICommand OptionCommand { get; }
    public ICommand CloseCommand { get; }
    public int? CountDown
    {
        get { return _countDown; }
        set { SetProperty(ref _countDown, value); }
    }
}
