/*
 * Shows a Silence button whose look and lower label follow the stored master volume. A press is
 * logged, and handling is passed to the current mode.
 */
namespace C9ButtonBoard.Elements.Buttons.Function
{
    using Contracts;
    using Contracts.Modes;
    using Contracts.Services;
    using Contracts.USB;
    using C9Logging.Contracts;

    public class ButtonBoardSilenceAllButton : ButtonBoardFunctionButtonBase
    {
        public override ButtonType ButtonType => ButtonType.SilenceAll;

        public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
        {

            var result = ButtonBox.GetButton(Mapping.Id, Mapping.ButtonBoxIndex, Mapping.LogService);
            // Any volume below 1 counts as muted. For example, 0 gives a black and purple button
            // labelled "All On", while 5 gives a solid purple one labelled "All Off".
            if (buttonBoardService.Storage.MasterVolume < 1) // muted
            {
                result.bkg_rgb_off = Colors.color_black;
                result.bkg_rgb_on = Colors.color_purple;
                result.border_rgb_off = Colors.color_purple;
                result.border_rgb_on = Colors.color_black;
                result.line3_text = "All On";
            }
            else
            {
                result.bkg_rgb_off = Colors.color_purple;
                result.bkg_rgb_on = Colors.color_purple;
                result.border_rgb_off = Colors.color_black;
                result.border_rgb_on =  Colors.color_black;
                result.line3_text = "All Off";
            }

            result.text_rgb_off = Colors.color_white;
            result.text_rgb_on = Colors.color_white;
            result.line2_text = "Silence";

            buttonBoardService.Device.SendToDevice(Mapping.PageIndex, result);
        }

        public override void OnButtonPressed(IButtonBoardService buttonBoardService, IButtonBoardMode mode, bool isKeyDown)
        {
            Mapping.LogService.Kpi($"Silence All pressed on button board");
            // Both key-down and key-up are passed on with the flag, so the mode decides what a
            // press and a release do.
            mode.OnSilenceAllPressed(buttonBoardService, isKeyDown);
        }
    }
}
