/*
 * Draws an intercom button and routes its presses, and both depend on whether the current product
 * type allows intercom. When intercom is not allowed, Refresh sends an unlabelled empty button and
 * presses go to the mode's empty-button handler, so the button behaves as blank. When it is
 * allowed, Refresh sends an empty button labelled with the mapping id if no state cache exists,
 * and otherwise the packet from GeneratePrintPacket. GeneratePrintPacket maps intercom states to
 * colours with independent ifs, then forces white text and an ICM footer.
 */
namespace C9ButtonBoard.Elements.Buttons.CallType;

using C9Logging.Contracts;
using MineTra.Components.Gateway;
using C9StateMachine;
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Elements;
using C9ButtonBoard.Contracts.Elements.Buttons;
using C9ButtonBoard.Contracts.Elements.Buttons.Cache;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.USB;
using C9ButtonBoard.Contracts.Modes;

public class ButtonBoardIntercomButton : ButtonBoardTraderButtonBase
{
    public override ButtonType ButtonType => C9ButtonBoard.Contracts.ButtonType.Intercom;

    public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
    {
        if (buttonBoardService.ProductTypeService.CurrentProductType.AllowIntercom)
        {
            // Get the state cache.
            ITraderButtonStateCache<IntercomState>? stateCache = buttonBoardService.StateService.GetButtonStateCache<IntercomState>(Mapping.Id);
            // A missing cache still shows the mapping id as the label, unlike the disallowed case
            // below, which uses an empty label.
            if (stateCache == null)
            {
                // Create an empty button.
                buttonBoardService.Device.SendToDevice(Mapping.PageIndex, ButtonBoardEmptyButton.MakeEmptyButton(Mapping.Id, Mapping.ButtonBoxIndex, Mapping.LogService));
                return;
            }

            // Generate print packet.
            clo_packet_button_box_t packet = GeneratePrintPacket(stateCache, Mapping.ButtonBoxIndex, Mapping.LogService);
            buttonBoardService.Device.SendToDevice(Mapping.PageIndex, packet);
        }
        else
        {
            // Create an empty button.
            buttonBoardService.Device.SendToDevice(Mapping.PageIndex, ButtonBoardEmptyButton.MakeEmptyButton(string.Empty, Mapping.ButtonBoxIndex, Mapping.LogService));
        }
    }

    public static clo_packet_button_box_t GeneratePrintPacket(ITraderButtonStateCache<IntercomState> state, int buttonBoxIndex, ILogService logService)
    {
        // Get the button box button.
        clo_packet_button_box_t packet = ButtonBox.GetButton(state.Label, buttonBoxIndex, logService);

        // Set the colors for state.
        if (state.CurrentState.IsOffline)
        {
            // The checks are independent ifs, so the last matching block wins. A state that is
            // both IsUBusy and IsURing ends with the ring colours, and a blink_rate set by one
            // block is never cleared by a later one.
            packet.bkg_rgb_off = Colors.color_black;
            packet.bkg_rgb_on = Colors.color_black;
            packet.border_rgb_off = Colors.color_grayscale10;
            packet.border_rgb_on = Colors.color_grayscale10;
        }
        if (state.CurrentState.IsIdle)
        {
            packet.bkg_rgb_off = Colors.color_darkblue;
            packet.bkg_rgb_on = Colors.color_darkblue;
            packet.border_rgb_off = Colors.color_grayscale10;
            packet.border_rgb_on = Colors.color_grayscale10;
        }
        if (state.CurrentState.IsIBusy)
        {
            packet.bkg_rgb_off = Colors.color_darkGreen;
            packet.bkg_rgb_on = Colors.color_green;
            packet.border_rgb_off = Colors.color_black;
            packet.border_rgb_on = Colors.color_black;
            packet.line1_text = state.Device.ToButtonBoxPacket(false);
            packet.blink_rate = 2;
        }
        if (state.CurrentState.IsUBusy)
        {
            ushort bright;
            ushort dark;
            // A muted intercom swaps the red pair for the amber pair and keeps the same blink
            // rate.
            if (state.IsIcmMute)
            {
                bright = Colors.color_darkAmber;
                dark = Colors.color_darkAmber_dark;
            }
            else
            {
                bright = Colors.color_red;
                dark = Colors.color_darkRed;
            }
            packet.bkg_rgb_off = dark;
            packet.bkg_rgb_on = bright;
            packet.border_rgb_off = Colors.color_black;
            packet.border_rgb_on = Colors.color_black;
            packet.line1_text = state.Device.ToButtonBoxPacket(false);
            packet.blink_rate = 2;
        }
        if (state.CurrentState.IsAllBusy)
        {
            packet.bkg_rgb_off = Colors.color_green;
            packet.bkg_rgb_on = Colors.color_green;
            packet.border_rgb_off = Colors.color_black;
            packet.border_rgb_on = Colors.color_black;
            packet.line1_text = state.Device.ToButtonBoxPacket(false);
        }
        if (state.CurrentState.IsIRing)
        {
            // Own-side ringing looks the same as own-side busy: dark and bright green, blinking at
            // rate 2.
            packet.bkg_rgb_off = Colors.color_darkGreen;
            packet.bkg_rgb_on = Colors.color_green;
            packet.border_rgb_off = Colors.color_black;
            packet.border_rgb_on = Colors.color_black;
            packet.line1_text = state.Device.ToButtonBoxPacket(false);
            packet.blink_rate = 2;
        }
        if (state.CurrentState.IsURing)
        {
            ushort bright;
            ushort dark;
            // Priority ringing uses salmon instead of red, as on the CDT speed-dial button.
            if (state.IsPriority)
            {
                bright = Colors.color_salmon;
                dark = Colors.color_salmon_dark;
            }
            else
            {
                bright = Colors.color_red;
                dark = Colors.color_darkRed;
            }
            packet.bkg_rgb_off = dark;
            packet.bkg_rgb_on = bright;
            packet.border_rgb_off = Colors.color_black;
            packet.border_rgb_on = Colors.color_black;
            packet.line1_text = state.Device.ToButtonBoxPacket(false);
            packet.blink_rate = 2;
        }

        packet.text_rgb_off = Colors.color_white;
        packet.text_rgb_on = Colors.color_white;
        // The footer starts as whatever GetButton left in line4_text, since this method never sets
        // it before here.
        if (string.IsNullOrEmpty(packet.line4_text))
        {
            packet.line4_text = "     ICM";
        }
        else
        {
            // A non-empty footer keeps all but its last three characters and ends in ICM, so
            // "ABCDEFGH" becomes "ABCDEICM". This needs at least three characters, because a
            // shorter value makes Substring throw ArgumentOutOfRangeException.
            packet.line4_text = packet.line4_text.Substring(0, packet.line4_text.Length - 3) + "ICM";
        }

        // Done.
        return packet;
    }

    /// <summary>
    /// This follows the same gate as Refresh: when intercom is disallowed, the press is handled
    /// exactly like a press on an empty button; otherwise the base trader-button handling runs.
    /// </summary>
    public override void OnButtonPressed(IButtonBoardService buttonBoardService, IButtonBoardMode mode, bool isKeyDown)
    {
        if (buttonBoardService.ProductTypeService.CurrentProductType.AllowIntercom)
        {
            base.OnButtonPressed(buttonBoardService, mode, isKeyDown);
        }
        else
        {
            mode.OnEmptyButtonPressed(buttonBoardService, isKeyDown);
        }
    }
}
