/*
 * Shows and removes Windows toast notifications for incoming calls, dial-tone calls, general
 * notifications and the scheduled log-off warning, and routes toast button clicks back to call
 * buttons, the speed-dial extension manager or the log-off scheduler. The constructor subscribes
 * handlers to aggregator events on the UI thread. Each handler builds toast content, tags it with
 * a sanitized id and passes it to ShowToast, which records it in _toasts so that later close
 * events can find it by tag and hide it. Clicks arrive through OnToastActivated, which parses the
 * arguments and runs the action on the dispatcher. Listener-only notifications pass through a
 * one-second throttle, and OnLogoff uninstalls the notifier and disposes that throttle subject.
 */
using DrameNix.Common;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.Models;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Events;
using DrameNix.Common.Theme;
using DrameNix.Common.Theme.Services;
using DrameNix.Common.Utils;
using DrameNix.Common.ViewModels;
using DrameNix.Contracts;
using C9Theme;
using QuabeVia.Components.DialBoard.Button;
using QuabeVia.Components.ExtensionAppearances;
using QuabeVia.Components.IncomingCall.Models;
using Microsoft.Toolkit.Uwp.Notifications;
using NLog;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.UI.Notifications;
using MineTra.Contracts;
using DalbeDex.Common.Events;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Concurrency;
using System.Reactive;
using System.Reactive.Disposables;
using C9Logging.Contracts;

namespace QuabeVia.Components.ToastNotifications
{
	public class ToastNotificationsManager : IToastNotificationsManager
	{
		private readonly ToastNotifierCompat _toastNotifier = ToastNotificationManagerCompat.CreateToastNotifier();
		/// <summary>
		/// Holds every toast shown through ShowToast until RemoveToast or
		/// OnCloseAllIncomingBalloons drops it; Hide needs the same instance that was shown, so
		/// this list is the only way to close a toast by tag.
		/// </summary>
		private readonly List<ToastNotification> _toasts = new List<ToastNotification>();
		private readonly ILogService _logService;
		/// <summary>
		/// Stays empty when there is no entry assembly, and Path.Combine then yields just the file
		/// name, which GetFullPath resolves against the current directory.
		/// </summary>
		private readonly string _iconFolder = string.Empty;
		private readonly IShellViewModel _shellViewModel;
		private readonly IShellVisibilityService _shellVisibilityService;
		private readonly ISpeedDialExtensionManagerFactory _speedDialExtensionManager;
		private readonly IButtonStore _buttonStore;
		private readonly ILogOffScheduler _logOffScheduler;
		private readonly IDispatcherProvider _dispatcherProvider;
		private readonly IEventAggregator _eventAggregator;
		/// <summary>
		/// True from the moment the log-off toast is shown until its Dismissed event fires; while
		/// true, new log-off events update the visible toast's bound text instead of showing
		/// another toast.
		/// </summary>
		private bool _logoffToastVisible;
		private Subject<NotificationToastData> _bb24ListenerOnlyNotification;

