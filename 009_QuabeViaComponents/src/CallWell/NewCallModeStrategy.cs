/*
 * Places a new call from digits entered in a call-well dial pad. Typing while an extension is
 * selected restarts a digit timer. When the timer fires, or when Send is called, SendCall captures
 * the text and device, then on the UI dispatcher checks the number and asks the speed-dial manager
 * to invoke it. A paste sets a per-pad flag and stops the timer, so the text change it causes
 * starts no countdown. The timer field is shared by every pad, so starting or stopping it for one
 * pad also ends any countdown pending for another pad.
 */
namespace QuabeVia.Components.CallWell
{
    using System;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using DrameNix.Common.CallWell;
    using DrameNix.Common.Components.Timers;
    using DrameNix.Common.Concurrency;
    using DrameNix.Common.DialPadState;
    using DrameNix.Common.Models;
    using QuabeVia.Components.ExtensionAppearances;
    using DrameNix.Contracts;
    using DrameNix.Common.Components.UserPreferences;
    using DrameNix.Common.DispatcherProvider;
    using DrameNix.Common.DialPadState.UIClickMode;
    using C9Logging.Contracts;

    public class NewCallModeStrategy : ICallWellDialPadButtonPadStrategy
    {
        private readonly ILogService _logService;
        private readonly ISpeedDialExtensionManagerFactory _speedDialExtensionManagerFactory;
        private readonly IUIClickModeService _uiClickModeService;
        private readonly ITaskFactory _taskFactory;
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        /// <summary>
        /// Matches exactly one character from 0 to 9, which lets a single-digit number through in
        /// SendCall.
        /// </summary>
        private readonly Regex _isPhoneNumberRegEx;
        private readonly Dictionary<ICallWellDialPadButtonPad, bool> _updateFromPaste = new Dictionary<ICallWellDialPadButtonPad, bool>();
        /// <summary>
        /// Holds one countdown at a time across all pads; null when none is pending.
        /// </summary>
        private BasicTimer _timer;

        public NewCallModeStrategy(ILogService logService, ISpeedDialExtensionManagerFactory speedDialExtensionManagerFactory, IUIClickModeService uiClickModeService, ITaskFactory taskFactory, IDispatcherProvider dispatcherProvider, IUserPreferenceCacheService userPreferenceCacheService)
        {
            this._logService = logService;
            this._speedDialExtensionManagerFactory = speedDialExtensionManagerFactory;
            this._uiClickModeService = uiClickModeService;
            this._taskFactory = taskFactory;
            this._dispatcherProvider = dispatcherProvider;
            this._userPreferenceCacheService = userPreferenceCacheService;
            this._isPhoneNumberRegEx = new Regex($"^(?:[0-9])$");
        }


        public void SendToneOnEntry(ICallWellDialPadButtonPad buttonPad, string previousString)
        {
            // Clearing the text cancels any pending automatic dial.
            if (buttonPad.TextBoxString == string.Empty)
            {
                if (this._timer != null)
                {
                    this._timer.Stop();
                    this._timer = null;
                }

                return;
            }

            this._uiClickModeService.ChangeMode(UIClickMode.DirectClick);

            // The paste's own text change starts no timer, and OnPaste has already stopped any
            // running one.
            if (this.UpdateFromPaste(buttonPad))
            {
                this._updateFromPaste[buttonPad] = false;
                return;
            }

            var extension = (buttonPad as CallWellDialPadButtonPad)?.SelectedExtension;
            if(extension != null)
            {
                // Each keystroke restarts the countdown, so the call goes out only after the digit
                // timer runs out with no further typing. Without a selected extension, or on a pad
                // that isn't a CallWellDialPadButtonPad, nothing is scheduled.
                this._timer?.Stop();
                this._timer = null;
                this.StartTimer(extension, buttonPad);
            }
        }

