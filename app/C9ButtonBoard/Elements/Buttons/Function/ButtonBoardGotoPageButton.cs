/*
 * Renders a page-navigation button, labelled with its custom label when one is set, and passes
 * presses, together with the button itself, to the mode's OnGoToPagePressed.
 */
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Elements.Buttons;
using C9ButtonBoard.Contracts.Modes;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.USB;

namespace C9ButtonBoard.Elements.Buttons.Function
{
    public class ButtonBoardGotoPageButton : ButtonBoardFunctionButtonBase
    {
        public override ButtonType ButtonType => ButtonType.GotoPage;

        public override void OnButtonPressed(IButtonBoardService buttonBoardService, IButtonBoardMode mode, bool isKeyDown)
        {
            mode.OnGoToPagePressed(this, buttonBoardService, isKeyDown);
        }

        public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
        {
            var displayName = Mapping.Id;
            var customLabel = string.Empty;

            // A label that is missing or empty leaves the mapping Id as the name.
            if (buttonBoardService.MappingService.ButtonBoardCustomLabelMapping.TryGetValue(displayName, out customLabel) && !string.IsNullOrEmpty(customLabel))
                displayName = customLabel;

            // The rename runs after the label lookup, so it applies to whichever name won: Id
            // "GOTO PAGE-1" with no label shows "GO HOME", while the same Id with label "Desk"
            // shows "Desk".
            if (displayName == "GOTO PAGE-1")
                displayName = "GO HOME";

            // Unlike the other function buttons, the packet is built from the display name rather
            // than Mapping.Id.
            var packet = ButtonBox.GetButton(displayName, Mapping.ButtonBoxIndex, Mapping.LogService);

            packet.bkg_rgb_off = Colors.color_purple;
            packet.bkg_rgb_on = Colors.color_purple;
            packet.border_rgb_off = Colors.color_black;
            packet.border_rgb_on = Colors.color_black;
            packet.blink_rate = 10;
            packet.text_rgb_off = Colors.color_white;
            packet.text_rgb_on = Colors.color_white;

            buttonBoardService.Device.SendToDevice(Mapping.PageIndex, packet);
        }
    }
}
