/*
 * Builds and sends the display packet for one CDT extension key on a button board. Refresh looks
 * up the key's state cache by the mapping id and sends an empty button if there is no cache of the
 * expected type. Otherwise, GeneratePrintPacket starts from the labelled packet that
 * ButtonBox.GetButton returns and takes exactly one branch, chosen from registration, box-on, join
 * status and the current state-machine state. That branch sets the background, border and text
 * colours, the blink rate and the four text lines, and Refresh sends the result to the mapping's
 * page. GeneratePrintPacket is static, so it reads nothing from Mapping, and callers pass the box
 * index and log service in.
 */
namespace C9ButtonBoard.Elements.Buttons.CallType
{
    using Cache;
    using C9Logging.Contracts;
    using MineTra.Components.Gateway;
    using Contracts;
    using Contracts.Services;
    using Contracts.USB;

    /// <summary>
    /// Cloud dial-tone extension key; the branch order sets priority, so unregistered or offline
    /// wins over box-on, which wins over any call state.
    /// </summary>
    public class ButtonBoardCdtExtensionButton : ButtonBoardCdtButtonBase
    {
        public override ButtonType ButtonType => ButtonType.CdtExtension;

        /// <summary>
        /// Rebuilds the packet from the current cache on every call and sends it to the page named
        /// by the mapping.
        /// </summary>
        public override void Refresh(IButtonBoardService buttonBoardService, Contracts.Modes.ButtonBoardMode mode)
        {
            // The `as` cast gives null for a cache of any other type, so that case takes the same
            // empty-button path as a missing cache.
            var state = buttonBoardService.StateService.GetButtonStateCache<C9StateMachine.CdtState>(Mapping.Id) as CloudDialToneTraderButtonStateCache;
            if (state == null)
            {
                // The early return stops any state packet from being built or sent for a key that
                // has no usable cache.
                buttonBoardService.Device.SendToDevice(Mapping.PageIndex, ButtonBoardEmptyButton.MakeEmptyButton(string.Empty, Mapping.ButtonBoxIndex, Mapping.LogService));
                return;
            }
            
            // Mapping's box index and log service are passed explicitly because the static builder
            // cannot reach Mapping itself.
            var burnPacket = GeneratePrintPacket(state, buttonBoardService, Mapping.ButtonBoxIndex, Mapping.LogService);
            buttonBoardService.Device.SendToDevice(Mapping.PageIndex, burnPacket);
        }

