/*
 * Builds the button board's menu screen: a fixed set of 24 buttons, with five function buttons on
 * board indexes 1 to 5 and empty slots on 6 to 24. Refresh copies these buttons into the service's
 * button storage and then redraws them in Menu mode. Hardware presses come in through PressButton,
 * which finds the stored button for the board index and lets the base class hand the press to it.
 * On key-down, each press handler either moves to another mode through GoToMode, does nothing, or
 * throws InvalidOperationException for a press kind the menu does not accept. Item and state
 * updates are ignored while the menu is current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Elements.Buttons;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.Services.Mapping;
using C9ButtonBoard.Contracts.Services.Pbx;
using C9ButtonBoard.Contracts.Modes;
using C9ButtonBoard.Elements.Buttons;
using C9ButtonBoard.Elements.Buttons.Function;
using C9ButtonBoard.Services.Mapping;
using C9CallTypes.Pbx.Contracts;
using C9Logging.Contracts;
using DrameNix.Common.Extensions;

namespace C9ButtonBoard.Modes
{
    public class ButtonBoardMenuMode : ButtonBoardModeBase
    {
        /// <summary>
        /// Built once per instance and never changed afterwards. SyncBoardButtons adds these same
        /// object references to storage on every refresh rather than copies, so storage and this
        /// list share the button objects.
        /// </summary>
        readonly List<IButtonBoardButton> _menuBoardButtons;

        public ButtonBoardMenuMode(ILogService logService) : base(logService)
        {
            // Each function button gets a Function mapping whose id text matches its board index,
            // "1" to "5", so the index button sits on 1 and the C2C mute button on 5.
            _menuBoardButtons = new List<IButtonBoardButton>
            {
                new ButtonBoardIndexButton().Initialize(new Mapping<ButtonBoardIndexButton>(LogService, "1", 1, false, false, MappingType.Function)),
                new ButtonBoardAdjustVolumeButton().Initialize(new Mapping<ButtonBoardAdjustVolumeButton>(LogService,
                    "2", 2, false, false, MappingType.Function)),
                new ButtonBoardSilenceAllAudioBroadcastButton().Initialize(new Mapping<ButtonBoardSilenceAllAudioBroadcastButton>(LogService,
                    "3", 3, false, false, MappingType.Function)),
                new ButtonBoardShoutDownSilenceButton().Initialize(new Mapping<ButtonBoardShoutDownSilenceButton>(LogService,
                    "4", 4, false, false, MappingType.Function)),
                new ButtonBoardC2CMuteButton().Initialize(new Mapping<ButtonBoardC2CMuteButton>(LogService,
                    "5", 5, false, false, MappingType.Function))
            };

            // Fills the rest of the board: i runs from 6 to 24, adding 19 empty slots. Together
            // with the five function buttons that gives 24 entries, one for each board index from
            // 1 to 24. Empty slots carry an empty id and MappingType.Empty.
            for (var i = 6; i < 25; i++)
            {
                this._menuBoardButtons.Add(new ButtonBoardEmptyButton().Initialize(new Mapping<ButtonBoardIndexButton>(LogService, "", i,
                    false, false, MappingType.Empty)));
            }
        }
        /// <summary>
        /// Passed to each button's Refresh in Refresh below, and used as the key under which the
        /// factory stores this mode.
        /// </summary>
        public override ButtonBoardMode Mode => ButtonBoardMode.Menu;

        /// <summary>
        /// Acts only on key-down, so the key-up that ends the same press does nothing here; every
        /// handler below that switches modes follows the same rule.
        /// </summary>
        public override void OnAdjustVolumePressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
                GoToMode(buttonBoardService, ButtonBoardMode.AdjustVolume);
        }

        /// <summary>
        /// The arrow keys have no menu function, so both up and down presses are ignored.
        /// </summary>
        public override void OnAuxDownArrowToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
        }

        /// <summary>
        /// Dial pad state changes need no redraw while the menu is shown.
        /// </summary>
        public override void OnDialPadStateUpdated(IButtonBoardService buttonBoardService)
        {
        }

        /// <summary>
        /// Rejected with InvalidOperationException rather than ignored, as are the other press
        /// kinds below that throw; the exception reaches the caller of the handler.
        /// </summary>
        public override void OnC2CDndPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Every aux key except the arrows leaves the menu for Standard mode. This includes the
        /// menu key itself, so pressing menu again closes the menu.
        /// </summary>
        public override void OnAuxHandsetToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
                GoToMode(buttonBoardService, ButtonBoardMode.Standard);
        }

        public override void OnAuxHoldToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
                GoToMode(buttonBoardService, ButtonBoardMode.Standard);
        }

        public override void OnAuxMenuToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
                GoToMode(buttonBoardService, ButtonBoardMode.Standard);
        }

        public override void OnAuxMicToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
                GoToMode(buttonBoardService, ButtonBoardMode.Standard);
        }

        public override void OnAuxReleaseToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
                GoToMode(buttonBoardService, ButtonBoardMode.Standard);
        }

        public override void OnAuxTransferToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
                GoToMode(buttonBoardService, ButtonBoardMode.Standard);
        }

        public override void OnAuxUpArrowToggled(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
        }

        /// <summary>
        /// Opens Index mode, reached from the button on board index 1.
        /// </summary>
        public override void OnButtonBoardIndexButtonPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
                GoToMode(buttonBoardService, ButtonBoardMode.Index);
        }

        public override void OnButtonBoardShoutDownSilenceAdjustVolumeToggleButtonPressed(IButtonBoardService buttonBoardService,
            bool isKeyDown)
        {
            throw new InvalidOperationException();
        }


        public override void OnSilenceAllPressed(IButtonBoardService buttonBoardService, bool isPressed)
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Opens MuteC2C mode, reached from the button on board index 5.
        /// </summary>
        public override void OnC2CMutePressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
                GoToMode(buttonBoardService, ButtonBoardMode.MuteC2C);
        }

        /// <summary>
        /// The focus mode key also closes the menu back to Standard mode.
        /// </summary>
        public override void OnFocusModePressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
                GoToMode(buttonBoardService, ButtonBoardMode.Standard);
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
        /// Pressing any of the 19 empty slots closes the menu back to Standard mode.
        /// </summary>
        public override void OnEmptyButtonPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
                GoToMode(buttonBoardService, ButtonBoardMode.Standard);
        }

        public override void OnGoToPagePressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            throw new InvalidOperationException();
        }

        public override void OnGroupButtonPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Item updates need no redraw here, because the menu board holds only the fixed buttons
        /// built in the constructor.
        /// </summary>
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

        public override void OnPbxFloatButtonPressed(Contracts.Elements.Buttons.Cache.IPbxFloatCache pbxCache, IButtonBoardService buttonBoardService,
            bool isKeyDown)
        {
            throw new InvalidOperationException();
        }

        public override void OnPbxItemsUpdated(IButtonBoardService buttonBoardService)
        {
        }

        public override void OnPbxItemUpdated(IPbxCallItem item, IEnumerable<PbxButtonBoxPrintItem> printItems,
            IButtonBoardService buttonBoardService, bool isDisconnected, bool requireFloatUpdate)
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
        /// Unlike the other switches, this handler also does work of its own: it asks the broadcast
        /// service to turn the volume on or off. It then returns to Standard mode instead of
        /// opening another mode.
        /// </summary>
        public override void OnSilenceAllAudioBroadcast(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
            {
                buttonBoardService.BroadcastService.TurnOnOffVolumeAsync();
                GoToMode(buttonBoardService, ButtonBoardMode.Standard);
            }
        }

        /// <summary>
        /// Opens Silence mode.
        /// </summary>
        public override void OnSilenceShoutPressed(IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            if (isKeyDown)
                GoToMode(buttonBoardService, ButtonBoardMode.Silence);
        }

        public override void OnTraderButtonPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            throw new InvalidOperationException();
        }

        public override void OnTraderFloatButtonPressed(Contracts.Elements.Buttons.Cache.ITraderFloatCache traderCache, IButtonBoardService buttonBoardService,
            bool isKeyDown)
        {
            throw new InvalidOperationException();
        }

        public override void OnTraderItemUpdated(string c9ref, IButtonBoardService buttonBoardService,
            bool requireFloatUpdate)
        {
        }

        public override void OnC2CDnDChanged(IButtonBoardService buttonBoardService)
        {
        }

        public override void OnUnload(IButtonBoardService buttonBoardService)
        {
        }

        /// <summary>
        /// Converts the raw button-box index to a board index with TraderButton.FromBitArrayIndex
        /// and picks the first stored button with that board index. If no button matches, button is
        /// null and the base OnButtonPressed does nothing.
        /// </summary>
        public override void PressButton(int buttonBoxIndex, IButtonBoardService buttonBoardService, bool isKeyDown)
        {
            var buttonIndex = Contracts.USB.TraderButton.FromBitArrayIndex(buttonBoxIndex,1);
            var button = buttonBoardService.Storage.CurrentButtons.FirstOrDefault(b => b.Mapping.BoardIndex == buttonIndex);
            OnButtonPressed(button, buttonBoardService, isKeyDown);
        }

        /// <summary>
        /// Storage must hold the menu buttons before the loop runs, so SyncBoardButtons comes
        /// first. Each button is then refreshed with Mode, which is Menu.
        /// </summary>
        public override void Refresh(IButtonBoardService buttonBoardService)
        {
            SyncBoardButtons(buttonBoardService);

            foreach (var button in buttonBoardService.Storage.CurrentButtons)
            {
                button.Refresh(buttonBoardService, Mode);
            }
        }

        /// <summary>
        /// Replay refresh has nothing to redraw on the menu.
        /// </summary>
        public override void RefreshReplay(IButtonBoardService buttonBoardService)
        {
        }

        /// <summary>
        /// Clears whatever the previous mode left in storage, then adds the 24 menu buttons in list
        /// order, so storage runs from board index 1 to 24.
        /// </summary>
        protected override void SyncBoardButtons(IButtonBoardService buttonBoardService)
        {
            buttonBoardService.Storage.CurrentButtons.Clear();
            buttonBoardService.Storage.CurrentButtons.AddRange(_menuBoardButtons);
        }
    }
}
