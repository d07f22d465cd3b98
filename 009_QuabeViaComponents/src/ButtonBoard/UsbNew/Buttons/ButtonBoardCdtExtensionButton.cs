/*
 * Draws a CDT extension key on the button board from its cached
 * CloudDialToneTraderButtonStateCache, as a single button-box packet. Refresh looks up the cache
 * by Mapping.Id. When there is no cache of that type, it sends a blank key in its place; otherwise
 * it passes the cache to GeneratePrintPacket and sends the result to Mapping.PageIndex.
 * GeneratePrintPacket is static and reads only its arguments, so the same packet can be built
 * without a button instance. The packet's colours, blink rate and four text lines all come from
 * one else-if chain over registration, box-on, join and call state.
 */
using C9ButtonBoard.Contracts;
using MineTra.Components.Gateway;
using MineTra.Contracts;
using DrameNix.Common.Pbx;
using DrameNix.Contracts;
using C9StateMachine;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.UsbNew.Buttons
{
    public class ButtonBoardCdtExtensionButton : ButtonBoardCdtButtonBase
    {
        public override ButtonType ButtonType => ButtonType.CdtExtension;

        public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
        {
            // The as-cast gives null when the cache is not a CloudDialToneTraderButtonStateCache,
            // and also when the lookup returns null; both cases take the blank-key path below.
            var state = buttonBoardService.StateService.GetButtonStateCache<CdtState>(Mapping.Id) as CloudDialToneTraderButtonStateCache;
            if (state == null)
            {
                buttonBoardService.Device.SendToDevice(Mapping.PageIndex, ButtonBoardEmptyButton.MakeEmptyButton(string.Empty, Mapping.ButtonBoxIndex, Mapping.LogService));
                return;
            }

            buttonBoardService.Device.SendToDevice(Mapping.PageIndex, GeneratePrintPacket(state, buttonBoardService, Mapping.ButtonBoxIndex, Mapping.LogService));
        }

        /// <summary>
        /// Starts from the packet GetButton builds for the label and box index and makes the text
        /// white for both lit states. It then lets exactly one branch set background, border, blink
        /// rate and text lines.
        /// </summary>
        public static clo_packet_button_box_t GeneratePrintPacket(CloudDialToneTraderButtonStateCache state, IButtonBoardService buttonBoardService, int buttonBoxIndex, ILogService logService)
        {
            clo_packet_button_box_t button = ButtonBox.GetButton(state.Label, buttonBoxIndex, logService);
            button.text_rgb_off = Colors.color_white;
            button.text_rgb_on = Colors.color_white;

            // The branches are tested in order and only the first match applies. Unregistered or
            // offline outranks box-on, which outranks an unsupervised join, which outranks every
            // call state. For example, an offline extension whose state is ringing is drawn black
            // with "     CDT", not flashing green. If no branch matches, the packet keeps only the
            // GetButton values and the white text.
            if (!buttonBoardService.Storage.IsCdtRegistered || state.CurrentState.IsOffline)
            {
                button.bkg_rgb_off = Colors.color_black;
                button.bkg_rgb_on = Colors.color_black;
                button.border_rgb_off = Colors.color_grayscale10;
                button.border_rgb_on = Colors.color_grayscale10;
                button.line4_text = "     CDT";
                button.line1_text = state.ButtonBoardInstanceIdText.ToButtonBoxPacket(AudioDeviceTarget.Stereo, false);
            }
            else if (state.IsBoxedOn)
            {
                button.bkg_rgb_off = Colors.color_black;
                button.bkg_rgb_on = Colors.color_black;
                button.border_rgb_off = Colors.color_grayscale10;
                button.border_rgb_on = Colors.color_grayscale10;
                button.line4_text = "  BOX-ON";
                button.line1_text = state.ButtonBoardInstanceIdText.ToButtonBoxPacket(AudioDeviceTarget.Stereo, false);
                button.text_rgb_off = Colors.color_grayscale10;
                button.text_rgb_on = Colors.color_grayscale10;
            }
            else if (state.JoinedUnsupervisedViaOther)
            {
                button.bkg_rgb_off = Colors.color_black;
                button.bkg_rgb_on = Colors.color_black;
                button.border_rgb_off = Colors.color_grayscale10;
                button.border_rgb_on = Colors.color_grayscale10;
                button.line4_text = "     CDT";
                button.line1_text = state.ButtonBoardInstanceIdText.ToButtonBoxPacket(AudioDeviceTarget.Stereo, false);
                button.text_rgb_off = Colors.color_grayscale10;
                button.text_rgb_on = Colors.color_grayscale10;
                SetupLineTwoAndThreeText(state.ButtonContentString, ref button);
                button.line4_text = state.Label;
            }
            else if (state.CurrentState.IsIdle)
            {
                // Registered and idle gives a steady dark blue background with a grey border; no
                // other branch here uses dark blue.
                button.bkg_rgb_off = Colors.color_darkblue;
                button.bkg_rgb_on = Colors.color_darkblue;
                button.border_rgb_off = Colors.color_grayscale10;
                button.border_rgb_on = Colors.color_grayscale10;
                button.line1_text = state.ButtonBoardInstanceIdText.ToButtonBoxPacket(AudioDeviceTarget.Stereo, false);
                button.line4_text = "     CDT";
            }
            else if (state.CurrentState.IsInitiated || state.CurrentState.IsPreRing || state.CurrentState.IsIRing || state.CurrentState.IsGRing)
            {
                button.bkg_rgb_off = Colors.color_green;
                button.bkg_rgb_on = Colors.color_darkGreen;
                button.border_rgb_off = Colors.color_black;
                button.border_rgb_on = Colors.color_black;
                button.blink_rate = 2;
                button.line1_text = state.ButtonBoardInstanceIdText.ToButtonBoxPacket(state.Device, state.IsPrivate);
                SetupLineTwoAndThreeText(state.ButtonContentString, ref button);
                button.line4_text = state.Label;
            }
            else if (state.CurrentState.IsPeerInitiated || state.CurrentState.IsPeerPreRing || state.CurrentState.IsPeerRing)
            {
                ushort t_rgb_on = Colors.color_kaitoke_green;
                ushort t_rgb_off = Colors.color_kaitoke_green_dark;
                button.bkg_rgb_off = t_rgb_off;
                button.bkg_rgb_on = t_rgb_on;
                button.border_rgb_off = Colors.color_black;
                button.border_rgb_on = Colors.color_black;
                // Peer-state calls blink only when the user preference
                // EnableRemoteActiveButtonFlashing is on; otherwise blink_rate keeps whatever
                // GetButton set.
                if (buttonBoardService.UserPreferenceCacheService.General.EnableRemoteActiveButtonFlashing)
                {
                    button.blink_rate = 2;
                }
                button.line1_text = state.ButtonBoardInstanceIdText.ToButtonBoxPacket(AudioDeviceTarget.Stereo, state.IsPrivate);
                SetupLineTwoAndThreeText(state.ButtonContentString, ref button);
                button.line4_text = state.Label;
            }
            else if (state.CurrentState.IsIHold || state.CurrentState.IsAllHold || state.CurrentState.IsIConferenceHold || state.CurrentState.IsITransferHold)
            {
                button.bkg_rgb_off = Colors.color_yellow;
                button.bkg_rgb_on = Colors.color_lightYellow;
                button.border_rgb_off = Colors.color_black;
                button.border_rgb_on = Colors.color_black;
                // Hold recall sets blink rate 8, so a recalled hold differs from a plain hold in
                // the same yellow and light-yellow colours.
                if (state.IsHoldRecall)
                {
                    button.blink_rate = 8;
                }
                button.line1_text = state.ButtonBoardInstanceIdText.ToButtonBoxPacket(state.Device, state.IsPrivate);
                SetupLineTwoAndThreeText(state.ButtonContentString, ref button);
                button.line4_text = state.Label;
            }
            else if (state.CurrentState.IsAllBusy)
            {
                // All-busy uses green for both lit states and sets no blink rate, so it shows
                // steady green where outgoing ringing alternates green and dark green.
                button.bkg_rgb_off = Colors.color_green;
                button.bkg_rgb_on = Colors.color_green;
                button.border_rgb_off = Colors.color_black;
                button.border_rgb_on = Colors.color_black;
                button.line1_text = state.ButtonBoardInstanceIdText.ToButtonBoxPacket(state.Device, state.IsPrivate);
                SetupLineTwoAndThreeText(state.ButtonContentString, ref button);
                button.line4_text = state.Label;
            }
            else if (state.CurrentState.IsAllHeld || state.CurrentState.IsUConferenceHold || state.CurrentState.IsUTransferHold)
            {
                button.bkg_rgb_off = Colors.color_brown;
                button.bkg_rgb_on = Colors.color_lightBrown;
                button.border_rgb_off = Colors.color_black;
                button.border_rgb_on = Colors.color_black;
                button.blink_rate = 2;
                button.line1_text = state.ButtonBoardInstanceIdText.ToButtonBoxPacket(AudioDeviceTarget.Stereo, false);
                SetupLineTwoAndThreeText(state.ButtonContentString, ref button);
                button.line4_text = state.Label;
            }
            else if (state.CurrentState.IsURing)
            {
                ushort t_rgb_on;
                ushort t_rgb_off;

                // Priority picks the salmon pair over the red pair. For example, a priority ring
                // gives bkg_rgb_on = color_salmon and bkg_rgb_off = color_salmon_dark, blinking at
                // rate 2.
                if (state.IsPriority)
                {
                    t_rgb_on = Colors.color_salmon;
                    t_rgb_off = Colors.color_salmon_dark;
                }
                else
                {
                    t_rgb_on = Colors.color_red;
                    t_rgb_off = Colors.color_darkRed;
                }

                button.bkg_rgb_off = t_rgb_off;
                button.bkg_rgb_on = t_rgb_on;
                button.border_rgb_off = Colors.color_black;
                button.border_rgb_on = Colors.color_black;
                button.blink_rate = 2;
                button.line1_text = state.Device.ToButtonBoxPacket(state.IsPrivate);
                SetupLineTwoAndThreeText(state.ButtonContentString, ref button);
                button.line4_text = state.Label;
            }
            else if (state.CurrentState.IsUBusy)
            {
                ushort t_rgb_on = Colors.color_kaitoke_green;
                ushort t_rgb_off = Colors.color_kaitoke_green_dark;
                button.bkg_rgb_off = t_rgb_off;
                button.bkg_rgb_on = t_rgb_on;
                button.border_rgb_off = Colors.color_black;
                button.border_rgb_on = Colors.color_black;
                // As with the peer states, U-busy blinks only when
                // EnableRemoteActiveButtonFlashing is set.
                if (buttonBoardService.UserPreferenceCacheService.General.EnableRemoteActiveButtonFlashing)
                {
                    button.blink_rate = 2;
                }
                button.line1_text = state.Device.ToButtonBoxPacket(state.IsPrivate);
                SetupLineTwoAndThreeText(state.ButtonContentString, ref button);
                button.line4_text = state.Label;
            }

            return button;
        }
    }
}