        public static clo_packet_button_box_t GeneratePrintPacket(CloudDialToneTraderButtonStateCache state, IButtonBoardService buttonBoardService, int buttonBoxIndex, ILogService logService)
        {
            // GetButton seeds the packet from the label and box index, and every field not
            // assigned in the branches below keeps the value GetButton gave it.
            var burnPacket = ButtonBox.GetButton(state.Label, buttonBoxIndex, logService);

            // Set accented text
            burnPacket.text_rgb_off = Colors.color_white;
            // White text is set before branching, so it stays on every branch except box-on and
            // joined-via-other, which switch the text to grayscale10.
            burnPacket.text_rgb_on = Colors.color_white;

            // An offline line is drawn the same as an unregistered one, whatever its call state.
            if (!buttonBoardService.Storage.IsCdtRegistered || state.CurrentState.IsOffline)
            {
                // Registration is read from the board service's storage, not from the key's cache,
                // so an unregistered service overrides box-on and every call state for this key.
                burnPacket.bkg_rgb_off = Colors.color_black;
                burnPacket.bkg_rgb_on = Colors.color_black;
                burnPacket.border_rgb_off = Colors.color_grayscale10;
                burnPacket.border_rgb_on = Colors.color_grayscale10;
                // The leading spaces pad the tag to eight characters, the same width as "  BOX-ON"
                // (two spaces plus six letters), so both tags line up.
                burnPacket.line4_text = "     CDT";
                burnPacket.line1_text = state.ButtonBoardInstanceIdText.ToButtonBoxPacket(MineTra.Contracts.AudioDeviceTarget.None);
            }
            else if (state.IsBoxedOn)
            {
                burnPacket.bkg_rgb_off = Colors.color_black;
                burnPacket.bkg_rgb_on = Colors.color_black;
                burnPacket.border_rgb_off = Colors.color_grayscale10;
                burnPacket.border_rgb_on = Colors.color_grayscale10;
                // Grey text on black marks the line as taken by a box-on key.
                burnPacket.line4_text = "  BOX-ON";
                burnPacket.line1_text = state.ButtonBoardInstanceIdText.ToButtonBoxPacket(MineTra.Contracts.AudioDeviceTarget.None);
                // Grayscale10 text overrides the white set before branching, so box-on text
                // matches its border colour.
                burnPacket.text_rgb_off = Colors.color_grayscale10;
                burnPacket.text_rgb_on = Colors.color_grayscale10;
            }
            else if (state.JoinedUnsupervisedViaOther)
            {
                burnPacket.bkg_rgb_off = Colors.color_black;
                burnPacket.bkg_rgb_on = Colors.color_black;
                burnPacket.border_rgb_off = Colors.color_grayscale10;
                burnPacket.border_rgb_on = Colors.color_grayscale10;
                // This value is overwritten with the label a few lines below, so the label is what
                // is shown.
                burnPacket.line4_text = "     CDT";
                burnPacket.line1_text = state.ButtonBoardInstanceIdText.ToButtonBoxPacket(MineTra.Contracts.AudioDeviceTarget.None);
                burnPacket.text_rgb_off = Colors.color_grayscale10;
                burnPacket.text_rgb_on = Colors.color_grayscale10;
                SetupLineTwoAndThreeText(state.ButtonContentString, ref burnPacket);
                burnPacket.line4_text = state.Label;
            }
            else if (state.CurrentState.IsIdle)
            {
                burnPacket.bkg_rgb_off = Colors.color_darkblue;
                burnPacket.bkg_rgb_on = Colors.color_darkblue;
                burnPacket.border_rgb_off = Colors.color_grayscale10;
                burnPacket.border_rgb_on = Colors.color_grayscale10;
                burnPacket.line1_text = state.ButtonBoardInstanceIdText.ToButtonBoxPacket(MineTra.Contracts.AudioDeviceTarget.None);
                burnPacket.line4_text = "     CDT";
            }
            else if (state.CurrentState.IsInitiated ||
                     state.CurrentState.IsPreRing ||
                     state.CurrentState.IsIRing ||
                     state.CurrentState.IsGRing)
            {
                burnPacket.bkg_rgb_off = Colors.color_green;
                // Local ringing uses bright green for off and dark green for on, and sets blink
                // rate 2.
                burnPacket.bkg_rgb_on = Colors.color_darkGreen;
                burnPacket.border_rgb_off = Colors.color_black;
                burnPacket.border_rgb_on = Colors.color_black;
                burnPacket.blink_rate = 2;
                // Local ringing passes the audio device so line 1 can show where the audio is
                // routed.
                burnPacket.line1_text = state.ButtonBoardInstanceIdText.ToButtonBoxPacket(state.Device, state.IsPrivate);
                SetupLineTwoAndThreeText(state.ButtonContentString, ref burnPacket);
                burnPacket.line4_text = state.Label;
            }
            else if (state.CurrentState.IsPeerInitiated ||
                     state.CurrentState.IsPeerPreRing ||
                     state.CurrentState.IsPeerRing)
            {
                // Peer states use the lighter green for "on" and the darker for "off", the reverse
                // of local ringing.
                var bkg_rgb_on = Colors.color_kaitoke_green;
                var bkg_rgb_off = Colors.color_kaitoke_green_dark;
                // Lighter kaitoke green for on and the dark variant for off.
                burnPacket.bkg_rgb_off = bkg_rgb_off;
                burnPacket.bkg_rgb_on = bkg_rgb_on;

                burnPacket.border_rgb_off = Colors.color_black;
                burnPacket.border_rgb_on = Colors.color_black;
                
                // Blinking depends on a user preference; when it is off, blink_rate keeps whatever
                // GetButton set.
                if (buttonBoardService.UserPreferenceCacheService.General.EnableRemoteActiveButtonFlashing)
                {
                    burnPacket.blink_rate = 2;
                }

                // A null audio target is passed because a call active on a peer has no local
                // device to show.
                burnPacket.line1_text = state.ButtonBoardInstanceIdText.ToButtonBoxPacket(MineTra.Contracts.AudioDeviceTarget.None, state.IsPrivate);
                SetupLineTwoAndThreeText(state.ButtonContentString, ref burnPacket);
                burnPacket.line4_text = state.Label;
            }
            else if (state.CurrentState.IsIHold ||
                     state.CurrentState.IsAllHold || 
                     state.CurrentState.IsIConferenceHold || 
                     state.CurrentState.IsITransferHold)
            {
                burnPacket.bkg_rgb_off = Colors.color_yellow;
                burnPacket.bkg_rgb_on = Colors.color_lightYellow;
                burnPacket.border_rgb_off = Colors.color_black;
                burnPacket.border_rgb_on = Colors.color_black;
                // Held calls stay steady unless the hold is recalling, which blinks at rate 8,
                // faster than ringing at 2.
                if (state.IsHoldRecall)
                {
                    // Only a recalling hold changes blink_rate; a plain hold keeps the value from
                    // GetButton.
                    burnPacket.blink_rate = 8;
                }
                burnPacket.line1_text = state.ButtonBoardInstanceIdText.ToButtonBoxPacket(state.Device, state.IsPrivate);
                SetupLineTwoAndThreeText(state.ButtonContentString, ref burnPacket);
                burnPacket.line4_text = state.Label;

            }
            else if (state.CurrentState.IsAllBusy)
            {
                // All-busy uses one green for both on and off and sets no blink rate, unlike the
                // local ringing branch, which pairs green with dark green at rate 2.
                burnPacket.bkg_rgb_off = Colors.color_green;
                burnPacket.bkg_rgb_on = Colors.color_green;
                burnPacket.border_rgb_off = Colors.color_black;
                burnPacket.border_rgb_on = Colors.color_black;
                burnPacket.line1_text = state.ButtonBoardInstanceIdText.ToButtonBoxPacket(state.Device, state.IsPrivate);
                SetupLineTwoAndThreeText(state.ButtonContentString, ref burnPacket);
                burnPacket.line4_text = state.Label;
            }
            else if (state.CurrentState.IsAllHeld ||
                     state.CurrentState.IsUConferenceHold || 
                     state.CurrentState.IsUTransferHold)
            {
                // Brown for off and light brown for on, with blink rate 2, separate these
                // held-by-others states from the yellow local holds.
                burnPacket.bkg_rgb_off = Colors.color_brown;
                burnPacket.bkg_rgb_on = Colors.color_lightBrown;
                burnPacket.border_rgb_off = Colors.color_black;
                burnPacket.border_rgb_on = Colors.color_black;
                burnPacket.blink_rate = 2;
                // Held-by-others states are built without device or privacy, unlike the local hold
                // states.
                burnPacket.line1_text = state.ButtonBoardInstanceIdText.ToButtonBoxPacket(MineTra.Contracts.AudioDeviceTarget.None);
                SetupLineTwoAndThreeText(state.ButtonContentString, ref burnPacket);
                burnPacket.line4_text = state.Label;
            }
            else if (state.CurrentState.IsURing)
            {
                // Priority only changes the colours: a priority call shows salmon on and
                // salmon_dark off, and any other call shows red on and darkRed off.
                var bkg_rgb_on = state.IsPriority ? Colors.color_salmon : Colors.color_red;
                var bkg_rgb_off = state.IsPriority ? Colors.color_salmon_dark : Colors.color_darkRed;
                burnPacket.bkg_rgb_off = bkg_rgb_off;
                burnPacket.bkg_rgb_on = bkg_rgb_on;
                burnPacket.border_rgb_off = Colors.color_black;
                burnPacket.border_rgb_on = Colors.color_black;
                burnPacket.blink_rate = 2;
                // Ringing for another user shows the device text instead of the instance id on
                // line 1.
                burnPacket.line1_text = state.Device.ToButtonBoxPacket(state.IsPrivate);
                SetupLineTwoAndThreeText(state.ButtonContentString, ref burnPacket);
                burnPacket.line4_text = state.Label;
            }
            else if (state.CurrentState.IsUBusy)
            {
                // Busy for another user shares the peer colours and the preference-gated blinking.
                var bkg_rgb_on = Colors.color_kaitoke_green;
                var bkg_rgb_off = Colors.color_kaitoke_green_dark;
                burnPacket.bkg_rgb_off = bkg_rgb_off;
                burnPacket.bkg_rgb_on = bkg_rgb_on;
                burnPacket.border_rgb_off = Colors.color_black;
                burnPacket.border_rgb_on = Colors.color_black;

                // Same preference gate as the peer states: blink rate 2 only when remote active
                // flashing is enabled.
                if (buttonBoardService.UserPreferenceCacheService.General.EnableRemoteActiveButtonFlashing)
                {
                    burnPacket.blink_rate = 2;
                }

                burnPacket.line1_text = state.Device.ToButtonBoxPacket(state.IsPrivate);
                SetupLineTwoAndThreeText(state.ButtonContentString, ref burnPacket);
                burnPacket.line4_text = state.Label;
            }

            // Any state not listed keeps the default colours from GetButton, with white text and
            // no line 4 tag.
            return burnPacket;
        }
    }
}
