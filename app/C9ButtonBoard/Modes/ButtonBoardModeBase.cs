/*
 * Supplies the shared base for board modes, so that each mode must handle every button press, aux
 * key and item update. The class also adds the common steps for routing a press to a button and
 * for switching between modes. Mode switches go through the service's factory: the target is
 * fetched, made current (which unloads the previous mode), and then refreshed, either fully or
 * only for chosen button types. Page changes set the stored page first and then reuse the same
 * factory calls. The service owns the storage of current buttons, and each mode fills it in
 * SyncBoardButtons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Elements.Buttons;
using C9ButtonBoard.Contracts.Elements.Buttons.Cache;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.Services.Pbx;
using C9ButtonBoard.Contracts.Modes;
using C9CallTypes.Pbx.Contracts;
using C9Logging.Contracts;

namespace C9ButtonBoard.Modes
{
    public abstract class ButtonBoardModeBase : IButtonBoardMode
    {
        /// <summary>
        /// Set once in the constructor; subclasses pass it on, and the menu mode, for example,
        /// hands it to each button mapping.
        /// </summary>
        protected ILogService LogService { get; set; }

        public ButtonBoardModeBase(ILogService logService)
        {
            this.LogService = logService;
        }

        /// <summary>
        /// Passes this mode instance to the button along with the key state, and the button's own
        /// OnButtonPressed decides what follows. A null button is a no-op, such as when PressButton
        /// finds no stored button for an index.
        /// </summary>
        public void OnButtonPressed(IButtonBoardButton button, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            button?.OnButtonPressed(buttonBoardService, this, isKeyDown);
        }

        /// <summary>
        /// Virtual so that a subclass can return somewhere else; by default it calls GoToMode with
        /// Standard.
        /// </summary>
        protected virtual void ReturnToStandardMode(IButtonBoardService buttonBoardService)
        {
            GoToMode(buttonBoardService, ButtonBoardMode.Standard);
        }

        /// <summary>
        /// Order matters here. SetCurrentMode unloads the old mode before the new one becomes
        /// current, and only then does Refresh run, so the new mode fills storage and redraws while
        /// it is already current. If the target is already the current mode, no unload happens, but
        /// Refresh still runs.
        /// </summary>
        public void GoToMode(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
        {
            var nextMode = buttonBoardService.Factory.GetMode(mode);
            buttonBoardService.Factory.SetCurrentMode(nextMode, buttonBoardService);
            nextMode.Refresh(buttonBoardService);
        }

        /// <summary>
        /// A lighter switch that calls neither Refresh nor SyncBoardButtons on the new mode.
        /// Storage keeps the previous mode's buttons, and only those whose ButtonType is in types
        /// are redrawn with the new mode's value; an empty types array redraws nothing.
        /// </summary>
        public void GoToMode(IButtonBoardService buttonBoardService, ButtonBoardMode mode, params ButtonType[] types)
        {
            var nextMode = buttonBoardService.Factory.GetMode(mode);
            buttonBoardService.Factory.SetCurrentMode(nextMode, buttonBoardService);
            foreach (var button in buttonBoardService.Storage.CurrentButtons.Where(c => types.Contains(c.ButtonType)))
            {
                button.Refresh(buttonBoardService, nextMode.Mode);
            }
        }

        /// <summary>
        /// Takes the page number from the second dash-separated part of the button's mapping id, so
        /// "page-3" gives 3 and "page-3-x" also gives 3. If that part is not a number, TryParse
        /// fails and neither the page nor the mode changes.
        /// </summary>
        protected void GoToPage(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService,
            ButtonBoardMode nextMode = ButtonBoardMode.Standard)
        {
            if (int.TryParse(buttonBoardButton.Mapping.Id.Split("-".ToCharArray())[1], out var page))
            {
                buttonBoardService.Storage.CurrentPage = page;
                // Switches only when needed, so staying in the same mode does not run OnUnload.
                // Either way, the current mode is then refreshed so that the new page is shown.
                if (buttonBoardService.Factory.CurrentMode.Mode != nextMode)
                {
                    buttonBoardService.Factory.SetCurrentMode(buttonBoardService.Factory.GetMode(nextMode), buttonBoardService);
                }

                buttonBoardService.Factory.CurrentMode.Refresh(buttonBoardService);
            }
        }

        /// <summary>
        /// Identifies each mode; it is the key the factory looks the mode up by and the value
        /// passed to button refreshes.
        /// </summary>
        public abstract ButtonBoardMode Mode { get; }
        public abstract void OnUnload(IButtonBoardService buttonBoardService);
        public abstract void OnTraderItemUpdated(string c9ref, IButtonBoardService buttonBoardService,
            bool requireFloatUpdate);
        public abstract void OnPbxItemUpdated(IPbxCallItem item, IEnumerable<PbxButtonBoxPrintItem> printItems, IButtonBoardService buttonBoardService, 
            bool isDisconnected, bool requireFloatUpdate);
        public abstract void OnPbxItemsUpdated(IButtonBoardService buttonBoardService);
        public abstract void OnGroupItemUpdated(string c9ref, IButtonBoardService buttonBoardService);
        public abstract void Refresh(IButtonBoardService buttonBoardService);

        public abstract void RefreshReplay(IButtonBoardService buttonBoardService);

        public abstract void OnButtonBoardShoutDownSilenceAdjustVolumeToggleButtonPressed(IButtonBoardService buttonBoardService,
            bool isKeyDown);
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

        public abstract void OnPbxButtonPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown,
            bool isSpeedDial);
        public abstract void OnGoToPagePressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown);
        public abstract void OnIntercomDndUpdated(IButtonBoardService buttonBoardService);
        public abstract void OnC2CPrivacyUpdated(IButtonBoardService buttonBoardService);
        public abstract void PressButton(int buttonBoxIndex, IButtonBoardService buttonBoardService, bool isKeyDown);
        public abstract void OnTraderFloatButtonPressed(ITraderFloatCache traderCache, IButtonBoardService buttonBoardService, bool isKeyDown);
        public abstract void OnPbxFloatButtonPressed(Contracts.Elements.Buttons.Cache.IPbxFloatCache pbxCache, IButtonBoardService buttonBoardService, bool isKeyDown);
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
        /// Called from a mode's Refresh to put that mode's own buttons into storage; the menu mode,
        /// for example, clears storage and adds its fixed list.
        /// </summary>
        protected abstract void SyncBoardButtons(IButtonBoardService buttonBoardService);

        [Obsolete("Dynamic intercom flyout no longer exists")]
        public abstract void OnIntercomDirectoryButtonChanged(IButtonBoardService buttonBoardService);
    }
}
