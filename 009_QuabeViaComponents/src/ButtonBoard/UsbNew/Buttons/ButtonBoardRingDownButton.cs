/*
 * Draws one ring-down button on the button board from its cached state. Refresh looks up the state
 * cache by the mapping's id and sends a blank button when there is none. Otherwise it hands the
 * state to GeneratePrintPacket, which starts from the base button for the label and repaints
 * colours, blink rate and text lines by call state. Presses go through the trader base class to
 * the current mode's trader handler.
 */
using C9ButtonBoard.Contracts;
using MineTra.Components.Gateway;
using DrameNix.Contracts;
using C9StateMachine;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.UsbNew.Buttons
{
    public class ButtonBoardRingDownButton : ButtonBoardTraderButtonBase
    {
        public override ButtonType ButtonType => ButtonType.RingDown;

        public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
        {
            var state = buttonBoardService.StateService.GetButtonStateCache<RingDownState>(Mapping.Id);
            // A null cache means no state is known for this button id yet. A blank button keyed by
            // the same id is drawn instead, and packet generation is skipped.
            if (state is not { })
            {
                buttonBoardService.Device.SendToDevice(Mapping.PageIndex, ButtonBoardEmptyButton.MakeEmptyButton(Mapping.Id, Mapping.ButtonBoxIndex, Mapping.LogService));
                return;
            }

            var btn = GeneratePrintPacket(state, Mapping.ButtonBoxIndex, Mapping.LogService, buttonBoardService);
            buttonBoardService.Device.SendToDevice(Mapping.PageIndex, btn);
        }

        /// <summary>
        /// Public and static, so a packet can be built without a button instance. Callers pass the
        /// index, log service and board service that Refresh takes from Mapping.
        /// </summary>
        public static clo_packet_button_box_t GeneratePrintPacket(TraderButtonStateCache<RingDownState> state, int buttonBoxIndex, ILogService logService, IButtonBoardService buttonBoardService)
        {
            var packet = ButtonBox.GetButton(state.Label, buttonBoxIndex, logService);

            if (state.CurrentState.IsOffline)
            {
                packet.bkg_rgb_off = Colors.color_black;
                packet.bkg_rgb_on = Colors.color_black;

                packet.border_rgb_off = Colors.color_grayscale10;
                packet.border_rgb_on = Colors.color_grayscale10;

                packet.line1_text = state.IsPrivate ? "      P " : "";

                if(string.IsNullOrEmpty(packet.line4_text))
                {
                    packet.line4_text = "      RD";
                }
                else
                {
                    packet.line4_text = packet.line4_text.Substring(0,packet.line4_text.Length-2)+"RD";
                }
            }
            else if (state.CurrentState.IsIdle)
            {
                packet.bkg_rgb_off = Colors.color_darkblue;
                packet.bkg_rgb_on = Colors.color_darkblue;

                packet.border_rgb_off = Colors.color_grayscale10;
                packet.border_rgb_on = Colors.color_grayscale10;

                packet.line1_text = state.IsPrivate ? "      P " : "";

                if(string.IsNullOrEmpty(packet.line4_text))
                {
                    packet.line4_text = "      RD";
                }
                else
                {
                    packet.line4_text = packet.line4_text.Substring(0,packet.line4_text.Length-2)+"RD";
                }
            }

            if (state.CurrentState.IsURing)
            {
                ushort activeColor, flashColor;
                
                // Priority calls use the salmon pair instead of red. The darker colour is the off
                // colour and the brighter one the on colour, with blink rate 2.
                if (state.IsPriority)
                {
                    activeColor = Colors.color_salmon;
                    flashColor = Colors.color_salmon_dark;
                }
                else
                {
                    activeColor = Colors.color_red;
                    flashColor = Colors.color_darkRed;
                }
                
                packet.bkg_rgb_off = flashColor;
                packet.bkg_rgb_on = activeColor;

                packet.border_rgb_off = Colors.color_black;
                packet.border_rgb_on = Colors.color_black;

                packet.blink_rate = 2;

                packet.line1_text = state.Device.ToButtonBoxPacket(state.IsPrivate);
            }

            if (state.CurrentState.IsAllBusy || state.CurrentState.IsGRing)
            {
                packet.bkg_rgb_off = Colors.color_green;
                packet.bkg_rgb_on = Colors.color_green;

                packet.border_rgb_off = Colors.color_black;
                packet.border_rgb_on = Colors.color_black;

                packet.line1_text = state.Device.ToButtonBoxPacket(state.IsPrivate);
            }

            if (state.CurrentState.IsIRing)
            {
                packet.bkg_rgb_off = Colors.color_green;
                packet.bkg_rgb_on = Colors.color_darkGreen;

                packet.border_rgb_off = Colors.color_black;
                packet.border_rgb_on = Colors.color_black;

                packet.line1_text = state.Device.ToButtonBoxPacket(state.IsPrivate);
                packet.blink_rate = 2;
            }

            // Unlike the other ringing and hold states, this one blinks only when the user
            // preference for remote active button flashing is on. With it off, the blink rate
            // stays as earlier code left it.
            if (state.CurrentState.IsUBusy || state.CurrentState.IsPRing)
            {
                var dark = Colors.color_kaitoke_green_dark;
                var active = Colors.color_kaitoke_green;

                packet.bkg_rgb_off = dark;
                packet.bkg_rgb_on = active;

                packet.border_rgb_off = Colors.color_black;
                packet.border_rgb_on = Colors.color_black;

                if (buttonBoardService.UserPreferenceCacheService.General.EnableRemoteActiveButtonFlashing)
                {
                    packet.blink_rate = 2;
                }

                packet.line1_text = state.Device.ToButtonBoxPacket(state.IsPrivate);
            }

            if (state.CurrentState.IsUHold)
            {
                packet.bkg_rgb_off = Colors.color_brown;
                packet.bkg_rgb_on = Colors.color_lightBrown;

                packet.border_rgb_off = Colors.color_black;
                packet.border_rgb_on = Colors.color_black;

                packet.blink_rate = 2;

                packet.line1_text = state.Device.ToButtonBoxPacket(state.IsPrivate);
            }

            if (state.CurrentState.IsIHold)
            {
                packet.bkg_rgb_off = Colors.color_yellow;
                packet.bkg_rgb_on = Colors.color_yellow;

                packet.border_rgb_off = Colors.color_black;
                packet.border_rgb_on = Colors.color_black;

                packet.blink_rate = 2;

                packet.line1_text = state.Device.ToButtonBoxPacket(state.IsPrivate);
            }

            // Text colour is set to white after all state checks, whichever state matched.
            packet.text_rgb_off = Colors.color_white;
            packet.text_rgb_on = Colors.color_white;

            return packet;
        }
    }
}