		public ToastNotificationsManager(
			ILogService logService,
			IShellViewModel shellViewModel,
			IEventAggregator eventAggregator,
			IShellVisibilityService shellVisibilityService,
			ISpeedDialExtensionManagerFactory speedDialExtensionManager,
			IButtonStore buttonStore,
			ILogOffScheduler logOffScheduler,
			IDispatcherProvider dispatcherProvider)
		{
			_logService = logService;
			_shellViewModel = shellViewModel;
			_shellVisibilityService = shellVisibilityService;
			_speedDialExtensionManager = speedDialExtensionManager;
			_buttonStore = buttonStore;
			_logOffScheduler = logOffScheduler;
			_dispatcherProvider = dispatcherProvider;
			_eventAggregator = eventAggregator;
			// Clears any toasts this app left in the notification history, so the on-screen state
			// starts out matching the empty _toasts list.
			ToastNotificationManagerCompat.History.Clear();
			// The activation handler moves each action onto the dispatcher itself rather than
			// relying on the thread this event is raised on.
			ToastNotificationManagerCompat.OnActivated += OnToastActivated;

			// Regular and ignorable incoming calls share one handler, which chooses the toast
			// layout from the call type.
			_eventAggregator.GetEvent<DrameNix.Common.Events.IncomingCall>().Subscribe(OnIncomingCall, ThreadOption.UIThread);
			_eventAggregator.GetEvent<IgnorableIncomingCall>().Subscribe(OnIncomingCall, ThreadOption.UIThread);
			_eventAggregator.GetEvent<DtIncomingCall>().Subscribe(OnIncomingDialToneCall, ThreadOption.UIThread);
			_eventAggregator.GetEvent<IncomingCallCloseToast>().Subscribe(OnCloseBalloon, ThreadOption.UIThread);
			_eventAggregator.GetEvent<NotificationToastEvent>().Subscribe(OnNotificationToastEvent, ThreadOption.UIThread);
			_eventAggregator.GetEvent<DialToneCloseBalloon>().Subscribe(OnDialToneCloseBalloon, ThreadOption.UIThread);
			_eventAggregator.GetEvent<IncomingCloseAllBalloons>().Subscribe(OnCloseAllIncomingBalloons, ThreadOption.UIThread);
			_eventAggregator.GetEvent<LogOffScheduleBalloonNotificationEvent>().Subscribe(OnLogOffScheduleNotificationEvent,
				ThreadOption.UIThread);
			_eventAggregator.GetEvent<LogOffScheduleCloseBalloonEvent>()
				.Subscribe(OnLogOffScheduleCloseBalloon, ThreadOption.UIThread);


			_bb24ListenerOnlyNotification = new Subject<NotificationToastData>();

			// Throttle emits a value only after 1000 ms pass with no newer one, so a burst
			// collapses to its last item. For example, events at 0, 300 and 600 ms produce a
			// single toast with the third event's data at about 1600 ms. The value arrives on a
			// scheduler thread, so it is marshalled back to the dispatcher.
			_bb24ListenerOnlyNotification
				.Throttle(TimeSpan.FromMilliseconds(1000))
				.Subscribe(e =>
				{
					_dispatcherProvider.Dispatcher.BeginInvoke((Action)(() => OnNotificationToastEvent(e)));
				});

			_eventAggregator.GetEvent<BB24ListenerOnlyToastEvent>()
				.Subscribe(e =>
				{
					// After OnLogoff disposes the subject, OnNext would throw
					// ObjectDisposedException, so events that arrive later are dropped.
					if (!_bb24ListenerOnlyNotification.IsDisposed)
						_bb24ListenerOnlyNotification.OnNext(e);
				}, ThreadOption.UIThread);

			System.Reflection.Assembly asm = System.Reflection.Assembly.GetEntryAssembly();
			if (asm != null)
			{
				_iconFolder = System.IO.Path.GetDirectoryName(asm.Location);
			}
		}

		/// <summary>
		/// Uninstall removes this app's toasts and its notification registration, and disposing the
		/// subject stops any pending throttled notification.
		/// </summary>
		public void OnLogoff()
		{
			ToastNotificationManagerCompat.Uninstall();
			_bb24ListenerOnlyNotification.Dispose();
		}

		private Uri GetToastIcon(string iconName)
		{
			// For example, the icon name "Ringdown" becomes ToastIcon_Ringdown.png inside
			// _iconFolder. A missing file returns null, and callers then skip the logo override.
			string iconFileName = $"ToastIcon_{iconName}.png";
			var filePath = System.IO.Path.GetFullPath(System.IO.Path.Combine(_iconFolder, iconFileName));
			if (!System.IO.File.Exists(filePath))
			{
				_logService.Warn($"Toast icon file {filePath} does not exist");
				return null;
			}
			return new Uri(filePath);
		}

		private void IgnoreCall(string c9Ref)
		{
			// If no button has the reference, or the button is not IIgnorable, the result is null
			// and nothing is ignored.
			var button =
				(ButtonViewModel)_buttonStore.Buttons.FirstOrDefault(item => ((IIdSpecific)item).C9RefNum == c9Ref) as IIgnorable;

			button?.IgnoreCallFromPopup(c9Ref);
		}

		private void AcceptCall(string c9Ref)
		{
			var button = (ButtonViewModel)_buttonStore.Buttons.FirstOrDefault(item => ((IIdSpecific)item).C9RefNum == c9Ref);

			// Intercom buttons are answered in play-and-record mode and ringdown buttons are
			// force-answered. Any other button type, or a missing one, is left untouched.
			if (button is IIntercomViewModel intercomButton)
			{
				intercomButton.Invoke(IntercomInvokeMode.AnswerPlayAndRecord);
				return;
			}
			(button as IRingDownViewModel)?.Invoke(RingDownInvokeMode.ForceAnswer);
		}

