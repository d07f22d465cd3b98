/*
 * Draws the intercom do-not-disturb toggle as a purple key whose third line shows the DnD flag
 * from storage, and forwards presses to the active mode after logging a KPI event.
 */
using C9ButtonBoard.Contracts;
using Colors = C9ButtonBoard.Contracts.Colors;

namespace QuabeVia.Components.ButtonBoard.UsbNew.Buttons
{
    public class ButtonBoardIntercomDndButton : ButtonBoardFunctionButtonBase
    {
        public override ButtonType ButtonType => ButtonType.IntercomDnd;

        public override void Refresh(IButtonBoardService buttonBoardService,
            ButtonBoardMode mode)
        {
            var print = ButtonBox.GetButton(Mapping.Id,
                Mapping.ButtonBoxIndex,
                Mapping.LogService);


            print.bkg_rgb_off = Colors.color_purple;
            print.bkg_rgb_on = Colors.color_purple;
            print.border_rgb_off = Colors.color_black;
            print.border_rgb_on = Colors.color_black;
            print.blink_rate = 10;
            print.text_rgb_off = Colors.color_white;
            print.text_rgb_on = Colors.color_white;

            print.line2_text = "ICM";
            // Both labels are eight characters long: "DnD-On" carries two trailing spaces and
            // "DnD-Off" carries one.
            print.line3_text = buttonBoardService.Storage.IsIntercomDnD
                ? "DnD-On  "
                : "DnD-Off ";

            buttonBoardService.Device.SendToDevice(Mapping.PageIndex, print);
        }

        public override void OnButtonPressed(IButtonBoardService buttonBoardService,
            IButtonBoardMode mode,
            bool isKeyDown)
        {
            // The KPI event is logged on every call, whatever the value of isKeyDown.
            Mapping.LogService.Kpi("ICM DnD used");
            mode.OnIntercomDndPressed(buttonBoardService, isKeyDown);
        }
    }
}
