/*
 * Renders the ICM DnD button in the standard function colours, with its third line showing the
 * intercom DnD flag from storage, and logs presses before forwarding them to the mode.
 */
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Elements.Buttons;
using C9ButtonBoard.Contracts.Modes;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.USB;
using C9Logging.Contracts;
using System;

namespace C9ButtonBoard.Elements.Buttons.Function
{
    public class ButtonBoardIntercomDndButton : ButtonBoardFunctionButtonBase
    {
        public override ButtonType ButtonType => ButtonType.IntercomDnd;

        public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
        {
            var packet = ButtonBox.GetButton(Mapping.Id, Mapping.ButtonBoxIndex, Mapping.LogService);

            packet.bkg_rgb_off = Colors.color_purple;
            packet.bkg_rgb_on = Colors.color_purple;
            packet.border_rgb_off = Colors.color_black;
            packet.border_rgb_on = Colors.color_black;
            packet.blink_rate = 10;
            packet.text_rgb_off = Colors.color_white;
            packet.text_rgb_on = Colors.color_white;
            packet.line2_text = "ICM";
            // Both strings are eight characters, padded with spaces, so the line has the same
            // length whether the flag is set or not.
            packet.line3_text = buttonBoardService.Storage.IsIntercomDnD ? "DnD-On  " : "DnD-Off ";

            buttonBoardService.Device.SendToDevice(Mapping.PageIndex, packet);
        }

        public override void OnButtonPressed(IButtonBoardService buttonBoardService, IButtonBoardMode mode, bool isKeyDown)
        {
            // The Kpi event is logged on both key down and key up, as isKeyDown is not checked.
            Mapping.LogService.Kpi("ICM DnD used", Array.Empty<Loggers>());
            mode.OnIntercomDndPressed(buttonBoardService, isKeyDown);
        }
    }
}
