/*
 * Draws the large hoot button on a USB button board. Refresh looks up the cached hoot state for
 * the mapped button id and sends a packet to the mapped device page. With no state it sends an
 * empty button; otherwise it sends a packet from GeneratePrintPacket. That method starts from the
 * base button for the label and box index and stamps "HOOT" on the last text line. It then
 * overwrites colours, top text and blink rate according to the current state flags.
 */
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Services;
using MineTra.Components.Gateway;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Contracts;
using C9StateMachine;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.UsbNew.Buttons {
    public class ButtonBoardLargeHootButton : ButtonBoardTraderButtonBase {
        public override ButtonType ButtonType {
            get { return ButtonType.LargeHoot; }
        }

        public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode) {
            var button = buttonBoardService.StateService.GetButtonStateCache<HootState>(Mapping.Id);
            // With no cached hoot state for this id, an empty button is sent to the same page and
            // box index.
            if (button == null) {
                buttonBoardService.Device.SendToDevice(Mapping.PageIndex, ButtonBoardEmptyButton.MakeEmptyButton(Mapping.Id, Mapping.ButtonBoxIndex, Mapping.LogService));
            } else {
                var printPacket = GeneratePrintPacket(button, Mapping.ButtonBoxIndex, Mapping.LogService);
                buttonBoardService.Device.SendToDevice(Mapping.PageIndex, printPacket);
            }
        }

        public static clo_packet_button_box_t GeneratePrintPacket(TraderButtonStateCache<HootState> state, int buttonBoxIndex, ILogService logService) {
            var button = ButtonBox.GetButton(state.Label, buttonBoxIndex, logService);
            button.line4_text = "    HOOT";
            // The state checks are separate ifs, not else-if, so when several flags are true the
            // later block wins: IsActive plus IsIBusy ends as a blinking green button.
            if (state.CurrentState.IsOffline) {
                button.bkg_rgb_off = Colors.color_black;
                button.bkg_rgb_on = Colors.color_black;
                button.border_rgb_off = Colors.color_grayscale10;
                button.border_rgb_on = Colors.color_grayscale10;

            }
            if (state.CurrentState.IsActive) {
                button.bkg_rgb_off = Colors.color_darkblue;
                button.bkg_rgb_on = Colors.color_darkblue;
                button.border_rgb_off = Colors.color_grayscale10;
                button.border_rgb_on = Colors.color_grayscale10;
            }
            if (state.CurrentState.IsIBusy) {
                button.bkg_rgb_off = Colors.color_darkGreen;
                button.bkg_rgb_on = Colors.color_green;
                button.border_rgb_off = Colors.color_black;
                button.border_rgb_on = Colors.color_black;
                // The top text line shows the device only in the three busy states; offline and
                // active keep the label layout from the base button.
                button.line1_text = state.Device.ToButtonBoxPacket();
                button.blink_rate = 2;
            }
            if (state.CurrentState.IsUBusy) {
                button.bkg_rgb_off = Colors.color_darkRed;
                button.bkg_rgb_on = Colors.color_red;
                button.border_rgb_off = Colors.color_black;
                button.border_rgb_on = Colors.color_black;
                button.line1_text = state.Device.ToButtonBoxPacket();
                button.blink_rate = 2;
            }
            // All-busy uses green for both on and off, and sets no blink rate, so it keeps
            // whatever an earlier block or the base button set, for example 2 if IsIBusy was also
            // true.
            if (state.CurrentState.IsAllBusy) {
                button.bkg_rgb_off = Colors.color_green;
                button.bkg_rgb_on = Colors.color_green;
                button.border_rgb_off = Colors.color_black;
                button.border_rgb_on = Colors.color_black;
                button.line1_text = state.Device.ToButtonBoxPacket();
            }
            // Text is white in every state because it is set after all the state blocks.
            button.text_rgb_off = Colors.color_white;
            button.text_rgb_on = Colors.color_white;
            return button;
        }
    }
}
