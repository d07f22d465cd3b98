/*
 * Puts the board into a one-shot mode: the next key-down on almost any handled button sends the
 * board back to standard mode without running that button's usual action. PBX buttons are the
 * exception. The PBX calculator resolves the pressed board index into a press parameter. If that
 * parameter identifies a call, an extension, a contact or a nonzero index, it is forced to mute
 * and passed to the button-pressed service. The mode then exits. Every exit goes through the
 * overridden ReturnToStandardMode, so all of them land in the same standard-mode state.
 */
using C9ButtonBoard.Contracts;
using DrameNix.Contracts;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.UsbNew.Modes
{
    /// <summary>
    /// Derives from the standard mode, so any handler not overridden here keeps standard-mode
    /// behavior while this mode is active.
    /// </summary>
    public class ButtonBoardC2CMuteMode : ButtonBoardStandardMode
    {
        public ButtonBoardC2CMuteMode(ILogService logService) : base(logService)
        {
        }

        /// <summary>
        /// Identifies this mode to the base class and to anything that compares the active mode.
        /// </summary>
        public override ButtonBoardMode Mode => ButtonBoardMode.ButtonBoardC2CMuteMode;

        /// <summary>
        /// Like the other non-PBX handlers below, this ignores key-up and only leaves the mode on
        /// key-down, so a press is consumed as "cancel" rather than acting as its normal button.
        /// </summary>
        public override void OnAdjustVolumePressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnAuxHandsetToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnAuxHoldToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnAuxMenuToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnAuxMicToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnAuxReleaseToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnAuxTransferToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnButtonBoardShoutDownSilenceAdjustVolumeToggleButtonPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnC2CMutePressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnC2CPrivacyPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnConferencePressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                ReturnToStandardMode(buttonBoardService);
            }

        }

        public override void OnDialPadLaunchPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        [System.Obsolete("Dynamic intercom flyout no longer exists")]
        public override void OnIntercomDirectoryPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnEmptyButtonPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnGoToPagePressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnGroupButtonPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }


        public override void OnIntercomDndPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        /// <summary>
        /// Applies mute to the pressed PBX target and then leaves the mode, so a PBX press while
        /// this mode is active mutes that line instead of running the standard PBX press.
        /// </summary>
        public override void OnPbxButtonPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown, bool isSpeedDial)
        {
            // Returning here skips ReturnToStandardMode, so releasing the key leaves the mode
            // unchanged and only the key-down counts.
            if (!isKeyDown)
            {
                return;
            }

            // The button's mapped board index is what the calculator resolves into the call,
            // extension, contact and index for the press.
            var pbxButtonPressedParameter = buttonBoardService.PbxCalculator.HandleButtonPress(buttonBoardButton.Mapping.BoardIndex);
            // The parameter is forwarded only if at least one of the four fields is set. For
            // example, a result with a null CallModel, an empty Extension and ContactId and an
            // Index of 0 is not invoked, but the mode still exits below.
            if ((pbxButtonPressedParameter.CallModel != null) || !string.IsNullOrEmpty(pbxButtonPressedParameter.Extension) || !string.IsNullOrEmpty(pbxButtonPressedParameter.ContactId) || (pbxButtonPressedParameter.Index != 0))
            {
                // Set to mute if not mute
                pbxButtonPressedParameter.Mute = true;

                ((IButtonPressedService)buttonBoardService).InvokePbxButtonPressed(pbxButtonPressedParameter);
            }
            // Runs whether or not the parameter was forwarded, so an empty PBX slot still ends the
            // mode.
            ReturnToStandardMode(buttonBoardService);
        }

        /// <summary>
        /// Float variant of the PBX press: the board index comes from the cache's current state
        /// rather than from a button mapping.
        /// </summary>
        public override void OnPbxFloatButtonPressed(PbxCache pbxCache, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                var pbxButtonPressedParameter = buttonBoardService.PbxCalculator.HandleButtonPress(pbxCache.CurrentState.BoardIndex);
                if ((pbxButtonPressedParameter.CallModel != null) || !string.IsNullOrEmpty(pbxButtonPressedParameter.Extension) || !string.IsNullOrEmpty(pbxButtonPressedParameter.ContactId) || (pbxButtonPressedParameter.Index != 0))
                {
                    // Set to mute if not mute
                    pbxButtonPressedParameter.Mute = true;

                    ((IButtonPressedService)buttonBoardService).InvokePbxButtonPressed(pbxButtonPressedParameter);
                }
            }
            // This sits outside the key-down block, so a key-up here also returns to standard
            // mode. OnPbxButtonPressed returns early on key-up instead.
            ReturnToStandardMode(buttonBoardService);
        }

        public override void OnPlaybackPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnRingDownPrivacyPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnSilenceShoutPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnTraderButtonPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnTraderFloatButtonPressed(TraderCache traderCache, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        public override void OnC2CDndPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                ReturnToStandardMode(buttonBoardService);
            }
        }

        /// <summary>
        /// Overrides unload with no work and does not call the base, so no standard-mode unload
        /// steps run when this mode is left.
        /// </summary>
        public override void OnUnload(IButtonBoardService buttonBoardService)
        {
        }

        /// <summary>
        /// Always targets ButtonType.NumericButton when switching back to standard mode, so every
        /// exit from this mode restores the same button type.
        /// </summary>
        protected override void ReturnToStandardMode(IButtonBoardService buttonBoardService)
        {
            GoToMode(buttonBoardService, ButtonBoardMode.Standard, ButtonType.NumericButton);
        }
    }
}
