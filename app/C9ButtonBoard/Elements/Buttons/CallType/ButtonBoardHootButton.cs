/*
 * Draws a hoot button. Refresh fetches the hoot state cache for the mapped id and sends either an
 * empty button labelled with that id or the packet built by GeneratePrintPacket.
 * GeneratePrintPacket is public and static, so it needs only a state cache, a box index and a log
 * service. It applies the state checks as separate ifs rather than an else-if chain.
 */
namespace C9ButtonBoard.Elements.Buttons.CallType;

using C9Logging.Contracts;
using MineTra.Components.Gateway;
using C9StateMachine;
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Elements.Buttons;
using C9ButtonBoard.Contracts.Elements.Buttons.Cache;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.USB;
using C9ButtonBoard.Contracts.Modes;

public class ButtonBoardHootButton : ButtonBoardTraderButtonBase
{
    public override ButtonType ButtonType => ButtonType.Hoot;

    public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
    {
        // Get the state cache.
        ITraderButtonStateCache<HootState>? stateCache = buttonBoardService.StateService.GetButtonStateCache<HootState>(Mapping.Id);
        // Unlike the CDT button, the empty button here carries the mapping id as its label.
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

    public static clo_packet_button_box_t GeneratePrintPacket(ITraderButtonStateCache<HootState> state, int buttonBoxIndex, ILogService logService)
    {
        // Get the button box button.
        clo_packet_button_box_t packet = ButtonBox.GetButton(state.Label, buttonBoxIndex, logService);
        packet.line4_text = "    HOOT";

        // Set the colors for state.
        if (state.CurrentState.IsOffline)
        {
            // Offline and active states leave line1_text and blink_rate as GetButton set them.
            packet.bkg_rgb_off = Colors.color_black;
            packet.bkg_rgb_on = Colors.color_black;
            packet.border_rgb_off = Colors.color_grayscale10;
            packet.border_rgb_on = Colors.color_grayscale10;
        }
        // Each check is independent, so when several state flags are true the later block wins for
        // colours and caller text. For example, IsIBusy and IsAllBusy together end with both
        // colours green from the all-busy block, while blink_rate keeps the 2 set by the IBusy
        // block.
        if (state.CurrentState.IsActive)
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
            // The privacy flag is always false for hoot caller text.
            packet.line1_text = state.Device.ToButtonBoxPacket(false);
            packet.blink_rate = 2;
        }
        if (state.CurrentState.IsUBusy)
        {
            packet.bkg_rgb_off = Colors.color_darkRed;
            packet.bkg_rgb_on = Colors.color_red;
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

        // Text colour is set after all state checks, so every state draws white text.
        packet.text_rgb_off = Colors.color_white;
        packet.text_rgb_on = Colors.color_white;

        // Done
        return packet;
    }
}
