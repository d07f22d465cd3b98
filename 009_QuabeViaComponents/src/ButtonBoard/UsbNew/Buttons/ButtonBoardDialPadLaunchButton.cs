using C9ButtonBoard.Contracts;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Pbx;
using DrameNix.Contracts;

namespace QuabeVia.Components.ButtonBoard.UsbNew.Buttons
{
    public class ButtonBoardDialPadLaunchButton : ButtonBoardFunctionButtonBase
    {
        public override ButtonType ButtonType => ButtonType.FunctButtonDialPadLaunch;

        public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
        {
            if (buttonBoardService.UserPreferenceCacheService.General.DialToneProduct != DialPlanProduct.MiVoice)
            {
                // Unlike the conference key, the label comes from Mapping.Id, and blink_rate 10 is
                // used with the same purple for both lit states.
                clo_packet_button_box_t button = ButtonBox.GetButton(Mapping.Id, Mapping.ButtonBoxIndex, Mapping.LogService);
                button.bkg_rgb_off = Colors.color_purple;
                button.bkg_rgb_on = Colors.color_purple;
                button.border_rgb_off = Colors.color_black;
                button.border_rgb_on = Colors.color_black;
                button.blink_rate = 10;
                button.text_rgb_off = Colors.color_white;
                button.text_rgb_on = Colors.color_white;

                button.line2_text = "DialPad";

                switch (buttonBoardService.DialPadState)
                {
                    case DialPadMode.NewCall:
                        button.line3_text = "New Call";
                        break;

                    case DialPadMode.ToneToPremise:
                        button.line3_text = "Tone";
                        break;

                    default:
                        button.line3_text = string.Empty;
                        break;
                }

                buttonBoardService.Device.SendToDevice(Mapping.PageIndex, button);
            }
            else
            {
                buttonBoardService.Device.SendToDevice(Mapping.PageIndex, ButtonBoardEmptyButton.MakeEmptyButton(string.Empty, Mapping.ButtonBoxIndex, Mapping.LogService));
            }
        }

        public override void OnButtonPressed(IButtonBoardService buttonBoardService, IButtonBoardMode mode, bool isKeyDown)
        {
            // The KPI entry is logged before the product check, so every press is counted,
            // including MiVoice presses that are handled as empty-button presses.
            Mapping.LogService.Kpi("DialPad Launch used");

            if (buttonBoardService.UserPreferenceCacheService.General.DialToneProduct != DialPlanProduct.MiVoice)
            {
                mode.OnDialPadLaunchPressed(buttonBoardService, isKeyDown);
            }
            else
            {
                mode.OnEmptyButtonPressed(buttonBoardService, isKeyDown);
            }
        }
    }
}