        private void StartTimer(
            IAppearanceExtension<IAppearance> extension, 
            ICallWellDialPadButtonPad buttonPad)
        {
            // Enforces a minimum of 3.5 seconds and writes it back into the cached preference.
            // Example: a DigitTimer of 2 becomes 3.5, giving a 3500 ms timer; a value of 5 stays
            // 5000 ms.
            if (this._userPreferenceCacheService.Pbx.DigitTimer < 3.5)
            {
                this._userPreferenceCacheService.Pbx.DigitTimer = 3.5;
            }
            this._timer = new BasicTimer(TimeSpan.FromMilliseconds(this._userPreferenceCacheService.Pbx.DigitTimer * 1000), () =>
            {
                // Line appearance and privacy are read from the pad when the timer fires, not when
                // it starts; a timed dial never boxes on.
                this.SendCall(buttonPad, extension, buttonPad.PreferredLineAppearance, buttonPad.Privacy, false);
            }, this._taskFactory);
            this._timer.Start();
        }

        public void OnPaste(ICallWellDialPadButtonPad buttonPad)
        {
            if (this._timer != null)
            {
                this._timer.Stop();
                this._timer = null;
            }

            // Stays set until the next SendToneOnEntry clears it.
            this._updateFromPaste[buttonPad] = true;
        }

        public void Send(ICallWellDialPadButtonPad buttonPad, bool isBoxedOn)
        {
            // Stopping the timer first keeps it from dialing the same number a second time after
            // this explicit send.
            if (this._timer != null)
            {
                this._timer.Stop();
                this._timer = null;
            }

            // The extension passed here is null when none is selected or the pad isn't a
            // CallWellDialPadButtonPad.
            this.SendCall(buttonPad, (buttonPad as CallWellDialPadButtonPad)?.SelectedExtension, buttonPad.PreferredLineAppearance, buttonPad.Privacy, isBoxedOn);
            buttonPad.DialPadService.Close();
        }

        /// <summary>
        /// Checks whether data in the dial pad according to the strategy can be sent.
        /// </summary>
        /// <param name="buttonPad">The button pad.</param>
        /// <returns>Indicates whether the data can be sent.</returns>
        public bool CanSend(ICallWellDialPadButtonPad buttonPad)
        {
            var extension = (buttonPad as CallWellDialPadButtonPad)?.SelectedExtension;
            // With no extension there is nothing to dial from, so sending is refused.
            if (extension == null)
            {
                return false;
            }

            return extension.IsRegistered;
        }

        private void SendCall(ICallWellDialPadButtonPad buttonPad, IAppearanceExtension<IAppearance> extension, string buttonPadPreferredLineAppearance, bool? privacy, bool isBoxedOn)
        {
            // Device and text are captured before dispatching, so edits made before the dispatcher
            // runs don't change what is dialed.
            var device = buttonPad.DialPadService.OpenPosition;
            var digitString = buttonPad.TextBoxString;
            this._dispatcherProvider.Dispatcher.BeginInvoke((Action)(() =>
            {
                // Each check below drops the dial without placing a call or raising an error.
                if (!digitString.IsValidContactNumber())
                {
                    return;
                }

                var contactNumber = digitString.GetContactPhoneNumber();

                if (contactNumber == null)
                {
                    return;
                }

                this._logService.Info($"Dialed text={contactNumber}");

                if (string.IsNullOrWhiteSpace(contactNumber))
                {
                    return;
                }

                var num = contactNumber.GetPhoneNumber();

                // Accepts any number of two or more characters, but a single character only if it
                // is a digit. Example: "12" and "7" are dialed, "*" is not.
                if (num.Length > 1 || this._isPhoneNumberRegEx.Match(num).Success)
                {
                    // Box-on applies only when the pad allows it and the caller asked for it.
                    this._speedDialExtensionManagerFactory.InvokeNumber(device, extension, num, buttonPadPreferredLineAppearance, privacy, buttonPad.RecordingOnDemand, buttonPad.AllowBoxOn && isBoxedOn);
                }
            }));
        }

        /// <summary>
        /// Registers an unseen pad as not pasted, so the indexer below never throws.
        /// </summary>
        private bool UpdateFromPaste(ICallWellDialPadButtonPad buttonPad)
        {
            if (this._updateFromPaste.ContainsKey(buttonPad) == false)
            {
                this._updateFromPaste[buttonPad] = false;
            }

            return this._updateFromPaste[buttonPad];
        }
    }
}
