/*
 * Draws a group button from the group state cache and hands its presses to the current mode.
 * Refresh shows green with a black border when the group state is true and dark blue with a grey
 * border otherwise, then sends the packet to the mapping's page.
 */
namespace C9ButtonBoard.Elements.Buttons.CallType;

using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Elements.Buttons;
using C9ButtonBoard.Contracts.Elements.Buttons.Cache;
using C9ButtonBoard.Contracts.Modes;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.USB;
using C9StateMachine;

public class ButtonBoardGroupButton : ButtonBoardButtonBase
{
    public override ButtonType ButtonType => ButtonType.Group;

    /// <summary>
    /// Refresh never sends an empty button: a missing group cache gives GetButton a null label, and
    /// the ?? false check picks the dark-blue branch.
    /// </summary>
    public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
    {
        // Get the state cache.
        IGroupButtonStateCache? stateCache = buttonBoardService.StateService.GetGroupStateCache(Mapping.Id);
        // Get the button box button.
        clo_packet_button_box_t packet = ButtonBox.GetButton(stateCache?.Label, Mapping.ButtonBoxIndex, Mapping.LogService);

        // Set the colors for up or down.
        if (stateCache?.State ?? false)
        {
            packet.bkg_rgb_off = Colors.color_green;
            packet.bkg_rgb_on = Colors.color_green;
            packet.border_rgb_off = Colors.color_black;
            packet.border_rgb_on = Colors.color_black;
        }
        else
        {
            packet.bkg_rgb_off = Colors.color_darkblue;
            packet.bkg_rgb_on = Colors.color_darkblue;
            packet.border_rgb_off = Colors.color_grayscale10;
            packet.border_rgb_on = Colors.color_grayscale10;
        }
        packet.text_rgb_off = Colors.color_white;
        packet.text_rgb_on = Colors.color_white;
        // blink_rate 10 applies in both the up and the down colouring.
        packet.blink_rate = 10;

        // Send the packet.
        buttonBoardService.Device.SendToDevice(Mapping.PageIndex, packet);
    }

    /// <summary>
    /// The mode receives this button and the isKeyDown flag unchanged.
    /// </summary>
    public override void OnButtonPressed(IButtonBoardService buttonBoardService, IButtonBoardMode mode, bool isKeyDown)
    {
        // Let the mode deal with it.
        mode.OnGroupButtonPressed(this, buttonBoardService, isKeyDown);
    }
}
