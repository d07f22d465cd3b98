/*
 * ButtonBoardRingDownPrivacyMode is a one-shot button board mode: it waits for the next key-down
 * and then hands control back to the standard mode. Almost every handler ignores key-up and, on
 * key-down, only calls ReturnToStandardMode. Trader buttons are the exception: a ring-down button
 * may have its privacy toggled and its connect command run before the return. Go-to-page changes
 * page while passing this mode rather than Standard. The mode switching itself is done by GoToMode
 * and GoToPage, which are inherited from ButtonBoardStandardMode.
 */
using System;
using C9ButtonBoard.Contracts;
using DrameNix.Contracts;
using C9StateMachine;
using QuabeVia.Components.DialBoard.Button;
using C9Logging.Contracts;


namespace QuabeVia.Components.ButtonBoard.UsbNew.Modes
{
    public class ButtonBoardRingDownPrivacyMode : ButtonBoardStandardMode
    {
        #region Constructor
        
        /// <summary>
        /// Only passes the log service to the base class; this mode keeps no fields of its own.
        /// </summary>
        public ButtonBoardRingDownPrivacyMode(ILogService logService) : base(logService) { }
        

        #endregion
        

        #region Button states

        public override void OnAdjustVolumePressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            // Only key-down acts, so a single press leaves the mode once; the matching key-up
            // reaches a handler that does nothing.
            if (isKeyDown)
                this.ReturnToStandardMode(buttonBoardService);
        }
        