		private void OnToastActivated(ToastNotificationActivatedEventArgsCompat e)
		{
			// Button clicks carry an "action" key. A click on the toast body carries none, so that
			// path only calls LaunchTrader.
			var toastArgs = ToastArguments.Parse(e.Argument);
			var action = toastArgs.FirstOrDefault(a => a.Key == "action").Value;

			if (action == null)
			{
				_dispatcherProvider.Dispatcher.BeginInvoke((Action)(() => _shellVisibilityService.LaunchTrader()));
				return;
			}

			// An action string that does not parse becomes default(ToastAction) and goes through
			// the same switch.
			ToastAction toastAction = Enum.TryParse(action, out ToastAction parsed) ? parsed : default;

			_dispatcherProvider.Dispatcher.BeginInvoke((Action)(() =>
			{
			switch (toastAction)
			{
				case ToastAction.AcceptCall: AcceptCall(toastArgs["callId"]);
					break;
				case ToastAction.IgnoreCall: IgnoreCall(toastArgs["callId"]);
					break;
				case ToastAction.AcceptDialTone: _speedDialExtensionManager.AcceptCallAsync(toastArgs["callId"]);
					break;
				case ToastAction.SilenceDialTone: _speedDialExtensionManager.SilenceCall(toastArgs["callId"]);
					break;
				case ToastAction.LogOffAccept: _logOffScheduler.OnNotificationBalloonClosing(LogOffBalloonCloseAction.Accept);
					break;
				case ToastAction.LogOffExtend: _logOffScheduler.OnNotificationBalloonClosing(LogOffBalloonCloseAction.Extend60);
					break;
				default:
					_logService.Warn($"Unknown toast action {action}");
					break;
			}
			}));
		}

		private static ToastContentBuilder PlainToastContent(string title, IncomingCallInfo incomingCallInfo) =>
				new ToastContentBuilder()
				.SetToastScenario(ToastScenario.Default)
				.AddArgument("callId", incomingCallInfo.CallId)
				.AddText(title)
				.AddText($"Button: {incomingCallInfo.Label}\nCaller: {incomingCallInfo.Content}");

		/// <summary>
		/// The Reminder scenario keeps the toast on screen until the user acts on it. The third
		/// text line shows the short local time at which the toast was built.
		/// </summary>
		private static ToastContentBuilder IgnorableToastContent(string title, IncomingCallInfo incomingCallInfo) =>
				new ToastContentBuilder()
				.SetToastScenario(ToastScenario.Reminder)
				.AddText(title)
				.AddText($"Button: {incomingCallInfo.Label}\nCaller: {incomingCallInfo.Content}")
				.AddText(DateTime.Now.ToString(System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern))
				.AddButton(new ToastButton()
					.SetContent("Ignore")
					.AddArgument("action", ToastAction.IgnoreCall))
				.AddButton(new ToastButton()
					.SetContent("Answer")
					.AddArgument("action", ToastAction.AcceptCall));

		/// <summary>
		/// Same as the ignorable layout but with only an Answer button; used for ringdowns.
		/// </summary>
		private static ToastContentBuilder AnswerableToastContent(string title, IncomingCallInfo incomingCallInfo) =>
				new ToastContentBuilder()
				.SetToastScenario(ToastScenario.Reminder)
				.AddText(title)
				.AddText($"Button: {incomingCallInfo.Label}\nCaller: {incomingCallInfo.Content}")
				.AddText(DateTime.Now.ToString(System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern))
				.AddButton(new ToastButton()
					.SetContent("Answer")
					.AddArgument("action", ToastAction.AcceptCall));

		// ToastNotification.Tag does not support IDs longer than 16 chars.
		// This function just replaces tags over 16 chars with a shortened ID.
		private static string SanitizeTag(string originalTag)
		{
			// "logoff-schedule" is 15 characters, so it is returned unchanged. Longer ids become
			// the first 16 Base64 characters of their SHA-256 hash. Because the hash is
			// deterministic, RemoveToast recomputes the same tag from the raw id.
			if (originalTag.Length <= 16) return originalTag;
			using (var hasher = System.Security.Cryptography.SHA256.Create())
			{
				var hash = hasher.ComputeHash(System.Text.Encoding.UTF8.GetBytes(originalTag));
				return Convert.ToBase64String(hash).Substring(0, 16);
			}
		}

