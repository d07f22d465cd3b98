/*
 * The menu layout for the USB button board: it shows five action buttons and fills the remaining
 * positions with empty buttons, and on key-down it moves the board to another mode. Refresh
 * installs this mode's button list into the shared Storage.CurrentButtons and then redraws each
 * button as Menu. PressButton maps a raw box index to a board button and hands it to the base
 * class, which passes the press to that button. Most keys either leave for a specific mode or
 * return to Standard. Actions that do not belong on the menu throw InvalidOperationException, and
 * data-update notifications are ignored while the menu is showing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C9ButtonBoard.Contracts;
using DalbeDex.Common.Models;
using DrameNix.Contracts;
using QuabeVia.Components.ButtonBoard.UsbNew.Buttons;
using NuGet;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.UsbNew.Modes
{
    /// <summary>
    /// The factory creates one instance of this mode and reuses it, so the button list built in the
    /// constructor lasts for the life of the factory.
    /// </summary>
    public class ButtonBoardMenuMode : ButtonBoardModeBase
    {
        /// <summary>
        /// Holds the fixed menu layout: 24 buttons, one for each board index from 1 to 24. The same
        /// instances are copied into storage on every sync.
        /// </summary>
        private readonly List<IButtonBoardButton> _menuBoardButtons;

        public ButtonBoardMenuMode(ILogService logService) : base(logService)
        {
            // Sets up the five action buttons at board indices 1 to 5, with ids "1" to "5". They
            // all use MappingType.Menu, so each one is drawn as a menu entry.
            _menuBoardButtons = new List<IButtonBoardButton>
            {
                new ButtonBoardIndexButton().Initialize(new Mapping<ButtonBoardIndexButton>(LogService, "1", 1, false, false, MappingType.Menu)),
                new ButtonBoardAdjustVolumeButton().Initialize(new Mapping<ButtonBoardAdjustVolumeButton>(LogService, "2", 2, false, false, MappingType.Menu)),
                new ButtonBoardSilenceAllAudioBroadcastButton().Initialize(new Mapping<ButtonBoardSilenceAllAudioBroadcastButton>(LogService, "3", 3, false, false, MappingType.Menu)),
                new ButtonBoardShoutDownSilenceButton().Initialize(new Mapping<ButtonBoardShoutDownSilenceButton>(LogService, "4", 4, false, false, MappingType.Menu)),
                new ButtonBoardC2CMuteButton().Initialize(new Mapping<ButtonBoardC2CMuteButton>(LogService, "5", 5, false, false, MappingType.Menu))
            };

            // Fills board indices 6 to 24 with empty buttons (19 of them), since the loop stops
            // before 25. This way every position on the board has a button, and a press there
            // still finds a match.
            for (var i = 6; i < 25; i++)
            {
                // Empty buttons get an empty id and MappingType.ButtonBoardEmpty. Only their board
                // index tells them apart.
                _menuBoardButtons.Add(new ButtonBoardEmptyButton().Initialize(new Mapping<ButtonBoardIndexButton>(LogService, string.Empty, i, false, false, MappingType.ButtonBoardEmpty)));
            }
        }

        /// <summary>
        /// The factory's dictionary and the button refresh calls both use this value to tell that
        /// the menu is the current mode.
        /// </summary>
        public override ButtonBoardMode Mode => ButtonBoardMode.Menu;

        /// <summary>
        /// Reacts only on key-down, so the key-up that follows the same press does nothing. The
        /// other handlers in this class follow the same rule.
        /// </summary>
        public override void OnAdjustVolumePressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown) GoToMode(buttonBoardService, ButtonBoardMode.AdjustVolume);
        }

        /// <summary>
        /// The up and down arrow keys do nothing while the menu is showing. Every other aux key
        /// returns to Standard.
        /// </summary>
        public override void OnAuxDownArrowToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
        }

        public override void OnDialPadStateUpdated(IButtonBoardService buttonBoardService)
        {
        }

        /// <summary>
        /// A do-not-disturb press has no meaning on the menu, so it throws if it reaches this mode.
        /// </summary>
        public override void OnC2CDndPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Any aux key listed here closes the menu and goes back to Standard mode, which rebuilds
        /// the standard button layout through that mode's Refresh.
        /// </summary>
        public override void OnAuxHandsetToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown) GoToMode(buttonBoardService, ButtonBoardMode.Standard);
        }

        public override void OnAuxHoldToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown) GoToMode(buttonBoardService, ButtonBoardMode.Standard);
        }

        public override void OnAuxMenuToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown) GoToMode(buttonBoardService, ButtonBoardMode.Standard);
        }

        public override void OnAuxMicToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown) GoToMode(buttonBoardService, ButtonBoardMode.Standard);
        }

        public override void OnAuxReleaseToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown) GoToMode(buttonBoardService, ButtonBoardMode.Standard);
        }

        public override void OnAuxTransferToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown) GoToMode(buttonBoardService, ButtonBoardMode.Standard);
        }

        public override void OnAuxUpArrowToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
        }

        /// <summary>
        /// The menu's index button opens Index mode. GoToMode then refreshes that mode so its
        /// buttons replace the menu's buttons.
        /// </summary>
        public override void OnButtonBoardIndexButtonPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown) GoToMode(buttonBoardService, ButtonBoardMode.Index);
        }

        public override void OnButtonBoardShoutDownSilenceAdjustVolumeToggleButtonPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Unlike OnSilenceAllAudioBroadcast, which handles button 3 on this menu, the plain
        /// silence-all action is not accepted here.
        /// </summary>
        public override void OnSilenceAllPressed(IButtonBoardService buttonBoardService, bool isPressed)
        {
            throw new InvalidOperationException();
        }

        public override void OnC2CMutePressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown) GoToMode(buttonBoardService, ButtonBoardMode.C2CMute);
        }

        public override void OnFocusModePressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown) GoToMode(buttonBoardService, ButtonBoardMode.Standard);
        }

        public override void OnC2CPrivacyPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            throw new InvalidOperationException();
        }

        public override void OnC2CPrivacyUpdated(IButtonBoardService buttonBoardService)
        {
        }

        public override void OnConferencePressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            throw new InvalidOperationException();
        }

        public override void OnDialPadLaunchPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            throw new InvalidOperationException();
        }

        [Obsolete("Dynamic intercom flyout no longer exists")]
        public override void OnIntercomDirectoryPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            throw new InvalidOperationException();
        }

        [Obsolete("Dynamic intercom flyout no longer exists")]
        public override void OnIntercomDirectoryButtonChanged(IButtonBoardService buttonBoardService)
        {
        }

        /// <summary>
        /// Pressing any of the blank positions (indices 6 to 24) closes the menu and returns to
        /// Standard mode.
        /// </summary>
        public override void OnEmptyButtonPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown) GoToMode(buttonBoardService, ButtonBoardMode.Standard);
        }

        public override void OnGoToPagePressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            throw new InvalidOperationException();
        }

        public override void OnGroupButtonPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            throw new InvalidOperationException();
        }

        public override void OnGroupItemUpdated(string c9ref, IButtonBoardService buttonBoardService)
        {
        }

        public override void OnIntercomDndPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            throw new InvalidOperationException();
        }

        public override void OnIntercomDndUpdated(IButtonBoardService buttonBoardService)
        {
        }

        public override void OnPbxButtonPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown, bool isSpeedDial)
        {
            throw new InvalidOperationException();
        }

        public override void OnPbxFloatButtonPressed(PbxCache pbxCache, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            throw new InvalidOperationException();
        }

        public override void OnPbxItemsUpdated(IButtonBoardService buttonBoardService)
        {
        }

        public override void OnPbxItemUpdated(IPbxCallItem item, IEnumerable<PbxButtonBoxPrintItem> printItems, IButtonBoardService buttonBoardService, bool isDisconnected, bool requireFloatUpdate)
        {
        }

        public override void OnPlaybackPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            throw new InvalidOperationException();
        }

        public override void OnRingDownPrivacyPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            throw new InvalidOperationException();
        }

        public override void OnRingdownPrivacyUpdated(IButtonBoardService buttonBoardService)
        {
        }

        /// <summary>
        /// Toggles broadcast volume through the broadcast service, then closes the menu. The
        /// service call comes first, so the toggle is issued before the menu closes.
        /// </summary>
        public override void OnSilenceAllAudioBroadcast(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                buttonBoardService.BroadcastService.TurnOnOffVolumeAsync();
                GoToMode(buttonBoardService, ButtonBoardMode.Standard);
            }
        }

        public override void OnSilenceShoutPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown) GoToMode(buttonBoardService, ButtonBoardMode.SilenceShout);
        }

        public override void OnTraderButtonPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            throw new InvalidOperationException();
        }

        public override void OnTraderFloatButtonPressed(TraderCache traderCache, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            throw new InvalidOperationException();
        }

        public override void OnTraderItemUpdated(string c9ref, IButtonBoardService buttonBoardService, bool requireFloatUpdate)
        {
        }

        public override void OnC2CDnDChanged(IButtonBoardService buttonBoardService)
        {
        }

        public override void OnUnload(IButtonBoardService buttonBoardService)
        {
        }

        /// <summary>
        /// Maps a raw USB box index to a board index using Usb.TraderButton.FromBitArrayIndex with
        /// 1 as its second argument. It then finds the matching button in the current layout.
        /// </summary>
        public override void PressButton(int buttonBoxIndex, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            var buttonIndex = Usb.TraderButton.FromBitArrayIndex(buttonBoxIndex, 1);
            // Searches storage rather than _menuBoardButtons, so the press works against whatever
            // layout was last synced. If no button has that board index, this gives null.
            var button = buttonBoardService.Storage.CurrentButtons.FirstOrDefault(b => b.Mapping.BoardIndex == buttonIndex);
            
            // A null button is passed straight on; the base OnButtonPressed ignores it, so a press
            // at an unmapped index does nothing.
            OnButtonPressed(button, buttonBoardService, isKeyDown);
        }

        /// <summary>
        /// Rebuilds and redraws the board for the menu. GoToMode calls this right after this mode
        /// becomes current.
        /// </summary>
        public override void Refresh(IButtonBoardService buttonBoardService)
        {
            // The sync has to run before the loop. Otherwise the buttons left in storage by the
            // previous mode would be redrawn as Menu instead of the menu's own buttons.
            SyncBoardButtons(buttonBoardService);

            foreach (var button in buttonBoardService.Storage.CurrentButtons)
            {
                button.Refresh(buttonBoardService, Mode);
            }
        }

        public override void RefreshReplay(IButtonBoardService buttonBoardService)
        {
        }

        /// <summary>
        /// Replaces the shared storage contents with the menu's fixed buttons, which is how the
        /// menu takes over the board.
        /// </summary>
        protected override void SyncBoardButtons(IButtonBoardService buttonBoardService)
        {
            // Clears the list first so that no button from the previous mode stays beside the 24
            // menu buttons.
            buttonBoardService.Storage.CurrentButtons.Clear();

            buttonBoardService.Storage.CurrentButtons.AddRange(_menuBoardButtons);

            // NOTE: Since these are all static buttons, we don't have to call Button.Initialize() again
        }
    }
}
