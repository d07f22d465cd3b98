/*
 * Shows Windows desktop toasts for incoming calls, dial-tone calls, general notifications and a
 * logoff schedule warning, and sends clicks on their buttons back to call buttons, the speed-dial
 * extension manager or the logoff scheduler. The constructor subscribes handlers to event
 * aggregator events. Each show handler builds toast content, CreateNotificationToast adds silent
 * audio, an icon and a tag, and ShowToast shows the toast and records it in _toasts so close
 * events can hide it by tag later. The ToastNotifier property creates the notifier on demand and
 * drops it when it stops responding. OnLogoff uninstalls the notifier and stops the throttled BB24
 * path.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Security.Cryptography;
using System.Text;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Events;
using QuabeVia.Components.DialBoard.Button;
using QuabeVia.Components.ExtensionAppearances;
using JetBrains.Annotations;
using Microsoft.Toolkit.Uwp.Notifications;
using Windows.UI.Notifications;
using Prism.Events;
using ConcurrentCollectionExtensions = DrameNix.Common.Concurrency.CollectionExtensions;
using LogOffBalloonCloseAction = DrameNix.Common.Components.Core.LogOffBalloonCloseAction;
using NuGetCollectionExtensions = DrameNix.Common.Extensions.CollectionExtensions;

namespace QuabeVia.Components.ToastNotifications {
    public class ToastNotificationsManager: IToastNotificationsManager {
        private readonly ILogService _logService;
        private readonly IShellViewModel _shellViewModel;
        private readonly IShellVisibilityService _shellVisibilityService;
        private readonly ISpeedDialExtensionManagerFactory _speedDialExtensionManager;
        private readonly IButtonStore _buttonStore;
        private readonly ILogOffScheduler _logOffScheduler;
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly INotificationService _notificationService;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Null until InitToastNotifier succeeds, and set back to null by UninstallToastNotifier;
        /// other code reads it through ToastNotifier so a dead notifier is replaced.
        /// </summary>
        private ToastNotifierCompat? _toastNotifier;
        /// <summary>
        /// True after a logoff toast is shown while a notifier exists, and cleared when that toast
        /// is dismissed; while true, new schedule events update the shown toast's bound text
        /// instead of building another toast.
        /// </summary>
        private bool _logoffToastVisible;
        private const string ToastNotifierNotAvailableMessage =
            "Desktop notifications are currently unavailable. Reach out to support for assistance.";
        /// <summary>
        /// Each read probes the current notifier and tries to create a new one if it is missing or
        /// broken, so the result can be null and callers use ?. on it. Every failed creation
        /// publishes the unavailable message again, so a method that reads this several times can
        /// try creation several times.
        /// </summary>
        private ToastNotifierCompat? ToastNotifier {
            get {
                if (!IsToastNotifierRunning() && !InitToastNotifier()) {
                    UninstallToastNotifier();
                }

                return _toastNotifier;
            }
        }

        /// <summary>
        /// Every toast passed to ShowToast, in show order; entries leave only through RemoveToast
        /// and OnCloseAllIncomingBalloons.
        /// </summary>
        private readonly List<ToastNotification> _toasts = [];
        private readonly Subject<NotificationToastData> _bb24ListenerOnlyNotification;
        /// <summary>
        /// Stays empty when the assembly location is unknown, and Path.GetFullPath then resolves
        /// icon paths against the current directory.
        /// </summary>
        private readonly string _iconFolder = string.Empty;

        /// <summary>
        /// Limits the warning log to the first failed creation; the user-facing error is still
        /// published on each failure.
        /// </summary>
        private bool _toastNotifierFailedOnce;

        public ToastNotificationsManager(
            ILogService logService,
            IShellViewModel shellViewModel,
            IEventAggregator eventAggregator,
            IShellVisibilityService shellVisibilityService,
            ISpeedDialExtensionManagerFactory speedDialExtensionManager,
            IButtonStore buttonStore,
            ILogOffScheduler logOffScheduler,
            IDispatcherProvider dispatcherProvider,
            INotificationService notificationService,
            IAssemblyService assemblyService) {
            _logService = logService;
            _shellViewModel = shellViewModel;
            _shellVisibilityService = shellVisibilityService;
            _speedDialExtensionManager = speedDialExtensionManager;
            _buttonStore = buttonStore;
            _logOffScheduler = logOffScheduler;
            _dispatcherProvider = dispatcherProvider;
            _notificationService = notificationService;
            _eventAggregator = eventAggregator;

            // Plain and ignorable incoming calls share one handler; the call type and IsActionable
            // on the info choose the layout. Show handlers run on background threads and close
            // handlers on the publisher thread, and both touch _toasts, which is why that list is
            // locked.
            eventAggregator.GetEvent<IncomingCall>()
                .Subscribe(
                    OnIncomingCall,
                    ThreadOption.BackgroundThread);
            eventAggregator.GetEvent<IgnorableIncomingCall>()
                .Subscribe(
                    OnIncomingCall,
                    ThreadOption.BackgroundThread);
            eventAggregator.GetEvent<DtIncomingCall>()
                .Subscribe(
                    OnIncomingDialToneCall,
                    ThreadOption.BackgroundThread);
            eventAggregator.GetEvent<NotificationToastEvent>()
                .Subscribe(
                    OnNotificationToastEvent,
                    ThreadOption.BackgroundThread);
            eventAggregator.GetEvent<IncomingCallCloseToast>()
                .Subscribe(
                    OnCloseBalloon,
                    ThreadOption.PublisherThread);
            eventAggregator.GetEvent<DialToneCloseBalloon>()
                .Subscribe(
                    OnDialToneCloseBalloon,
                    ThreadOption.PublisherThread);
            eventAggregator.GetEvent<IncomingCloseAllBalloons>()
                .Subscribe(
                    OnCloseAllIncomingBalloons,
                    ThreadOption.PublisherThread);
            eventAggregator.GetEvent<LogOffScheduleCloseBalloonEvent>()
                .Subscribe(
                    OnLogOffScheduleCloseBalloon,
                    ThreadOption.PublisherThread);
            eventAggregator.GetEvent<LogOffScheduleBalloonNotificationEvent>()
                .Subscribe(
                    OnLogOffScheduleNotificationEvent,
                    ThreadOption.PublisherThread);
            _bb24ListenerOnlyNotification = new Subject<NotificationToastData>();
            // Throttle lets an event through only after a second without newer events, so events
            // at 0, 400 and 900 ms give one toast for the 900 ms event at about 1900 ms; the
            // result is shown on the dispatcher.
            _bb24ListenerOnlyNotification.Throttle(TimeSpan.FromMilliseconds(1000))
                .Subscribe(e => {
                    _dispatcherProvider.Dispatcher.BeginInvoke(() => {
                        OnNotificationToastEvent(e);
                    });
                });
            eventAggregator.GetEvent<BB24ListenerOnlyToastEvent>()
                .Subscribe(
                    e => {
                        // Events arriving after OnLogoff disposed the subject are dropped here,
                        // because OnNext on a disposed Subject throws.
                        if (!_bb24ListenerOnlyNotification.IsDisposed)
                            _bb24ListenerOnlyNotification.OnNext(e);
                    },
                    ThreadOption.BackgroundThread);

            var location = assemblyService.GetLocation();
            if (location != null) {
                _iconFolder = Path.GetDirectoryName(location) ?? string.Empty;
            }
        }

        /// <summary>
        /// Creates the notifier and clears toast history so toasts left from earlier runs
        /// disappear. The activation handler is removed before it is added, so repeated calls keep
        /// a single registration. On any exception the notifier is uninstalled, the unavailable
        /// message is published and false is returned.
        /// </summary>
        private bool InitToastNotifier() {
            try {
                _toastNotifier = ToastNotificationManagerCompat.CreateToastNotifier();
                ToastNotificationManagerCompat.History.Clear();
                ToastNotificationManagerCompat.OnActivated -= OnToastActivated;
                ToastNotificationManagerCompat.OnActivated += OnToastActivated;
            } catch (Exception e) {
                UninstallToastNotifier();
                _notificationService.Publish(
                    ToastNotifierNotAvailableMessage,
                    NotificationLevel.Error,
                    true,
                    true);
                if (!_toastNotifierFailedOnce) {
                    _logService.Warn(e);
                    _toastNotifierFailedOnce = true;
                }

                return false;
            }

            // After a successful creation, earlier unavailable messages are removed from the
            // pending and displayed notification lists, so recovery also clears the error shown
            // from a prior failure.
            _dispatcherProvider.Dispatcher.BeginInvoke(() => {
                _notificationService.PendingNotificationItems.RemoveAll(x => x.Message.Contains(ToastNotifierNotAvailableMessage));
                NuGetCollectionExtensions.RemoveAll(_notificationService.NotificationItemList, x => x.Message.Contains(ToastNotifierNotAvailableMessage));
            });
            return true;
        }

        /// <summary>
        /// Reading Setting works as a liveness probe: if it throws, the notifier counts as stopped,
        /// is uninstalled and false is returned. A null notifier returns false without throwing.
        /// </summary>
        private bool IsToastNotifierRunning() {
            try {
                var unused = _toastNotifier?.Setting;
                return _toastNotifier != null;
            } catch (Exception e) {
                UninstallToastNotifier();
                _logService.Warn(e, "Toast Notifier stopped running");
                return false;
            }
        }

        private void UninstallToastNotifier() {
            if (_toastNotifier == null) {
                return;
            }

            try {
                // The field is cleared before Uninstall, so even if Uninstall throws, the next
                // ToastNotifier read attempts a fresh creation.
                _toastNotifier = null;
                ToastNotificationManagerCompat.Uninstall();
            } catch (Exception e) {
                _logService.Warn(e);
            }
        }

        /// <summary>
        /// Disposing the subject stops throttled notifications after logoff. A BB24 event published
        /// after this point is dropped.
        /// </summary>
        public void OnLogoff() {
            _logService.Debug("ToastNotificationService: OnLogoff started.");
            UninstallToastNotifier();
            _bb24ListenerOnlyNotification.Dispose();
            _logService.Debug("ToastNotificationService: OnLogoff completed.");
        }

        [CanBeNull]
        private Uri? GetToastIcon(string iconName) {
            var relativeFilePath = $@"Assets\ToastIcon_{iconName}.png";
            var absoluteFilePath = Path.GetFullPath(Path.Combine(_iconFolder, relativeFilePath));
            if (!File.Exists(absoluteFilePath)) {
                _logService.Warn(@"Toast icon file " + absoluteFilePath +
                                 @" does not exist");
                return null;
            }

            return new Uri(absoluteFilePath);
        }

        /// <summary>
        /// Uses the first button whose C9RefNum equals the call id; nothing happens when no button
        /// matches or the match is not IIgnorable.
        /// </summary>
        private void IgnoreCall([NotNull] string c9Ref) {
            var button = _buttonStore.Buttons.FirstOrDefault(button => button.C9RefNum == c9Ref);
            if (button is not IIgnorable ignorable) {
                return;
            }

            ignorable.IgnoreCallFromPopup(c9Ref);
        }

        /// <summary>
        /// An intercom match is answered in Answer mode and a ring-down match in AutoAnswer mode;
        /// any other match, or no match, does nothing.
        /// </summary>
        private void AcceptCall([NotNull] string c9Ref) {
            var button = _buttonStore.Buttons.FirstOrDefault(button => button.C9RefNum == c9Ref);

            switch (button) {
                case C9CallTypes.Intercom.Contracts.IIntercomViewModel intercom:
                    intercom.Invoke(C9CallTypes.Intercom.Contracts.IntercomInvokeMode.Answer, InvokeSource.User);
                    break;
                case C9CallTypes.RingDown.Contracts.IRingDownViewModel ringDown:
                    ringDown.Invoke(C9CallTypes.RingDown.Contracts.RingDownInvokeMode.AutoAnswer, InvokeSource.User);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Clicks on a toast arrive here, and the work is posted to the dispatcher. A click with no
        /// action argument launches the main window, since every button built in this class carries
        /// an action.
        /// </summary>
        private void OnToastActivated(ToastNotificationActivatedEventArgsCompat e) {
            var args = ToastArguments.Parse(e.Argument);
            var action =
                args.FirstOrDefault(a => a.Key == "action")
                    .Value;
            if (action == null) {
                _dispatcherProvider.Dispatcher.BeginInvoke(() => {
                    _shellVisibilityService.LaunchTrader();
                });
                return;
            }

            // Action strings that do not parse fall into None and are only logged.
            if (!Enum.TryParse(action, out ToastAction parsedAction)) {
                parsedAction = ToastAction.None;
            }

            _dispatcherProvider.Dispatcher.BeginInvoke(() => {
                switch (parsedAction) {
                    // The callId read in the call cases comes from CreateIncomingCallToast, which
                    // adds it as a toast-level argument that the builder carries onto each button.
                    case ToastAction.AcceptCall:
                        AcceptCall(args["callId"]);
                        break;
                    case ToastAction.IgnoreCall:
                        IgnoreCall(args["callId"]);
                        break;
                    case ToastAction.AcceptDialTone:
                        _speedDialExtensionManager.AcceptCallAsync(args["callId"]);
                        break;
                    case ToastAction.SilenceDialTone:
                        _speedDialExtensionManager.SilenceCall(args["callId"]);
                        break;
                    // The two logoff buttons forward Ok or Extend to the scheduler; the argument
                    // strings they parse from are set on the buttons in
                    // OnLogOffScheduleNotificationEvent.
                    case ToastAction.LogOffAccept:
                        _logOffScheduler.OnNotificationBalloonClosing(LogOffBalloonCloseAction.Ok);
                        break;
                    case ToastAction.LogOffExtend:
                        _logOffScheduler.OnNotificationBalloonClosing(LogOffBalloonCloseAction.Extend);
                        break;
                    default:
                        _logService.Warn($@"Unknown toast action {action}");
                        break;
                }
            });
        }

        /// <summary>
        /// Default scenario with no buttons, used for shoutdown, hoot and auto-answered intercom,
        /// so clicking it can only launch the main window.
        /// </summary>
        private static ToastContentBuilder PlainToastContent(
            string title,
            [NotNull] IncomingCallInfo incomingCallInfo) {
            return new ToastContentBuilder()
                .SetToastScenario(ToastScenario.Default)
                .AddArgument("callId", incomingCallInfo.CallId)
                .AddText(title)
                .AddText($"Button: {incomingCallInfo.Label}\nCaller: {incomingCallInfo.Content}");
        }

        /// <summary>
        /// Uses the incoming-call scenario, adds the current time in the culture's short pattern,
        /// and offers Ignore and Answer buttons whose actions OnToastActivated maps to IgnoreCall
        /// and AcceptCall.
        /// </summary>
        private static ToastContentBuilder IgnorableToastContent(
            string title,
            [NotNull] IncomingCallInfo incomingCallInfo) {
            return new ToastContentBuilder()
                .SetToastScenario(ToastScenario.IncomingCall)
                .AddText(title)
                .AddText($"Button: {incomingCallInfo.Label}\nCaller: {incomingCallInfo.Content}")
                .AddText(DateTime.Now.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern))
                .AddButton(new ToastButton()
                           .SetContent("Ignore")
                           .AddArgument(
                               "action",
                               ToastAction.IgnoreCall))
                .AddButton(new ToastButton()
                           .SetContent("Answer")
                           .AddArgument(
                               "action",
                               ToastAction.AcceptCall));
        }

        /// <summary>
        /// Same layout as the ignorable toast, but only an Answer button, used for ring-down calls.
        /// </summary>
        private static ToastContentBuilder AnswerableToastContent(
            string title,
            [NotNull] IncomingCallInfo incomingCallInfo) {
            return new ToastContentBuilder()
                .SetToastScenario(ToastScenario.IncomingCall)
                .AddText(title)
                .AddText($"Button: {incomingCallInfo.Label}\nCaller: {incomingCallInfo.Content}")
                .AddText(DateTime.Now.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern))
                .AddButton(new ToastButton()
                           .SetContent("Answer")
                           .AddArgument(
                               "action",
                               ToastAction.AcceptCall));
        }

        /// <summary>
        /// Tags of 16 characters or fewer pass through unchanged; longer ones become the first 16
        /// Base64 characters of their SHA-256 hash, which is 44 characters long. The result depends
        /// only on the input, so show and remove compute the same tag; "logoff-schedule" has 15
        /// characters and stays as it is.
        /// </summary>
        private static string SanitizeTag(string originalTag) {
            if (originalTag.Length <= 16) return originalTag;
            using var sha256 = SHA256.Create();
            var bytes = sha256.ComputeHash(Encoding.UTF8.GetBytes(originalTag));
            return Convert.ToBase64String(bytes)[..16];
        }

        /// <summary>
        /// Uses the call id both as a toast argument and as the tag, so close events carrying the
        /// same id find the toast.
        /// </summary>
        private ToastNotification CreateIncomingCallToast(
            ToastContentBuilder toastContentBuilder,
            string                  callId,
            string                  iconName) {
            toastContentBuilder.AddArgument("callId", callId);
            return CreateNotificationToast(toastContentBuilder, callId, iconName);
        }

        private ToastNotification CreateNotificationToast(
            ToastContentBuilder toastContentBuilder,
            string                  tag,
            string                  iconName) {
            // Audio is always silent on these toasts; the logo override is added only when
            // GetToastIcon finds the file.
            toastContentBuilder.AddAudio(new ToastAudio { Silent = true });

            var iconUri = GetToastIcon(iconName);
            if (iconUri != null) {
                toastContentBuilder.AddAppLogoOverride(iconUri);
            }

            return new ToastNotification(toastContentBuilder.GetXml()) {
                Tag = SanitizeTag(tag),
            };
        }

        /// <summary>
        /// Nothing is shown when the shell refuses a balloon for this call's PopUpEnabled value. An
        /// actionable intercom gets Ignore and Answer buttons, a non-actionable one a plain
        /// auto-answered toast, and an unknown call type is logged with no toast.
        /// </summary>
        private void OnIncomingCall(IncomingCallInfo incomingCallInfo) {
            if (!_shellViewModel.ShellVisibilityService.CanDisplayNotificationBalloon(incomingCallInfo.PopUpEnabled)) {
                return;
            }

            ToastContentBuilder? toastContentBuilder = null;
            switch (incomingCallInfo.CallType) {
                case CallType.ShoutDown:
                    toastContentBuilder = PlainToastContent("Incoming Shoutdown", incomingCallInfo);
                    break;
                case CallType.Intercom:
                    toastContentBuilder = incomingCallInfo.IsActionable
                                              ? IgnorableToastContent("Incoming Intercom", incomingCallInfo)
                                              : PlainToastContent("Auto-Answered Intercom", incomingCallInfo);
                    break;
                case CallType.RingDown:
                    toastContentBuilder = AnswerableToastContent("Incoming Ringdown", incomingCallInfo);
                    break;
                case CallType.Hoot:
                    toastContentBuilder = PlainToastContent("Incoming Hoot", incomingCallInfo);
                    break;
                default:
                    _logService.Warn($@"Unknown call type for toast notifier: {incomingCallInfo.CallType}");
                    break;
            }

            if (toastContentBuilder == null) return;

            // The icon name is the call type name, so a ring-down call looks for
            // ToastIcon_RingDown.png.
            var toast = CreateIncomingCallToast(toastContentBuilder, incomingCallInfo.CallId, $"{incomingCallInfo.CallType.ToString()}");
            ShowToast(toast);
        }

        /// <summary>
        /// Shows extension, caller and number on separate lines with Silence and Answer buttons,
        /// which OnToastActivated passes to the speed-dial extension manager; the icon is the
        /// CloudDialTone one.
        /// </summary>
        private void OnIncomingDialToneCall(DialToneIncomingCallInfo dialToneCallInfo) {
            if (!_shellViewModel.ShellVisibilityService.CanDisplayNotificationBalloon(dialToneCallInfo.PopUpEnabled)) {
                return;
            }

            var toastContentBuilder = new ToastContentBuilder()
                                      .SetToastScenario(ToastScenario.IncomingCall)
                                      .AddText("Incoming Call")
                                      .AddText(
                                          $"{dialToneCallInfo.ExtensionText}\n{dialToneCallInfo.CallerText}\n{dialToneCallInfo.NumberText}")
                                      .AddText(DateTime.Now.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern))
                                      .AddButton(new ToastButton()
                                                 .SetContent("Silence")
                                                 .AddArgument(
                                                     "action",
                                                     ToastAction.SilenceDialTone))
                                      .AddButton(new ToastButton()
                                                 .SetContent("Answer")
                                                 .AddArgument(
                                                     "action",
                                                     ToastAction.AcceptDialTone));

            var toast = CreateIncomingCallToast(toastContentBuilder, dialToneCallInfo.CallId, CallType.CloudDialTone.ToString());
            ShowToast(toast);
        }

        private void OnLogOffScheduleNotificationEvent(LogOffScheduleBalloonNotificationEventInfo logOffEventInfo) {
            // The header and body go into bindable data, so a later event can change the text of
            // the shown toast without replacing it.
            var data = new NotificationData {
                Values = {
                    ["header"] = logOffEventInfo.HeaderText,
                    ["body"] = logOffEventInfo.BodyText,
                },
            };
            if (_logoffToastVisible) {
                // Update uses the raw tag, which matches the shown toast because SanitizeTag
                // leaves this 15-character tag unchanged.
                ToastNotifier?.Update(data, $@"logoff-schedule");
                return;
            }

#pragma warning disable IDE0017
            // Text fields bind to the "header" and "body" keys, and the button arguments use the
            // action=Name form that ToastArguments.Parse reads in OnToastActivated.
            var context = new ToastContent {
                Scenario = ToastScenario.IncomingCall,
                Visual = new ToastVisual {
                    BindingGeneric = new ToastBindingGeneric {
                        Children =
                        {
                            new AdaptiveText
                            {
                                Text = new BindableString("header"),
                            },
                            new AdaptiveText
                            {
                                Text = new BindableString("body"),
                            },
                        },
                    },
                },
                Actions = new ToastActionsCustom {
                    Buttons =
                    {
                        new ToastButton(
                            arguments: $@"action={ToastAction.LogOffAccept}",
                            content: "OK"),
                        new ToastButton(
                            arguments: $@"action={ToastAction.LogOffExtend}",
                            content: "Extend 60 Mins"),
                    },
                },
            };
            #pragma warning restore IDE0017

            var logoUri = GetToastIcon("Logoff");
            if (logoUri != null) {
                context.Visual.BindingGeneric.AppLogoOverride = new ToastGenericAppLogo {
                    Source = logoUri.ToString(),
                };
            }

            // Data supplies the first values for the bound text fields.
            var toast = new ToastNotification(context.GetXml()) {
                Tag = SanitizeTag("logoff-schedule"),
                Data = data,
            };

            // The Dismissed handler clears _logoffToastVisible and, on a user close, informs the
            // scheduler.
            toast.Dismissed += OnLogOffToastDismissed;

            // The flag is set only when a notifier is available, so if it is unavailable, later
            // schedule events build a new toast rather than trying Update.
            _logoffToastVisible = ToastNotifier != null;
            ShowToast(toast);
        }

        /// <summary>
        /// Also receives the throttled BB24 events on the dispatcher. The tag comes from the
        /// notification, so a second notification with the same tag is closed by the same
        /// RemoveToast call as the first.
        /// </summary>
        private void OnNotificationToastEvent(NotificationToastData notification) {
            if (!_shellViewModel.ShellVisibilityService.CanDisplayNotificationBalloon(true)) {
                return;
            }

            var toastContentBuilder =
                new ToastContentBuilder()
                    .SetToastScenario(ToastScenario.Default)
                    .AddText(notification.Title)
                    .AddText(notification.Detail);

            var toast = CreateNotificationToast(
                toastContentBuilder,
                notification.Tag,
                "RedErrorTopRight");

            ShowToast(toast);
        }

        /// <summary>
        /// Close handlers pass raw ids or tags; RemoveToast sanitizes them the same way they were
        /// sanitized on show.
        /// </summary>
        private void OnDialToneCloseBalloon(string callId) {
            RemoveToast(callId);
        }

        private void OnCloseBalloon(IncomingCallCloseToastInfo incomingCallCloseToastInfo) {
            RemoveToast(incomingCallCloseToastInfo.CallId);
        }

        private void OnLogOffScheduleCloseBalloon() {
            RemoveToast("logoff-schedule");
        }

        /// <summary>
        /// Only the latest toast with a matching tag is hidden and removed. If a tag was shown
        /// twice, the older entry stays in the list.
        /// </summary>
        private void RemoveToast(string originalTag) {
            var tag = SanitizeTag(originalTag);
            // _toasts is a plain List accessed from background and publisher threads, so every
            // access holds its lock.
            lock (_toasts) {
                var toasts = _toasts.LastOrDefault(t => t.Tag.Equals(tag));
                if (toasts != null) {
                    // The entry is removed from the list even when no notifier exists and nothing
                    // can be hidden.
                    ToastNotifier?.Hide(toasts);
                    _toasts.Remove(toasts);
                }
            }
        }

        /// <summary>
        /// A disabled notification setting is only logged, and Show is still attempted. The toast
        /// joins _toasts even when no notifier exists, so it stays listed until a matching close
        /// event removes it.
        /// </summary>
        private void ShowToast(ToastNotification toast) {
            if (ToastNotifier != null) {
                if (ToastNotifier.Setting != NotificationSetting.Enabled) {
                    _logService.Warn(
                        $@"Toast notification for {toast.Tag} may not be shown because notification setting is {
                            ToastNotifier.Setting}");
                }
            }

            ToastNotifier?.Show(toast);
            lock (_toasts) {
                _toasts.Add(toast);
            }
        }

        private void OnCloseAllIncomingBalloons() {
            // With no notifier the list is left untouched.
            if (ToastNotifier == null) return;
            // The logoff toast is exempt, so it stays visible and listed while all call and
            // notification toasts are hidden and removed.
            string[] exempt = [SanitizeTag("logoff-schedule")];
            lock (_toasts) {
                ConcurrentCollectionExtensions.ForEach(_toasts.Where(t => !exempt.Contains(t.Tag)), t => ToastNotifier?.Hide(t));
                _toasts.RemoveAll(t => !exempt.Contains(t.Tag));
            }
        }

        /// <summary>
        /// The flag is cleared for any dismissal reason, so the next schedule event builds a new
        /// toast. Only a user close is reported to the scheduler as Close; timeouts and hides by
        /// the app are not.
        /// </summary>
        private void OnLogOffToastDismissed(ToastNotification sender, ToastDismissedEventArgs args)
        {
            _logoffToastVisible = false;
            if (args.Reason == ToastDismissalReason.UserCanceled) {
                _logOffScheduler.OnNotificationBalloonClosing(LogOffBalloonCloseAction.Close);
            }
        }
    }
}