		private ToastNotification CreateIncomingCallToast(ToastContentBuilder toastContentBuilder, string callId, string iconName)
		{
			// The call id travels in the toast arguments, where OnToastActivated reads it back as
			// "callId". The raw id is also used as the tag, so close events can locate the toast.
			toastContentBuilder.AddArgument("callId", callId);
			return CreateNotificationToast(toastContentBuilder, callId, iconName);
		}

		private ToastNotification CreateNotificationToast(ToastContentBuilder toastContentBuilder, string tag, string iconName)
		{
			// Every toast built through this path is silent. The log-off toast is built separately
			// and sets no audio.
			toastContentBuilder.AddAudio(new ToastAudio() { Silent = true });
			var icon = GetToastIcon(iconName);
			if (icon != null)
			{
				toastContentBuilder.AddAppLogoOverride(icon);
			}
			return new ToastNotification(toastContentBuilder.GetXml())
			{
				Tag = SanitizeTag(tag)
			};
		}

		private void OnIncomingCall(IncomingCallInfo incomingCallInfo)
		{
			// Each call's PopUpEnabled flag is passed to the shell's check, and when the check
			// fails no toast appears.
			if (!_shellViewModel.ShellVisibilityService.CanDisplayNotificationBalloon(incomingCallInfo.PopUpEnabled))
				return;

			ToastContentBuilder toastContent = null;
			switch (incomingCallInfo.CallType)
			{
				case CallType.Shoutdown:
					toastContent = PlainToastContent("Incoming Shoutdown", incomingCallInfo);
					break;
				case CallType.Hoot:
					toastContent = PlainToastContent("Incoming Hoot", incomingCallInfo);
					break;
				case CallType.Intercom:
					toastContent = incomingCallInfo.IsActionable
							? IgnorableToastContent("Incoming Intercom", incomingCallInfo)
							: PlainToastContent("Auto-Answered Intercom", incomingCallInfo);
					break;
				case CallType.Ringdown:
					toastContent = AnswerableToastContent("Incoming Ringdown", incomingCallInfo);
					break;
				default:
					_logService.Warn($"Unknown call type for toast notifier: {incomingCallInfo.CallType}");
					break;
			}

			// Only the default branch leaves the content null, so unknown call types are logged
			// and never shown.
			if (toastContent == null) return;
			// The call type name selects the icon file, for example Hoot gives ToastIcon_Hoot.png.
			var toast = CreateIncomingCallToast(toastContent, incomingCallInfo.CallId, incomingCallInfo.CallType.ToString());
			ShowToast(toast);
		}

		private void OnIncomingDialToneCall(DialToneIncomingCallInfo dialToneCallInfo)
		{
			if (!_shellViewModel.ShellVisibilityService.CanDisplayNotificationBalloon(dialToneCallInfo.PopUpEnabled))
				return;

			var toastContent =
					new ToastContentBuilder()
					.SetToastScenario(ToastScenario.Reminder)
					.AddText("Incoming Call")
					.AddText($"{dialToneCallInfo.ExtensionText}\n{dialToneCallInfo.CallerText}\n{dialToneCallInfo.NumberText}")
					.AddText(DateTime.Now.ToString(System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern))
					.AddButton(new ToastButton()
						.SetContent("Silence")
						.AddArgument("action", ToastAction.SilenceDialTone))
					.AddButton(new ToastButton()
						.SetContent("Answer")
						.AddArgument("action", ToastAction.AcceptDialTone));

			// Dial-tone toasts use the DialTone icon, and their buttons route to the speed-dial
			// extension manager instead of the button store.
			var toast = CreateIncomingCallToast(toastContent, dialToneCallInfo.CallId, CallType.DialTone.ToString());
			ShowToast(toast);
		}

