/*
 * Sends DTMF tones on a button pad's dial tone connection as the user types, keeping per-pad flags
 * in two dictionaries. A typed character sends only the last character, while a paste sets both
 * flags: the text change caused by the paste sends nothing, and the whole string goes out on the
 * next send or typed character. Send does nothing, including not closing the pad, unless a paste
 * is pending.
 */
using System.Collections.Generic;
using System.Linq;
using QuabeVia.Components.ExtensionAppearances;
using DrameNix.Common.DialPadState.UIClickMode;

namespace QuabeVia.Components.CallWell
{
	public class DialToneModeStrategy : DrameNix.Common.CallWell.ICallWellDialPadButtonPadStrategy
	{
		private readonly ISpeedDialExtensionManagerFactory _speedDialExtensionManagerFactory;
		private readonly IUIClickModeService _uiClickModeService;

		/// <summary>
		/// Per-pad flag, set by OnPaste, meaning the next send must play every character in the
		/// text box.
		/// </summary>
		private readonly Dictionary<DrameNix.Common.CallWell.ICallWellDialPadButtonPad, bool> _sendEntireTone =
			new Dictionary<DrameNix.Common.CallWell.ICallWellDialPadButtonPad, bool>();
		/// <summary>
		/// Per-pad flag telling SendToneOnEntry that the current text change came from a paste and
		/// must not send a tone.
		/// </summary>
		private readonly Dictionary<DrameNix.Common.CallWell.ICallWellDialPadButtonPad, bool> _updateFromPaste =
			new Dictionary<DrameNix.Common.CallWell.ICallWellDialPadButtonPad, bool>();

		public DialToneModeStrategy(ISpeedDialExtensionManagerFactory speedDialExtensionManagerFactory,
		                            IUIClickModeService uiClickModeService)
		{
			_speedDialExtensionManagerFactory = speedDialExtensionManagerFactory;
			_uiClickModeService = uiClickModeService;
		}

		public void SendToneOnEntry(DrameNix.Common.CallWell.ICallWellDialPadButtonPad buttonPad, string previousString)
		{
			if (!string.IsNullOrEmpty(buttonPad.TextBoxString))
			{
				_uiClickModeService.ChangeMode(UIClickMode.Normal);
			}

			// The paste's own text change only clears this flag; the full string stays pending in
			// _sendEntireTone.
			if (UpdateFromPaste(buttonPad))
			{
				_updateFromPaste[buttonPad] = false;
				return;
			}

			// Deleting or replacing text without growing it sends nothing. Example: paste "12",
			// then type "3": the entire flag is still true, so 1, 2 and 3 are sent, then the flag
			// clears.
			if (!UpdateFromPaste(buttonPad) && buttonPad.TextBoxString.Length > previousString.Length)
			{
				SendTone(buttonPad);
				_sendEntireTone[buttonPad] = false;
			}
		}

		public void OnPaste(DrameNix.Common.CallWell.ICallWellDialPadButtonPad buttonPad)
		{
			_updateFromPaste[buttonPad] = true;
			_sendEntireTone[buttonPad] = true;
		}

		public void Send(DrameNix.Common.CallWell.ICallWellDialPadButtonPad buttonPad, bool isBoxedOn)
		{
			// Without a pending paste every digit has already gone out while typing, so there is
			// nothing to send.
			if (!SendEntireTone(buttonPad))
			{
				return;
			}

			SendTone(buttonPad);
			_sendEntireTone[buttonPad] = false;
			buttonPad.DialPadService.Close();
		}

		public bool CanSend(DrameNix.Common.CallWell.ICallWellDialPadButtonPad buttonPad)
		{
			// Dial tone mode places no condition on sending.
			return true;
		}

		/// <summary>
		/// Reads the flag, first storing false for a pad seen for the first time.
		/// </summary>
		private bool SendEntireTone(DrameNix.Common.CallWell.ICallWellDialPadButtonPad buttonPad)
		{
			if (!_sendEntireTone.ContainsKey(buttonPad))
			{
				_sendEntireTone[buttonPad] = false;
			}

			return _sendEntireTone[buttonPad];
		}

		private bool UpdateFromPaste(DrameNix.Common.CallWell.ICallWellDialPadButtonPad buttonPad)
		{
			if (!_updateFromPaste.ContainsKey(buttonPad))
			{
				_updateFromPaste[buttonPad] = false;
			}

			return _updateFromPaste[buttonPad];
		}

		private void SendTone(DrameNix.Common.CallWell.ICallWellDialPadButtonPad buttonPad)
		{
			// No dial tone connection means no tone; callers still clear the pending flag
			// afterward.
			var connection = buttonPad.GetConnectionForDialTone();
			if (connection == null)
			{
				return;
			}

			if (SendEntireTone(buttonPad))
			{
				foreach (var t in buttonPad.TextBoxString.ToCharArray())
				{
					_speedDialExtensionManagerFactory.SendTone(connection, t.ToString());
				}

				return;
			}

			// Last() needs a non-empty string; SendToneOnEntry only reaches here when the text
			// grew.
			_speedDialExtensionManagerFactory.SendTone(connection, buttonPad.TextBoxString.Last().ToString());
		}
	}
}
