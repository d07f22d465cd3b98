/*
 * Puts the button board into a one-shot ring-down privacy state. The next key-down on almost any
 * button ends the mode and returns the board to Standard. Only a ring-down trader button does
 * extra work first: it flips its Privacy flag when the line state allows, then runs its connect
 * command. Every handler comes from ButtonBoardStandardMode and works through the service passed
 * in, which also supplies the per-button state caches. Key-up events are ignored throughout, so a
 * press acts once even though both edges arrive. Leaving the mode goes through the overridden
 * ReturnToStandardMode, which tags the switch with the RingDownPrivacy button type.
 */
using System;
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Elements.Buttons;
using C9ButtonBoard.Contracts.Elements.Buttons.Cache;
using C9ButtonBoard.Contracts.Modes;
using C9ButtonBoard.Contracts.Services;
using C9CallTypes.RingDown;
using C9Logging.Contracts;
using C9StateMachine;

namespace C9ButtonBoard.Modes
{
    /// <summary>
    /// Mode entered after the ring-down privacy key. It holds no state of its own, so every
    /// decision comes from the button caches read at the moment of each press.
    /// </summary>
    public class ButtonBoardRingDownPrivacyMode : ButtonBoardStandardMode
    {
        #region Constructors and Mode Specific Variables

        /// <summary>
        /// Only forwards the log service to the base mode, since there are no mode-specific fields
        /// to set up.
        /// </summary>
        public ButtonBoardRingDownPrivacyMode(ILogService logService)
            : base(logService)
        { }

        #endregion

        #region User Interface Events

        #region Speeddial Events deactivate
        /// <summary>
        /// This handler and the others in this region ignore the button's own action. Any key-down
        /// simply cancels the pending privacy choice by leaving the mode, and key-up (isKeyDown
        /// false) does nothing.
        /// </summary>
        public override void OnAdjustVolumePressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown == true)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnAuxHandsetToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown == true)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnAuxHoldToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown == true)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnC2CDndPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown == true)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnAuxMenuToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown == true)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnAuxMicToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown == true)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnAuxReleaseToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown == true)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnAuxTransferToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown == true)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnButtonBoardShoutDownSilenceAdjustVolumeToggleButtonPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown == true)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnC2CMutePressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown == true)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnC2CPrivacyPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown == true)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnConferencePressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown == true)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnDialPadLaunchPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown == true)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        [Obsolete("Dynamic intercom flyout no longer exists")]
        public override void OnIntercomDirectoryPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown == true)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnEmptyButtonPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown == true)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        /// <summary>
        /// Page navigation is the one handler in this region that does not leave the mode. It
        /// passes RingDownPrivacy to GoToPage rather than calling ReturnToStandardMode.
        /// </summary>
        public override void OnGoToPagePressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown == true)
            {
                GoToPage(buttonBoardButton, buttonBoardService, ButtonBoardMode.RingDownPrivacy);
            }
        }

        public override void OnGroupButtonPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown == true)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnIntercomDndPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown == true)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnPbxButtonPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown, bool isSpeedDial)
        {
            if (isKeyDown == true)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnPbxFloatButtonPressed(IPbxFloatCache pbxCache, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown == true)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnPlaybackPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown == true)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        /// <summary>
        /// Pressing the privacy key again while in this mode cancels the mode rather than toggling
        /// anything.
        /// </summary>
        public override void OnRingDownPrivacyPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown == true)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnSilenceShoutPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown == true)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }
        #endregion

        #region Trader Button Events
        public override void OnTraderButtonPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown == true)
            {
                // The cache is looked up by the pressed button's mapping id. It supplies both the
                // view model and the current ring-down state tested below.
                ITraderButtonStateCache traderCache = buttonBoardService.StateService.GetButtonStateCache(buttonBoardButton.Mapping.Id);
                // Privacy is flipped only for a ring-down view model whose state is none of
                // Offline, PRing, IHold, UHold or UBusy. For example, a line in PRing skips the
                // toggle but still reaches the connect step below, while an Offline line skips
                // both. GetCurrentState is re-read for each comparison.
                if ((traderCache.ButtonViewModel is RingDownViewModel bvm) && (traderCache.GetCurrentState() != RingDownState.Offline)
                    && (traderCache.GetCurrentState() != RingDownState.PRing) && (traderCache.GetCurrentState() != RingDownState.IHold)
                    && (traderCache.GetCurrentState() != RingDownState.UHold) && (traderCache.GetCurrentState() != RingDownState.UBusy))
                {
                    // The flag is toggled before the connect command runs, so that command
                    // executes with the flag already flipped.
                    bvm.Privacy = !bvm.Privacy;
                }

                // This test is separate from the privacy one: connecting is allowed in every state
                // except Offline. PRing, IHold, UHold and UBusy lines therefore connect with their
                // Privacy left unchanged.
                if ((traderCache.ButtonViewModel is RingDownViewModel buttonViewModel) && (traderCache.GetCurrentState() != RingDownState.Offline))
                {
                    // The command is executed with a null parameter.
                    buttonViewModel.ConnectButtonCommand.Execute(null);
                }

                // Reached on every key-down, including non-ring-down buttons and Offline lines, so
                // the mode never persists past one trader press.
                ReturnToStandardMode(buttonBoardService);
            }
        }

        /// <summary>
        /// Float trader buttons connect with no privacy toggle and no state check. Any ring-down
        /// view model behind the float's reference has its connect command run.
        /// </summary>
        public override void OnTraderFloatButtonPressed(ITraderFloatCache traderCache, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown == true)
            {
                // Looked up by the float cache's C9Ref rather than by a button mapping id.
                ITraderButtonStateCache traderButtonStateCache = buttonBoardService.StateService.GetButtonStateCache(traderCache.C9Ref);
                if (traderButtonStateCache.ButtonViewModel is RingDownViewModel buttonViewModel)
                {
                    buttonViewModel.ConnectButtonCommand.Execute(null);
                }

                // Leaves the mode even when the view model is not a ring-down one.
                ReturnToStandardMode(buttonBoardService);
            }
        }
        #endregion

        #region Mode Specific Events

        // Do nothing, as we don't want a Ring Down Privacy key to change modes
        public override void OnUnload(IButtonBoardService buttonBoardService)
        { }
        #endregion

        #endregion // Events
        #region General Methods

        /// <summary>
        /// Every exit from this mode goes to Standard, with RingDownPrivacy as the button type
        /// handed to GoToMode.
        /// </summary>
        protected override void ReturnToStandardMode(IButtonBoardService buttonBoardService)
        {
            GoToMode(buttonBoardService, ButtonBoardMode.Standard, ButtonType.RingDownPrivacy);
        }

        #endregion

        /// <summary>
        /// Identifies this mode as RingDownPrivacy, the same value this class passes to GoToPage.
        /// </summary>
        public override ButtonBoardMode Mode
        {
            get { return ButtonBoardMode.RingDownPrivacy; }
        }
    }
}