        public override void OnAuxHandsetToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
                this.ReturnToStandardMode(buttonBoardService);
        }
        

        public override void OnAuxHoldToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
                this.ReturnToStandardMode(buttonBoardService);
        }
        

        public override void OnC2CDndPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
                this.ReturnToStandardMode(buttonBoardService);
        }
        

        public override void OnAuxMenuToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
                this.ReturnToStandardMode(buttonBoardService);
        }
        

        public override void OnAuxMicToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
                this.ReturnToStandardMode(buttonBoardService);
        }
        

        public override void OnAuxReleaseToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
                this.ReturnToStandardMode(buttonBoardService);
        }
        

        public override void OnAuxTransferToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
                this.ReturnToStandardMode(buttonBoardService);
        }
        

        public override void OnButtonBoardShoutDownSilenceAdjustVolumeToggleButtonPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
                this.ReturnToStandardMode(buttonBoardService);
        }
        

        public override void OnC2CMutePressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
                this.ReturnToStandardMode(buttonBoardService);
        }
        

        public override void OnC2CPrivacyPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
                this.ReturnToStandardMode(buttonBoardService);
        }
        

        public override void OnConferencePressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
                this.ReturnToStandardMode(buttonBoardService);
        }
        

        public override void OnDialPadLaunchPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
                this.ReturnToStandardMode(buttonBoardService);
        }
        

        [Obsolete("Dynamic intercom flyout no longer exists")]
        public override void OnIntercomDirectoryPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            // Still overridden despite being obsolete, so if this event arrives it cancels the
            // mode like any other button.
            if (isKeyDown)
                this.ReturnToStandardMode(buttonBoardService);
        }
        

        public override void OnEmptyButtonPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
                this.ReturnToStandardMode(buttonBoardService);
        }
        

        public override void OnGoToPagePressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            // This is the only handler here that does not call ReturnToStandardMode; it passes
            // RingDownPrivacy to GoToPage, so the page change is made with this mode rather than
            // Standard.
            if (isKeyDown)
                this.GoToPage(buttonBoardButton, buttonBoardService, ButtonBoardMode.RingDownPrivacy);
        }
        

        public override void OnGroupButtonPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
                this.ReturnToStandardMode(buttonBoardService);
        }
        

        public override void OnIntercomDndPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
                this.ReturnToStandardMode(buttonBoardService);
        }
        

        public override void OnPbxButtonPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown, bool isSpeedDial)
        {
            if (isKeyDown)
                this.ReturnToStandardMode(buttonBoardService);
        }
        

        public override void OnPbxFloatButtonPressed(PbxCache pbxCache, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
                this.ReturnToStandardMode(buttonBoardService);
        }
        

        public override void OnPlaybackPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
                this.ReturnToStandardMode(buttonBoardService);
        }
        

        /// <summary>
        /// Pressing the ring-down privacy button a second time also returns to standard mode, so it
        /// behaves as a toggle.
        /// </summary>
        public override void OnRingDownPrivacyPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
                this.ReturnToStandardMode(buttonBoardService);
        }
        

        public override void OnSilenceShoutPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
                this.ReturnToStandardMode(buttonBoardService);
        }
        

        public override void OnTraderButtonPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                // The cache is looked up by the pressed button's mapping Id and is used both for
                // its view model and for its current ring-down state.
                ITraderButtonStateCache traderItem = buttonBoardService.StateService.GetButtonStateCache(buttonBoardButton.Mapping.Id);

                RingDownViewModel rdItem = traderItem.ButtonViewModel as RingDownViewModel;
                // Privacy flips only for a ring-down view model whose state is not Offline, PRing,
                // IHold, UHold or UBusy. For example, a button in UHold keeps its Privacy value,
                // but the connect step below still runs for it.
                if (rdItem != null &&
                    traderItem.GetCurrentState() != RingDownState.Offline &&
                    traderItem.GetCurrentState() != RingDownState.PRing &&
                    traderItem.GetCurrentState() != RingDownState.IHold &&
                    traderItem.GetCurrentState() != RingDownState.UHold &&
                    traderItem.GetCurrentState() != RingDownState.UBusy)
                    rdItem.Privacy = !rdItem.Privacy;

                // simulate the trader button being pressed
                RingDownViewModel rd = traderItem.ButtonViewModel as RingDownViewModel;
                // Connect runs for any ring-down button that is not Offline, including the held
                // and busy states where privacy was left alone. Because the privacy toggle comes
                // first, Privacy already holds its new value when the command executes.
                if (rd != null &&
                    traderItem.GetCurrentState() != RingDownState.Offline)
                    rd.ConnectButtonCommand.Execute(null);

                // The return to standard mode happens even when the pressed button is not a
                // ring-down button, so a non-ring-down trader press just cancels the mode.
                this.ReturnToStandardMode(buttonBoardService);
            }
        }
        

        public override void OnTraderFloatButtonPressed(TraderCache traderCache, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                // simulate the trader button being pressed
                RingDownViewModel rd = buttonBoardService.StateService.GetButtonStateCache(traderCache.C9Ref).ButtonViewModel as RingDownViewModel;
                // The float path differs from the trader button path: it never toggles Privacy and
                // has no state check, so connect runs for any ring-down view model, even one that
                // is offline.
                if (rd != null)
                    rd.ConnectButtonCommand.Execute(null);

                this.ReturnToStandardMode(buttonBoardService);
            }
        }
        

        /// <summary>
        /// Left empty because the mode has nothing to release when it is left.
        /// </summary>
        public override void OnUnload(IButtonBoardService buttonBoardService)
        {
        }

        #endregion
        

        #region Mode Handling

        /// <summary>
        /// Tells the board that RingDownPrivacy is the active mode while this instance is in use.
        /// </summary>
        public override ButtonBoardMode Mode => ButtonBoardMode.RingDownPrivacy;
        

        protected override void ReturnToStandardMode(IButtonBoardService buttonBoardService)
        {
            // Passes RingdownPrivacyToggle as the button type to GoToMode, the same way the
            // silence-shout mode passes SilenceAll when its Silence All handler returns to
            // Standard.
            this.GoToMode(buttonBoardService, ButtonBoardMode.Standard, ButtonType.RingdownPrivacyToggle);
        }

        #endregion
    }
}
