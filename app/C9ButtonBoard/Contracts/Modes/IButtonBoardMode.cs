/*
 * One behaviour set per ButtonBoardMode: an implementation receives every press, data update and
 * refresh request and decides what the board does while that mode is active. No member stores the
 * board service; each method takes an IButtonBoardService argument, so a mode acts on whichever
 * service calls it. Press handlers take an isKeyDown or isPressed flag, so each handler is called
 * for both the down and the up edge and must tell them apart. GoToMode moves to another mode, and
 * its params overload also passes a set of button types.
 */
using C9ButtonBoard.Contracts.Elements.Buttons;
using C9ButtonBoard.Contracts.Elements.Buttons.Cache;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.Services.Pbx;
using C9CallTypes.Pbx.Contracts;
using System.Collections.Generic;

namespace C9ButtonBoard.Contracts.Modes
{
    public interface IButtonBoardMode
    {
        /// <summary>
        /// The ButtonBoardMode value this implementation stands for.
        /// </summary>
        ButtonBoardMode Mode { get; }

        void OnUnload(IButtonBoardService buttonBoardService);
        /// <summary>
        /// Update callbacks name the changed trader or group item by its c9ref string; a
        /// requireFloatUpdate flag travels with the trader and PBX updates.
        /// </summary>
        void OnTraderItemUpdated(string c9ref, IButtonBoardService buttonBoardService, bool requireFloatUpdate);
        /// <summary>
        /// The PBX update carries the call item, its print items and an isDisconnected flag, while
        /// OnPbxItemsUpdated takes nothing but the service.
        /// </summary>
        void OnPbxItemUpdated(IPbxCallItem item, IEnumerable<PbxButtonBoxPrintItem> printItems, IButtonBoardService buttonBoardService, bool isDisconnected, bool requireFloatUpdate);
        void OnPbxItemsUpdated(IButtonBoardService buttonBoardService);
        void OnGroupItemUpdated(string c9ref, IButtonBoardService buttonBoardService);

        /// <summary>
        /// Determines button behavior when pressed while in this mode.
        /// </summary>
        void OnButtonPressed(IButtonBoardButton button, IButtonBoardService buttonBoardService, bool isKeyDown);

        /// <summary>
        /// Takes a raw button-box index rather than an IButtonBoardButton, unlike OnButtonPressed.
        /// </summary>
        void PressButton(int buttonBoxIndex, IButtonBoardService buttonBoardService, bool isKeyDown);

        /// <summary>
        /// Aux handlers cover the board's fixed keys (handset, transfer, hold, release, mic, the
        /// two arrows and menu), each called with the key edge.
        /// </summary>
        void OnAuxHandsetToggled(IButtonBoardService buttonBoardService, bool isKeyDown);
        void OnAuxTransferToggled(IButtonBoardService buttonBoardService, bool isKeyDown);
        void OnAuxHoldToggled(IButtonBoardService buttonBoardService, bool isKeyDown);
        void OnAuxReleaseToggled(IButtonBoardService buttonBoardService, bool isKeyDown);
        void OnAuxMicToggled(IButtonBoardService buttonBoardService, bool isKeyDown);
        void OnAuxUpArrowToggled(IButtonBoardService buttonBoardService, bool isKeyDown);
        void OnAuxDownArrowToggled(IButtonBoardService buttonBoardService, bool isKeyDown);
        void OnAuxMenuToggled(IButtonBoardService buttonBoardService, bool isKeyDown);

        /// <summary>
        /// These control-key handlers name their edge flag isPressed, where most others use
        /// isKeyDown.
        /// </summary>
        void OnAdjustVolumePressed(IButtonBoardService buttonBoardService, bool isPressed);
        void OnSilenceShoutPressed(IButtonBoardService buttonBoardService, bool isPressed);
        void OnSilenceAllPressed(IButtonBoardService buttonBoardService, bool isPressed);
        void OnC2CMutePressed(IButtonBoardService buttonBoardService, bool isKeyDown);
        void OnFocusModePressed(IButtonBoardService buttonBoardService, bool isKeyDown);
        /// <summary>
        /// Button-specific handlers take the pressed IButtonBoardButton, so the mode can read its
        /// type and mapping; the PBX handler also gets an isSpeedDial flag.
        /// </summary>
        void OnTraderButtonPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown);
        void OnPbxButtonPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown, bool isSpeedDial);
        void OnGoToPagePressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown);
        /// <summary>
        /// Float handlers receive the trader or PBX float cache rather than an IButtonBoardButton.
        /// </summary>
        void OnTraderFloatButtonPressed(ITraderFloatCache traderCache, IButtonBoardService buttonBoardService, bool isKeyDown);
        void OnPbxFloatButtonPressed(IPbxFloatCache pbxCache, IButtonBoardService buttonBoardService, bool isKeyDown);
        void OnDialPadLaunchPressed(IButtonBoardService buttonBoardService, bool isKeyDown);
        void OnEmptyButtonPressed(IButtonBoardService buttonBoardService, bool isKeyDown);
        void Refresh(IButtonBoardService buttonBoardService);

        void RefreshReplay(IButtonBoardService buttonBoardService);
        void OnButtonBoardShoutDownSilenceAdjustVolumeToggleButtonPressed(IButtonBoardService buttonBoardService, bool isPressed);
        void OnPlaybackPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown);
        void OnIntercomDndPressed(IButtonBoardService buttonBoardService, bool isKeyDown);
        void OnC2CPrivacyPressed(IButtonBoardService buttonBoardService, bool isKeyDown);
        void OnIntercomDirectoryPressed(IButtonBoardService buttonBoardService, bool isKeyDown);
        void OnButtonBoardIndexButtonPressed(IButtonBoardService buttonBoardService, bool isKeyDown);
        void OnSilenceAllAudioBroadcast(IButtonBoardService buttonBoardService, bool isKeyDown);
        /// <summary>
        /// These methods have no edge flag; they report state changes (intercom DND, C2C privacy,
        /// intercom directory, ring-down privacy, dial pad, C2C DND) rather than key presses.
        /// </summary>
        void OnIntercomDndUpdated(IButtonBoardService buttonBoardService);
        void OnC2CPrivacyUpdated(IButtonBoardService buttonBoardService);
        void OnIntercomDirectoryButtonChanged(IButtonBoardService buttonBoardService);
        void OnGroupButtonPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown);
        void OnRingdownPrivacyUpdated(IButtonBoardService buttonBoardService);
        void OnDialPadStateUpdated(IButtonBoardService buttonBoardService);
        void OnConferencePressed(IButtonBoardService buttonBoardService, bool isKeyDown);
        void OnRingDownPrivacyPressed(IButtonBoardButton buttonBoardButton, IButtonBoardService buttonBoardService, bool isKeyDown);
        void OnC2CDndPressed(IButtonBoardService buttonBoardService, bool isKeyDown);
        void OnC2CDnDChanged(IButtonBoardService buttonBoardService);
        /// <summary>
        /// Switches to the given mode; the overload also hands over a list of button types.
        /// </summary>
        void GoToMode(IButtonBoardService buttonBoardService, ButtonBoardMode mode);
        void GoToMode(IButtonBoardService buttonBoardService, ButtonBoardMode mode, params ButtonType[] types);
    }
}
