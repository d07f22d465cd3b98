/*
 * The shared base for button board modes. It declares every event handler a mode has to supply and
 * carries the logic for switching between modes. A mode change goes through the factory: GetMode
 * looks up the mode instance, SetCurrentMode unloads the outgoing mode, and the new mode then
 * redraws the buttons held in storage. Presses are handed to the button that was hit, together
 * with the current mode. The GoToPage helper parses a page number from a button's mapping id,
 * stores it, and redraws the board in the target mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C9ButtonBoard.Contracts;
using DalbeDex.Common.Models;
using DrameNix.Contracts;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.UsbNew.Modes
{
    /// <summary>
    /// Subclasses supply Mode, the event handlers, and SyncBoardButtons, which defines which
    /// buttons go into storage.
    /// </summary>
    public abstract class ButtonBoardModeBase : IButtonBoardMode
    {
        public abstract ButtonBoardMode Mode { get; }

        protected ILogService LogService { get; set; }

        public ButtonBoardModeBase(ILogService logService)
        {
            LogService = logService;
        }
        /// <summary>
        /// Hands the press to the button itself and passes this mode along. A null button, meaning
        /// no button mapped at that index, is silently ignored.
        /// </summary>
        public void OnButtonPressed(IButtonBoardButton button, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (button != null)
            {
                button.OnButtonPressed(buttonBoardService, this, isKeyDown);
            }
        }
        /// <summary>
        /// These abstract handlers are the full set of events that each concrete mode has to decide
        /// on: act, switch mode, ignore, or throw.
        /// </summary>
        public abstract void OnUnload(IButtonBoardService buttonBoardService);
        public abstract void OnTraderItemUpdated(string c9ref, IButtonBoardService buttonBoardService, bool requireFloatUpdate);
        public abstract void OnPbxItemUpdated(IPbxCallItem item, IEnumerable<PbxButtonBoxPrintItem> printItems, IButtonBoardService buttonBoardService, bool isDisconnected, bool requireFloatUpdate);
        public abstract void OnPbxItemsUpdated(IButtonBoardService buttonBoardService);
        public abstract void OnGroupItemUpdated(string c9ref, IButtonBoardService buttonBoardService);
        public abstract void Refresh(IButtonBoardService buttonBoardService);
        public abstract void RefreshReplay(IButtonBoardService buttonBoardService);
        public abstract void OnButtonBoardShoutDownSilenceAdjustVolumeToggleButtonPressed(IButtonBoardService buttonBoardService, bool isKeyDown);
        public abstract void OnPlaybackPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown);

        public abstract void OnIntercomDndPressed(IButtonBoardService buttonBoardService, bool isKeyDown);

        public abstract void OnC2CPrivacyPressed(IButtonBoardService buttonBoardService, bool isKeyDown);

        [Obsolete("Dynamic intercom flyout no longer exists")]
        public abstract void OnIntercomDirectoryPressed(IButtonBoardService buttonBoardService, bool isKeyDown);

        public abstract void OnButtonBoardIndexButtonPressed(IButtonBoardService buttonBoardService, bool isKeyDown);

        public abstract void OnSilenceAllAudioBroadcast(IButtonBoardService buttonBoardService, bool isKeyDown);

        public abstract void OnAuxHandsetToggled(IButtonBoardService buttonBoardService, bool isKeyDown);

        public abstract void OnAuxTransferToggled(IButtonBoardService buttonBoardService, bool isKeyDown);

        public abstract void OnAuxHoldToggled(IButtonBoardService buttonBoardService, bool isKeyDown);

        public abstract void OnAuxReleaseToggled(IButtonBoardService buttonBoardService, bool isKeyDown);

        public abstract void OnAuxMicToggled(IButtonBoardService buttonBoardService, bool isKeyDown);

        public abstract void OnAuxUpArrowToggled(IButtonBoardService buttonBoardService, bool isKeyDown);

        public abstract void OnAuxDownArrowToggled(IButtonBoardService buttonBoardService, bool isKeyDown);

        public abstract void OnAuxMenuToggled(IButtonBoardService buttonBoardService, bool isKeyDown);

        public abstract void OnAdjustVolumePressed(IButtonBoardService buttonBoardService, bool isPressed);

        public abstract void OnSilenceShoutPressed(IButtonBoardService buttonBoardService, bool isPressed);

        public abstract void OnSilenceAllPressed(IButtonBoardService buttonBoardService, bool isPressed);

        public abstract void OnC2CMutePressed(IButtonBoardService buttonBoardService, bool isKeyDown);

        public abstract void OnFocusModePressed(IButtonBoardService buttonBoardService, bool isKeyDown);

        public abstract void OnTraderButtonPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown);

        public abstract void OnPbxButtonPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown, bool isSpeedDial);

        public abstract void OnGoToPagePressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown);

        public abstract void OnIntercomDndUpdated(IButtonBoardService buttonBoardService);

        public abstract void OnC2CPrivacyUpdated(IButtonBoardService buttonBoardService);

        public abstract void PressButton(int buttonBoxIndex, IButtonBoardService buttonBoardService, bool isKeyDown);

        public abstract void OnTraderFloatButtonPressed(TraderCache traderCache, IButtonBoardService buttonBoardService, bool isKeyDown);
        public abstract void OnPbxFloatButtonPressed(PbxCache pbxCache, IButtonBoardService buttonBoardService, bool isKeyDown);

        public abstract void OnDialPadLaunchPressed(IButtonBoardService buttonBoardService, bool isKeyDown);

        public abstract void OnEmptyButtonPressed(IButtonBoardService buttonBoardService, bool isKeyDown);

        public abstract void OnGroupButtonPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown);

        public abstract void OnRingdownPrivacyUpdated(IButtonBoardService buttonBoardService);

        public abstract void OnDialPadStateUpdated(IButtonBoardService buttonBoardService);

        public abstract void OnConferencePressed(IButtonBoardService buttonBoardService, bool isKeyDown);
        
        public abstract void OnRingDownPrivacyPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown);
        public abstract void OnC2CDndPressed(IButtonBoardService buttonBoardService, bool isKeyDown);
        public abstract void OnC2CDnDChanged(IButtonBoardService buttonBoardService);

        /// <summary>
        /// Each mode fills Storage.CurrentButtons with its own layout here. Refresh
        /// implementations, such as the menu mode's, call it before they redraw the buttons.
        /// </summary>
        protected abstract void SyncBoardButtons(IButtonBoardService buttonBoardService);

        [Obsolete("Dynamic intercom flyout no longer exists")]
        public abstract void OnIntercomDirectoryButtonChanged(IButtonBoardService buttonBoardService);

        /// <summary>
        /// Subclasses can override this when leaving a mode needs extra steps. The base version is
        /// just a full switch to Standard mode.
        /// </summary>
        protected virtual void ReturnToStandardMode(IButtonBoardService buttonBoardService)
        {
            GoToMode(buttonBoardService, ButtonBoardMode.Standard);
        }

        /// <summary>
        /// Does a full mode switch: it looks up the shared instance, makes it current (the factory
        /// unloads the old mode if it is a different one), and then lets the new mode resync and
        /// redraw.
        /// </summary>
        public void GoToMode(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
        {
            var nextMode = buttonBoardService.Factory.GetMode(mode) ;
            buttonBoardService.Factory.SetCurrentMode(nextMode, buttonBoardService);

            // The refresh runs after SetCurrentMode, so the new mode is already current when its
            // buttons redraw.
            nextMode.Refresh(buttonBoardService);
        }

        /// <summary>
        /// Does a partial switch: it changes the current mode but does not call Refresh. Only
        /// buttons already in storage whose ButtonType is in types are redrawn, and they are drawn
        /// with the new mode's Mode.
        /// </summary>
        public void GoToMode(IButtonBoardService buttonBoardService, ButtonBoardMode mode, params ButtonType[] types)
        {
            var nextMode = buttonBoardService.Factory.GetMode(mode);
            buttonBoardService.Factory.SetCurrentMode(nextMode, buttonBoardService);

            // The buttons are not resynced, so this filter runs over the previous layout. If types
            // is empty, the mode changes but no button is redrawn.
            var buttons = buttonBoardService.Storage.CurrentButtons.Where(c => types.Contains(c.ButtonType));

            foreach (var button in buttons)
            {
                button.Refresh(buttonBoardService, nextMode.Mode);
            }
        }

        /// <summary>
        /// Mapping.Id has to contain a "-" followed by an integer. For example, an id of "x-3" sets
        /// CurrentPage to 3 and then redraws the board in nextMode, which is Standard by default.
        /// </summary>
        protected void GoToPage(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, ButtonBoardMode nextMode = ButtonBoardMode.Standard)
        {
            var id = buttonBoardButton.Mapping.Id;
            // Takes the text after the first hyphen; for "x-3-y" that is "3". An id with no hyphen
            // makes the [1] index throw. Text that is not numeric leaves the page and the mode
            // unchanged.
            if (int.TryParse(id.Split("-".ToCharArray())[1], out var index))
            {
                buttonBoardService.Storage.CurrentPage = index;

                // Switches only when the target differs from the current mode. If the mode is
                // already right, the page change is just redrawn without an unload.
                if (buttonBoardService.Factory.CurrentMode.Mode != nextMode)
                {
                    buttonBoardService.Factory.SetCurrentMode(buttonBoardService.Factory.GetMode(nextMode), buttonBoardService);
                }
                
                // Refreshes whichever mode is now current, so the new CurrentPage is applied even
                // when the mode did not change.
                buttonBoardService.Factory.CurrentMode.Refresh(buttonBoardService);
            }
        }
    }
}
