/*
 * Handles digit entry for a new call on the dial pad: it plays local comfort and DTMF feedback
 * tones and places the call either when Send is pressed or when a digit timer runs out. Each
 * keystroke restarts one timer shared by the strategy instance, and when it fires it calls
 * SendCall as an unboxed call. SendCall copies the device and text, then validates and dials on
 * the dispatcher through InvokeNumber.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using QuabeVia.Components.ExtensionAppearances;
using C9Logging.Contracts;
using DrameNix.Common.CallWell;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.Components.Timers;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Models;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Contracts;

namespace QuabeVia.Components.CallWell
{
	public class NewCallModeStrategy : DrameNix.Common.CallWell.ICallWellDialPadButtonPadStrategy
	{
		private readonly ILogService _logService;
		private readonly ISpeedDialExtensionManagerFactory _speedDialExtensionManagerFactory;
		private readonly IUIClickModeService _uiClickModeService;
		private readonly ITaskFactory _taskFactory;
		private readonly IDispatcherProvider _dispatcherProvider;
		private readonly IUserPreferenceCacheService _userPreferenceCacheService;

		private readonly Dictionary<DrameNix.Common.CallWell.ICallWellDialPadButtonPad, bool> _updateFromPaste =
			new Dictionary<DrameNix.Common.CallWell.ICallWellDialPadButtonPad, bool>();

		/// <summary>
		/// One timer for the whole strategy, not per pad; stopping and nulling it is how every path
		/// cancels a pending auto-dial.
		/// </summary>
		private BasicTimer _timer;
		private readonly ISoundPlayer _soundPlayer;

		private readonly Regex _isPhoneNumberRegEx;

		public NewCallModeStrategy(ILogService logService,
			ISpeedDialExtensionManagerFactory speedDialExtensionManagerFactory,
			IUIClickModeService uiClickModeService,
			ITaskFactory taskFactory,
			IDispatcherProvider dispatcherProvider,
			IUserPreferenceCacheService userPreferenceCacheService,

			ISoundPlayer soundPlayer)
		{
			_logService = logService;
			_speedDialExtensionManagerFactory = speedDialExtensionManagerFactory;
			_uiClickModeService = uiClickModeService;
			_taskFactory = taskFactory;
			_dispatcherProvider = dispatcherProvider;
			_userPreferenceCacheService = userPreferenceCacheService;
			_soundPlayer = soundPlayer;

			// Matches exactly one digit, letting SendCall accept a one-character number only when
			// it is 0-9.
			_isPhoneNumberRegEx = new Regex("^(?:[0-9])$");
		}

		public void SendToneOnEntry(DrameNix.Common.CallWell.ICallWellDialPadButtonPad buttonPad, string previousString)
		{
			// Direct cast: a pad of any other type throws InvalidCastException here.
			var buttonPadimpl = (CallWellDialPadButtonPad) buttonPad;

			// Clearing the text cancels the auto-dial, and the comfort tone comes back only if
			// there was text before.
			if (buttonPad.TextBoxString == string.Empty)
			{
				if (_timer != null)
				{
					_timer.Stop();
					_timer = null;
				}

				if (previousString.Length > 0)
				{
					_soundPlayer.PlayDtComfortTone(buttonPadimpl.DialPadService.OpenPosition);
				}

				return;
			}

			_uiClickModeService.ChangeMode(UIClickMode.Normal);
			// The paste's text change only stops the comfort tone and clears the flag; no DTMF
			// plays and no timer starts, since OnPaste already stopped it.
			if (UpdateFromPaste(buttonPad))
			{
				_soundPlayer.StopDtComfortTone(buttonPadimpl.DialPadService.OpenPosition);
				_updateFromPaste[buttonPad] = false;
				return;
			}

			if (buttonPad.TextBoxString.Length > previousString.Length)
			{
				var dialPadStateItem = buttonPadimpl.DialPadService.DialPadItem as ICallWellDialToneDialPadItem;
				// The local DTMF tone plays unless the open pad is a dial tone item in Dynamic
				// state.
				if (dialPadStateItem == null || dialPadStateItem.DialPadState != DialPadMode.Dynamic)
				{
					var pressedKeyValue = CharacterToDualToneValue(buttonPad.TextBoxString.Last());
					_soundPlayer.PlayDtmfToneByGateway(buttonPadimpl.DialPadService.OpenPosition, pressedKeyValue, 0, 0, 150, 2);
				}
			}

			// The timer restarts after any non-empty change, including deletions, but only when an
			// extension is selected.
			var extension = buttonPadimpl.SelectedExtension;
			if (extension != null)
			{
				_timer?.Stop();
				_timer = null;
				StartTimer(extension, buttonPad);
			}
		}

		/// <summary>
		/// Maps a typed character to a DTMF value: '7' gives 7, '#' and '*' use their button
		/// values, and anything else gives -1.
		/// </summary>
		private static int CharacterToDualToneValue(char character)
		{
			if (character >= '0' && character <= '9')
			{
				return character - '0';
			}

			switch (character)
			{
				case '#':
					return DialPadButtonEnumExtensions.ToDualToneValue(DialPadButtonPadButtonEnum.Hash);
				case '*':
					return DialPadButtonEnumExtensions.ToDualToneValue(DialPadButtonPadButtonEnum.Star);
				default:
					return -1;
			}
		}

		private void StartTimer(IAppearanceExtension<IAppearance> extension, DrameNix.Common.CallWell.ICallWellDialPadButtonPad buttonPad)
		{
			// DigitTimer is in seconds and has a 3.5 floor that is written back into the
			// preference cache. Example: 2 becomes 3.5, so the timer is 3500 ms.
			if (_userPreferenceCacheService.Pbx.DigitTimer < 3.5)
			{
				_userPreferenceCacheService.Pbx.DigitTimer = 3.5;
			}

			// The callback reads the pad's line appearance and privacy when it fires, not when the
			// timer starts.
			_timer = new BasicTimer(System.TimeSpan.FromMilliseconds(_userPreferenceCacheService.Pbx.DigitTimer * 1000),
				() => { SendCall(buttonPad, extension, buttonPad.PreferredLineAppearance, buttonPad.Privacy, false); },
				_taskFactory);
			_timer.Start();
		}

		public void OnPaste(DrameNix.Common.CallWell.ICallWellDialPadButtonPad buttonPad)
		{
			if (_timer != null)
			{
				_timer.Stop();
				_timer = null;
			}

			_updateFromPaste[buttonPad] = true;
		}

		public void Send(DrameNix.Common.CallWell.ICallWellDialPadButtonPad buttonPad, bool isBoxedOn)
		{
			// Stopped first so a pending timer cannot dial a second time after this manual send.
			if (_timer != null)
			{
				_timer.Stop();
				_timer = null;
			}

			var impl = buttonPad as CallWellDialPadButtonPad;

			// A pad that is not CallWellDialPadButtonPad passes a null extension.
			SendCall(buttonPad, impl?.SelectedExtension, buttonPad.PreferredLineAppearance, buttonPad.Privacy,
				isBoxedOn);
			buttonPad.DialPadService.Close();
		}

		public bool CanSend(DrameNix.Common.CallWell.ICallWellDialPadButtonPad buttonPad)
		{
			var impl = buttonPad as CallWellDialPadButtonPad;

			var extension = impl?.SelectedExtension;
			if (extension == null)
			{
				return false;
			}

			// Sending needs a selected extension that is registered.
			return extension.IsRegistered;
		}

		private void SendCall(DrameNix.Common.CallWell.ICallWellDialPadButtonPad buttonPad,
			IAppearanceExtension<IAppearance> extension,
			string buttonPadPreferredLineAppearance, bool? privacy, bool isBoxedOn)
		{
			// Device and digits are read before dispatching, so later edits to the text box don't
			// change what is dialed.
			var device = buttonPad.DialPadService.OpenPosition;
			var digitString = buttonPad.TextBoxString;
			_dispatcherProvider.Dispatcher.BeginInvoke(new System.Action(() =>
			{
				if (!digitString.IsValidContactNumber())
				{
					return;
				}

				var dialerText = digitString.GetContactPhoneNumber();
				if (dialerText == null)
				{
					return;
				}

				_logService.Info($"Dialed text={dialerText}");

				if (string.IsNullOrWhiteSpace(dialerText))
				{
					return;
				}

				var phoneNumber = dialerText.GetPhoneNumber();
				// Example: "5" passes the single-digit regex and "12" passes by length, but "#"
				// and an empty number are dropped.
				if (phoneNumber.Length > 1 || _isPhoneNumberRegEx.Match(phoneNumber).Success)
				{
					// Box-on is requested only when the pad allows it and the caller asked for it;
					// the timer path always passes false.
					_speedDialExtensionManagerFactory.InvokeNumber(device, extension, phoneNumber,
						buttonPadPreferredLineAppearance, privacy, buttonPad.RecordingOnDemand,
						buttonPad.AllowBoxOn && isBoxedOn);
				}
			}));
		}

		/// <summary>
		/// Reads the paste flag, storing false for a pad seen for the first time.
		/// </summary>
		private bool UpdateFromPaste(DrameNix.Common.CallWell.ICallWellDialPadButtonPad buttonPad)
		{
			if (!_updateFromPaste.ContainsKey(buttonPad))
			{
				_updateFromPaste[buttonPad] = false;
			}

			return _updateFromPaste[buttonPad];
		}
	}
}
