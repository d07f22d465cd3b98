using C9ButtonBoard.Contracts;
using DrameNix.Contracts;
using QuabeVia.Components.DialBoard.Button;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.UsbNew.Modes
{
    /// <summary>
    /// Creates a ButtonBoardSilenceShoutMode object. Manages Silence button functionality.
    /// </summary>
    public class ButtonBoardSilenceShoutMode : ButtonBoardStandardMode
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ButtonBoardSilenceShoutMode"/> class.
        /// </summary>
        public ButtonBoardSilenceShoutMode(ILogService logService) : base(logService) { }

        #endregion

        #region Button states

        /// <summary>
        /// Handles the when a Volume button is pressed.
        /// </summary>
        /// <param name="buttonBoardService">An object that represents the Button Board service.</param>
        /// <param name="isKeyDown">True if the button/key is in a pressed state, otherwise false.</param>
        public override void OnAdjustVolumePressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            // Only key-down acts. Key-up events arrive after the mode has changed and must not
            // cause a second transition.
            if (isKeyDown)
                ReturnToStandardMode(buttonBoardService);
        }

        /// <summary>
        /// Handles the when an Aux button is pressed, that toggles the handset.
        /// </summary>
        /// <param name="buttonBoardService">An object that represents the Button Board service.</param>
        /// <param name="isKeyDown">True if the button/key is in a pressed state, otherwise false.</param>
        public override void OnAuxHandsetToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
                ReturnToStandardMode(buttonBoardService);
        }

        /// <summary>
        /// Handles the when an Aux button is pressed, that toggles on/off hold.
        /// </summary>
        /// <param name="buttonBoardService">An object that represents the Button Board service.</param>
        /// <param name="isKeyDown">True if the button/key is in a pressed state, otherwise false.</param>
        public override void OnAuxHoldToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
                ReturnToStandardMode(buttonBoardService);
        }

        /// <summary>
        /// Handles the when the C2C Dnd button is pressed
        /// </summary>
        /// <param name="buttonBoardService">An object that represents the Button Board service.</param>
        /// <param name="isKeyDown">True if the button/key is in a pressed state, otherwise false.</param>
        public override void OnC2CDndPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        { if (isKeyDown) ReturnToStandardMode(buttonBoardService); }

        /// <summary>
        /// Handles the when an Aux button is pressed, that toggles the Menu.
        /// </summary>
        /// <param name="buttonBoardService">An object that represents the Button Board service.</param>
        /// <param name="isKeyDown">True if the button/key is in a pressed state, otherwise false.</param>
        public override void OnAuxMenuToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
                ReturnToStandardMode(buttonBoardService);
        }

        /// <summary>
        /// Handles the when an Aux button is pressed, that toggles the Mic.
        /// </summary>
        /// <param name="buttonBoardService">An object that represents the Button Board service.</param>
        /// <param name="isKeyDown">True if the button/key is in a pressed state, otherwise false.</param>
        public override void OnAuxMicToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
                ReturnToStandardMode(buttonBoardService);
        }

        /// <summary>
        /// Handles the when an Aux button is pressed, that toggles the Release.
        /// </summary>
        /// <param name="buttonBoardService">An object that represents the Button Board service.</param>
        /// <param name="isKeyDown">True if the button/key is in a pressed state, otherwise false.</param>
        public override void OnAuxReleaseToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
                ReturnToStandardMode(buttonBoardService);
        }

        /// <summary>
        /// Handles the when an Aux button is pressed, that toggles the Transfer.
        /// </summary>
        /// <param name="buttonBoardService">An object that represents the Button Board service.</param>
        /// <param name="isKeyDown">True if the button/key is in a pressed state, otherwise false.</param>
        public override void OnAuxTransferToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
                ReturnToStandardMode(buttonBoardService);
        }

        /// <summary>
        /// Handles the when a Volume button is pressed.
        /// </summary>
        /// <param name="buttonBoardService">An object that represents the Button Board service.</param>
        /// <param name="isKeyDown">True if the button/key is in a pressed state, otherwise false.</param>
        public override void OnButtonBoardShoutDownSilenceAdjustVolumeToggleButtonPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            // The shout-down volume toggle does not act on a line from this mode. It only returns
            // the board to Standard.
            if (isKeyDown)
                ReturnToStandardMode(buttonBoardService);
        }

        /// <summary>
        /// Handles the when an C2C Mute button is pressed.
        /// </summary>
        /// <param name="buttonBoardService">An object that represents the Button Board service.</param>
        /// <param name="isKeyDown">True if the button/key is in a pressed state, otherwise false.</param>
        public override void OnC2CMutePressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
                ReturnToStandardMode(buttonBoardService);
        }

        /// <summary>
        /// Handles the when an C2C Privacy button is pressed.
        /// </summary>
        /// <param name="buttonBoardService">An object that represents the Button Board service.</param>
        /// <param name="isKeyDown">True if the button/key is in a pressed state, otherwise false.</param>
        public override void OnC2CPrivacyPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
                ReturnToStandardMode(buttonBoardService);
        }

        /// <summary>
        /// Handles the when the conference button is pressed.
        /// </summary>
        /// <param name="buttonBoardService">An object that represents the Button Board service.</param>
        /// <param name="isKeyDown">True if the button/key is in a pressed state, otherwise false.</param>
        public override void OnConferencePressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
                ReturnToStandardMode(buttonBoardService);
        }

        /// <summary>
        /// Handles the when the dialpad launch button is pressed.
        /// </summary>
        /// <param name="buttonBoardService">An object that represents the Button Board service.</param>
        /// <param name="isKeyDown">True if the button/key is in a pressed state, otherwise false.</param>

        public override void OnDialPadLaunchPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
                ReturnToStandardMode(buttonBoardService);
        }

        /// <summary>
        /// Handles the when the intercom directory button is pressed.
        /// </summary>
        /// <param name="buttonBoardService">An object that represents the Button Board service.</param>
        /// <param name="isKeyDown">True if the button/key is in a pressed state, otherwise false.</param>
        [System.Obsolete("Dynamic intercom flyout no longer exists")]
        public override void OnIntercomDirectoryPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            // This is still overridden so that the key-down cancels the mode like the other
            // unrelated buttons do.
            if (isKeyDown)
                ReturnToStandardMode(buttonBoardService);
        }

        /// <summary>
        /// Handles the when an Empty button is pressed.
        /// </summary>
        /// <param name="buttonBoardService">An object that represents the Button Board service.</param>
        /// <param name="isKeyDown">True if the button/key is in a pressed state, otherwise false.</param>
        public override void OnEmptyButtonPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            // Even an empty slot ends the mode, so any key-down other than a valid target leaves
            // the board in Standard.
            if (isKeyDown)
                ReturnToStandardMode(buttonBoardService);
        }

        /// <summary>
        /// Handles the when a go to page button is pressed.
        /// </summary>
        /// <param name="buttonBoardButton">An object that represents the Button Board Button.</param>
        /// <param name="buttonBoardService">An object that represents the Button Board service.</param>
        /// <param name="isKeyDown">True if the button/key is in a pressed state, otherwise false.</param>
        public override void OnGoToPagePressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            // A page change keeps the board in SilenceShout, so the user can flip pages and still
            // pick the line to silence on the next press.
            if (isKeyDown)
                GoToPage(buttonBoardButton, buttonBoardService, ButtonBoardMode.SilenceShout);
        }

        /// <summary>
        /// Handles the when a group button is pressed.
        /// </summary>
        /// <param name="buttonBoardButton">An object that represents the Button Board Button.</param>
        /// <param name="buttonBoardService">An object that represents the button board service.</param>
        /// <param name="isKeyDown">True if the button/key is in a pressed state, otherwise false.</param>
        public override void OnGroupButtonPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
                ReturnToStandardMode(buttonBoardService);
        }

        /// <summary>
        /// Handles the when an intercom do not disturb button is pressed.
        /// </summary>
        /// <param name="buttonBoardService">An object that represents the Button Board service.</param>
        /// <param name="isKeyDown">True if the button/key is in a pressed state, otherwise false.</param>
        public override void OnIntercomDndPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
                ReturnToStandardMode(buttonBoardService);
        }

        /// <summary>
        /// Handles the when a PBX button is pressed.
        /// </summary>
        /// <param name="buttonBoardButton">An object that represents the Button Board Button.</param>
        /// <param name="buttonBoardService">An object that represents the Button Board service.</param>
        /// <param name="isKeyDown">True if the button/key is in a pressed state, otherwise false.</param>
        /// <param name="isSpeedDial">True if it is a PBX Speed Dial</param>
        public override void OnPbxButtonPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown, bool isSpeedDial)
        {
            // The PBX press is not forwarded to the line. It only ends the mode, so the user must
            // press again in Standard mode to use the line.
            if (isKeyDown)
                ReturnToStandardMode(buttonBoardService);
        }

        /// <summary>
        /// Handles the when a PBX float button is pressed.
        /// </summary>
        /// <param name="pbxCache">An object that represents a floating PBX button in the impacted floatation panel.</param>
        /// <param name="buttonBoardService">An object that represents the Button Board service.</param>
        /// <param name="isKeyDown">True if the button/key is in a pressed state, otherwise false.</param>
        public override void OnPbxFloatButtonPressed(PbxCache pbxCache, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            // A floating PBX button behaves like a board PBX button here: it ends the mode and
            // takes no call action.
            if (isKeyDown)
                ReturnToStandardMode(buttonBoardService);
        }

        /// <summary>
        /// Handles the when an playback button is pressed.
        /// </summary>
        /// <param name="buttonBoardButton">An object that represents the Button Board Button.</param>
        /// <param name="buttonBoardService">An object that represents the Button Board service.</param>
        /// <param name="isKeyDown">True if the button/key is in a pressed state, otherwise false.</param>
        public override void OnPlaybackPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
                ReturnToStandardMode(buttonBoardService);
        }

        /// <summary>
        /// Handles the when a Ringdown Privacy button is pressed.
        /// </summary>
        /// <param name="buttonBoardButton">An object that represents the Button Board Button.</param>
        /// <param name="buttonBoardService">An object that represents the Button Board service.</param>
        /// <param name="isKeyDown">True if the button/key is in a pressed state, otherwise false.</param>
        public override void OnRingDownPrivacyPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            // Buttons unrelated to silencing cancel the mode on key-down and do nothing else. The
            // same rule applies to each handler that only calls ReturnToStandardMode.
            if (isKeyDown)
                ReturnToStandardMode(buttonBoardService);
        }

        /// <summary>
        /// Handles the when the Silence Shout button is pressed.
        /// </summary>
        /// <param name="buttonBoardService">An object that represents the Button Board service.</param>
        /// <param name="isKeyDown">True if the button/key is in a pressed state, otherwise false.</param>
        public override void OnSilenceShoutPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            // Pressing Silence Shout again while in this mode cancels it without silencing
            // anything.
            if (isKeyDown)
                ReturnToStandardMode(buttonBoardService);
        }

        /// <summary>
        /// Handles the when Silence All button is pressed.
        /// </summary>
        /// <param name="buttonBoardService">An object that represents the Button Board service.</param>
        /// <param name="isKeyDown">True if the button/key is in a pressed state, otherwise false.</param>
        public override void OnSilenceAllPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                // Global mute is toggled before the mode switch. The switch is then made with the
                // SilenceAll button type instead of the one used by the shared return path, so the
                // Standard mode knows which button closed this mode.
                buttonBoardService.ToggleGlobalMute();
                // This calls GoToMode directly instead of ReturnToStandardMode, so any extra
                // handling in the shared return path is bypassed for this button.
                this.GoToMode(buttonBoardService, ButtonBoardMode.Standard, ButtonType.SilenceAll);
            }
        }

        /// <summary>
        /// Handles the when a Trader button is pressed.
        /// </summary>
        /// <param name="buttonBoardButton">An object that represents the Button Board Button.</param>
        /// <param name="buttonBoardService">An object that represents the Button Board service.</param>
        /// <param name="isKeyDown">True if the button/key is in a pressed state, otherwise false.</param>
        public override void OnTraderButtonPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                // The as-cast yields null for any button that is not a shout-down line. In that
                // case nothing is silenced, but the mode is still left below, so a press on the
                // wrong button cancels the mode.
                ShoutDownViewModel sd = buttonBoardService.StateService.GetButtonStateCache(buttonBoardButton.Mapping.Id).ButtonViewModel as ShoutDownViewModel;
                if (sd != null)
                    sd.ToggleSilence();

                // Returning after every trader key-down keeps the mode to one press. A second
                // silence needs the mode entered again.
                this.ReturnToStandardMode(buttonBoardService);
            }
        }

        /// <summary>
        /// Handles the when a floatation Trader button is pressed.
        /// </summary>
        /// <param name="traderCache">An object that represents a floating Trader button in the impacted floatation panel.</param>
        /// <param name="buttonBoardService">An object that represents the Button Board service.</param>
        /// <param name="isKeyDown">True if the button/key is in a pressed state, otherwise false.</param>
        public override void OnTraderFloatButtonPressed(TraderCache traderCache, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                // A floating trader button is resolved through its C9Ref instead of a board
                // mapping id. After that it follows the same rule as a board button: only a
                // shout-down line is toggled, and the mode always ends.
                ShoutDownViewModel sd = buttonBoardService.StateService.GetButtonStateCache(traderCache.C9Ref).ButtonViewModel as ShoutDownViewModel;
                if (sd != null)
                    sd.ToggleSilence();

                // The mode is left even when the floating button was not a shout-down line.
                this.ReturnToStandardMode(buttonBoardService);
            }
        }

        /// <summary>
        /// Handles the when the mode is no longer active.
        /// </summary>
        public override void OnUnload(IButtonBoardService buttonBoardService)
        {
        }

        #endregion

        #region Mode Handling

        /// <summary>
        /// Gets an object representing the mode of the button board.
        /// </summary>
        public override ButtonBoardMode Mode => ButtonBoardMode.SilenceShout;

        #endregion
    }
}
