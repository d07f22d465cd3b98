/*
 * Turns text typed or pasted into a call-well dial pad into tones sent over the pad's dial-tone
 * connection. A typed character that lengthens the text sends only the last character straight
 * away. A paste defers sending: the paste's own text change sends nothing, and the next Send or
 * the next typed character sends the whole text, one tone per character. Two dictionaries keyed by
 * button pad hold these flags, so each pad keeps its own state, and a pad with no entry reads as
 * false.
 */
namespace QuabeVia.Components.CallWell
{
    using System.Collections.Generic;
    using System.Linq;
    using DrameNix.Common.CallWell;
    using QuabeVia.Components.ExtensionAppearances;

    public class DialToneModeStrategy : ICallWellDialPadButtonPadStrategy
    {
        private readonly ISpeedDialExtensionManagerFactory _speedDialExtensionManagerFactory;
        /// <summary>
        /// True from a paste until the whole text has been sent; while set, SendTone sends every
        /// character instead of only the last one.
        /// </summary>
        private readonly Dictionary<ICallWellDialPadButtonPad, bool> _sendEntireTone = new Dictionary<ICallWellDialPadButtonPad, bool>();
        /// <summary>
        /// True from a paste until the next SendToneOnEntry call, which clears it so the text
        /// change caused by the paste sends no tone.
        /// </summary>
        private readonly Dictionary<ICallWellDialPadButtonPad, bool> _updateFromPaste = new Dictionary<ICallWellDialPadButtonPad, bool>();
        private readonly DrameNix.Common.DialPadState.UIClickMode.IUIClickModeService _uiClickModeService;

        public DialToneModeStrategy(ISpeedDialExtensionManagerFactory speedDialExtensionManagerFactory, DrameNix.Common.DialPadState.UIClickMode.IUIClickModeService uiClickModeService)
        {
            this._speedDialExtensionManagerFactory = speedDialExtensionManagerFactory;
            this._uiClickModeService = uiClickModeService;
        }

        public void SendToneOnEntry(ICallWellDialPadButtonPad buttonPad, string previousString)
        {
            // Any non-empty text switches the UI to direct-click mode, even when no tone is sent
            // below.
            if (!string.IsNullOrEmpty(buttonPad.TextBoxString))
            {
                this._uiClickModeService.ChangeMode(DrameNix.Common.DialPadState.UIClickMode.UIClickMode.DirectClick);
            }

            // Clears the paste flag and sends nothing for the paste's own text change, leaving the
            // full text to be sent later.
            if (this.UpdateFromPaste(buttonPad))
            {
                this._updateFromPaste[buttonPad] = false;
                return;
            }

            // Only growth sends a tone, so deleting characters is silent. Example: previous "12",
            // now "123" sends "3"; if a paste is still unsent, all of "123" goes out one tone per
            // character and the pending flag is cleared.
            if (this.UpdateFromPaste(buttonPad) == false && buttonPad.TextBoxString.Length > previousString.Length)
            {
                this.SendTone(buttonPad);

                this._sendEntireTone[buttonPad] = false;
            }
        }

        public void OnPaste(ICallWellDialPadButtonPad buttonPad)
        {
            this._updateFromPaste[buttonPad] = true;
            this._sendEntireTone[buttonPad] = true;
        }

        public void Send(ICallWellDialPadButtonPad buttonPad, bool isBoxedOn)
        {
            // Send only acts after a paste whose text hasn't been sent yet; otherwise it returns
            // without sending anything or closing the dial pad.
            if (this.SendEntireTone(buttonPad) == false)
            {
                return;
            }

            this.SendTone(buttonPad);

            this._sendEntireTone[buttonPad] = false;
            buttonPad.DialPadService.Close();
        }

        /// <summary>
        /// Checks whether data in the dial pad according to the strategy can be sent.
        /// </summary>
        /// <param name="buttonPad">The button pad.</param>
        /// <returns>Indicates whether the data can be sent.</returns>
        public bool CanSend(ICallWellDialPadButtonPad buttonPad)
        {
            // This strategy has no precondition, so it always reports true.
            return true;
        }

        private bool SendEntireTone(ICallWellDialPadButtonPad buttonPad)
        {
            // Registers an unseen pad as false on first lookup, so the indexer below never throws
            // for it.
            if (this._sendEntireTone.ContainsKey(buttonPad) == false)
            {
                this._sendEntireTone[buttonPad] = false;
            }

            return this._sendEntireTone[buttonPad];
        }

        private bool UpdateFromPaste(ICallWellDialPadButtonPad buttonPad)
        {
            // Same lazy default as SendEntireTone: a pad with no entry reads as not pasted.
            if (this._updateFromPaste.ContainsKey(buttonPad) == false)
            {
                this._updateFromPaste[buttonPad] = false;
            }

            return this._updateFromPaste[buttonPad];
        }

        private void SendTone(ICallWellDialPadButtonPad buttonPad)
        {
            var connection = buttonPad.GetConnectionForDialTone();
            // Without a dial-tone connection nothing is sent, but callers still clear their flags
            // and Send still closes the dial pad.
            if (connection == null)
            {
                return;
            }

            if (this.SendEntireTone(buttonPad))
            {
                foreach (var c in buttonPad.TextBoxString.ToCharArray())
                {
                    this._speedDialExtensionManagerFactory.SendTone(connection, c.ToString());
                }
            }
            else
            {
                // Last() needs a non-empty text; this branch is reached only from SendToneOnEntry
                // after the text has grown.
                this._speedDialExtensionManagerFactory.SendTone(connection, buttonPad.TextBoxString.Last().ToString());
            }
        }
    }
}