		private void OnLogOffScheduleNotificationEvent(LogOffScheduleBalloonNotificationEventInfo logOffEventInfo)
		{
			// The header and body are bound values rather than fixed text, so the same keys can
			// later be replaced through Update without rebuilding the toast.
			var data = new NotificationData()
			{
				Values =
				{
					["header"] = logOffEventInfo.HeaderText,
					["body"] = logOffEventInfo.BodyText
				}
			};

			if (_logoffToastVisible)
			{
				// Updates the toast already on screen under the same tag; no new toast is created
				// and _toasts is unchanged.
				_toastNotifier.Update(data, "logoff-schedule");
				return;
			}

			var toastContent = new ToastContent()
			{
				Scenario = ToastScenario.Reminder,
				Visual = new ToastVisual()
				{
					BindingGeneric = new ToastBindingGeneric()
					{
						Children =
					{
						new AdaptiveText()
						{
							Text = new BindableString("header")
						},
						new AdaptiveText()
						{
							Text = new BindableString("body")
						}
					}
					}
				},
				Actions = new ToastActionsCustom()
				{
					Buttons =
					{
						new ToastButton("OK", $"action={ToastAction.LogOffAccept}"),
						new ToastButton("Extend 60 Mins", $"action={ToastAction.LogOffExtend}"),
					}
				}
			};

			var icon = GetToastIcon("Logoff");
			if (icon != null)
			{
				toastContent.Visual.BindingGeneric.AppLogoOverride = new ToastGenericAppLogo()
				{
					Source = icon.ToString(),
				};
			}

			var toast = new ToastNotification(toastContent.GetXml())
			{
				Tag = SanitizeTag("logoff-schedule"),
				Data = data,
			};

			// Any dismissal clears the visible flag, but only a user cancel is reported to the
			// scheduler. Timeouts and hides by the app just reset the flag.
			toast.Dismissed += (ToastNotification sender, ToastDismissedEventArgs args) =>
			{
				_logoffToastVisible = false;
				if (args.Reason == ToastDismissalReason.UserCanceled)
				{
					_logOffScheduler.OnNotificationBalloonClosing(LogOffBalloonCloseAction.UserCancelled);
				}
			};

			// The flag is set before showing, so a log-off event handled right after this one
			// takes the update path.
			_logoffToastVisible = true;
			ShowToast(toast);
		}

		private void OnNotificationToastEvent(NotificationToastData notification)
		{
			// Passing true means only the shell's own condition decides whether general
			// notifications appear.
			if (!_shellViewModel.ShellVisibilityService.CanDisplayNotificationBalloon(true))
				return;

			var toastContent =
					new ToastContentBuilder()
					.SetToastScenario(ToastScenario.Default)
					.AddText(notification.Title)
					.AddText(notification.Detail);

			// The caller's tag identifies the toast, and every general notification uses the
			// RedErrorTopRight icon.
			var toast = CreateNotificationToast(toastContent, notification.Tag, "RedErrorTopRight");

			ShowToast(toast);
		}

		private void OnDialToneCloseBalloon(string callId)
		{
			RemoveToast(callId);
		}

		private void OnCloseBalloon(IncomingCallCloseToastInfo incomingCallCloseToastInfo)
		{
			RemoveToast(incomingCallCloseToastInfo.CallId);
		}

		private void OnLogOffScheduleCloseBalloon()
		{
			RemoveToast("logoff-schedule");
		}

		private void RemoveToast(string originalTag)
		{
			// Stored tags were sanitized when created, so the raw id must go through the same
			// transformation before comparing.
			var tag = SanitizeTag(originalTag);
			// Only the latest match is hidden; an earlier toast with the same tag that was already
			// replaced in the Windows history stays in _toasts.
			var toast = _toasts.LastOrDefault(t => t.Tag.Equals(tag));

			if (toast != null)
			{
				_toastNotifier.Hide(toast);
				_toasts.Remove(toast);
			}
		}

		private void ShowToast(ToastNotification toast)
		{
			// A disabled setting is only logged. The toast is still passed to Show and recorded,
			// so later removal by tag keeps working.
			var setting = _toastNotifier.Setting;
			if (setting != NotificationSetting.Enabled)
			{
				_logService.Warn($"Toast notification for {toast.Tag} may not be shown because notification setting is {setting}");
			}
			_toastNotifier.Show(toast);
			_toasts.Add(toast);
		}

		private void OnCloseAllIncomingBalloons()
		{
			// The log-off warning is exempt, so closing all incoming-call toasts leaves it on
			// screen and in the list.
			string[] exempt = { SanitizeTag("logoff-schedule") };

			// Hides the non-exempt toasts first and then removes the same set from the list,
			// keeping the list and the screen in step.
			_toasts.Where(t => !exempt.Contains(t.Tag)).ForEach(t => _toastNotifier.Hide(t));
			_toasts.RemoveAll(t => !exempt.Contains(t.Tag));
		}
	}
}
