/*
 * Draws the cloud dial tone BOX-ON key from its cached call state. Refresh looks up the state
 * cache for this mapping and, when it is a CloudDialToneBoxOnButtonStateCache, passes it to the
 * public static GeneratePrintPacket, which builds the packet from any such state. Styling is done
 * in two passes: first registration, active and IBusy; then an independent pass for ringing and
 * busy states that can overwrite the first. The finished packet is sent to the mapped page.
 */
using C9ButtonBoard.Contracts;
using MineTra.Components.Gateway;
using DrameNix.Contracts;
using C9StateMachine;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.UsbNew.Buttons
{
    public class ButtonBoardCdtBoxOnButton : ButtonBoardCdtButtonBase
    {
        public override ButtonType ButtonType
        {
            get { return ButtonType.CdtBoxOn; }
        }

        public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
        {
            // The as cast gives null both when no cache exists and when the cache is of another
            // type. In either case an empty button is sent and nothing else is drawn.
            var state = buttonBoardService.StateService.GetButtonStateCache<CdtState>(Mapping.Id) as CloudDialToneBoxOnButtonStateCache;

            if (state == null)
            {
                buttonBoardService.Device.SendToDevice(Mapping.PageIndex, ButtonBoardEmptyButton.MakeEmptyButton(string.Empty, Mapping.ButtonBoxIndex, Mapping.LogService));
                return;
            }

            var button = GeneratePrintPacket(state, buttonBoardService, Mapping.ButtonBoxIndex, Mapping.LogService);

            buttonBoardService.Device.SendToDevice(Mapping.PageIndex, button);
        }

        public static clo_packet_button_box_t GeneratePrintPacket(CloudDialToneBoxOnButtonStateCache state, IButtonBoardService buttonBoardService, int buttonBoxIndex, ILogService logService)
        {
            // The label comes from the state cache rather than the mapping, and line four always
            // reads "  BOX-ON".
            var button = ButtonBox.GetButton(state.Label, buttonBoxIndex, logService);
            button.text_rgb_off = Colors.color_white;
            button.text_rgb_on = Colors.color_white;

            button.line4_text = "  BOX-ON";

            // First pass: an unregistered key gets black with a grayscale10 border. Otherwise an
            // active state gets dark blue, or else IBusy gets blinking green with the device text
            // on line one. If none of these applies, GetButton's colours remain.
            if (!buttonBoardService.Storage.IsCdtRegistered)
            {
                button.bkg_rgb_off = Colors.color_black;
                button.bkg_rgb_on = Colors.color_black;
                button.border_rgb_off = Colors.color_grayscale10;
                button.border_rgb_on = Colors.color_grayscale10;
            }
            else if (state.CurrentState.IsActive)
            {
                button.bkg_rgb_off = Colors.color_darkblue;
                button.bkg_rgb_on = Colors.color_darkblue;
                button.border_rgb_off = Colors.color_grayscale10;
                button.border_rgb_on = Colors.color_grayscale10;
            }
            else if (state.CurrentState.IsIBusy)
            {
                button.bkg_rgb_off = Colors.color_darkGreen;
                button.bkg_rgb_on = Colors.color_green;
                button.border_rgb_off = Colors.color_black;
                button.border_rgb_on = Colors.color_black;
                button.blink_rate = 2;
                button.line1_text = state.Device.ToButtonBoxPacket(false);
            }

            // The second pass is a separate if chain, so it also runs for an unregistered key and
            // overrides the first pass. For example, a state that is both IBusy and IRing ends
            // with green off, dark green on and blink_rate 2. Only the first matching branch
            // applies, in this order: own ringing, peer ringing, all busy, URing, UBusy.
            if (state.CurrentState.IsInitiated || state.CurrentState.IsPreRing || state.CurrentState.IsIRing)
            {
                button.bkg_rgb_off = Colors.color_green;
                button.bkg_rgb_on = Colors.color_darkGreen;
                button.border_rgb_off = Colors.color_black;
                button.border_rgb_on = Colors.color_black;
                button.blink_rate = 2;
                button.line1_text = state.Device.ToButtonBoxPacket(false);
            }
            else if (state.CurrentState.IsPeerInitiated || state.CurrentState.IsPeerPreRing || state.CurrentState.IsPeerRing)
            {
                var color = Colors.color_kaitoke_green;
                var color_dark = Colors.color_kaitoke_green_dark;

                button.bkg_rgb_off = color_dark;
                button.bkg_rgb_on = color;
                button.border_rgb_off = Colors.color_black;
                button.border_rgb_on = Colors.color_black;
                // Peer ringing blinks only when EnableRemoteActiveButtonFlashing is set. Otherwise
                // blink_rate keeps whatever value earlier code left.
                if (buttonBoardService.UserPreferenceCacheService.General.EnableRemoteActiveButtonFlashing)
                {
                    button.blink_rate = 2;
                }
                button.line1_text = state.Device.ToButtonBoxPacket(false);
            }
            else if (state.CurrentState.IsAllBusy)
            {
                button.bkg_rgb_off = Colors.color_green;
                button.bkg_rgb_on = Colors.color_green;
                button.border_rgb_off = Colors.color_black;
                button.border_rgb_on = Colors.color_black;
                button.line1_text = state.Device.ToButtonBoxPacket(false);
            }
            else if (state.CurrentState.IsURing)
            {
                ushort color;
                ushort color_dark;

                // Priority calls use salmon shades instead of red. For example, a URing state with
                // IsPriority true shows salmon_dark when off and salmon when on, blinking at rate
                // 2.
                if (state.IsPriority)
                {
                    color = Colors.color_salmon;
                    color_dark = Colors.color_salmon_dark;
                }
                else
                {
                    color = Colors.color_red;
                    color_dark = Colors.color_darkRed;
                }

                button.bkg_rgb_off = color_dark;
                button.bkg_rgb_on = color;
                button.border_rgb_off = Colors.color_black;
                button.border_rgb_on = Colors.color_black;
                button.blink_rate = 2;
                button.line1_text = state.Device.ToButtonBoxPacket(false);
            }
            else if (state.CurrentState.IsUBusy)
            {
                ushort color;
                ushort color_dark;
                if (state.IsPriority)
                {
                    color = Colors.color_salmon;
                    color_dark = Colors.color_salmon_dark;
                }
                else
                {
                    color = Colors.color_red;
                    color_dark = Colors.color_darkRed;
                }

                button.bkg_rgb_off = color_dark;
                button.bkg_rgb_on = color;
                button.border_rgb_off = Colors.color_black;
                button.border_rgb_on = Colors.color_black;
                button.line1_text = state.Device.ToButtonBoxPacket(false);
                button.blink_rate = 2;
            }

            return button;
        }
    }
}
