/*
 * Draws and handles the C2C Mute key. It is shown only when the cached dial plan product is C2C;
 * otherwise it is replaced by an empty button whose presses go to the empty-button handler. Unlike
 * the DnD and Privacy keys, it derives directly from ButtonBoardButtonBase. Refresh styles the key
 * from the board mode passed in, while OnButtonPressed reads the mode from the IButtonBoardMode
 * object before delegating.
 */
using C9ButtonBoard.Contracts;
using DrariRia.Enums;
using DrameNix.Common.Components.UserPreferences;

namespace QuabeVia.Components.ButtonBoard.UsbNew.Buttons
{
    public class ButtonBoardC2CMuteButton : ButtonBoardButtonBase
    {
        public override ButtonType ButtonType
        {
            get { return ButtonType.C2CMute; }
        }

        public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
        {
            if (buttonBoardService.UserPreferenceCacheService.General.DialToneProduct == DialPlanProduct.C2C)
            {
                var button = ButtonBox.GetButton(Mapping.Id, Mapping.ButtonBoxIndex, Mapping.LogService);

                // In Mute mode, purple and black swap between the off and on states, blink_rate is
                // 2 and line three reads "On". Any other mode gets solid purple, blink_rate 10,
                // and line three as GetButton left it.
                if (mode == ButtonBoardMode.Mute)
                {
                    button.bkg_rgb_off = Colors.color_black;
                    button.bkg_rgb_on = Colors.color_purple;
                    button.border_rgb_off = Colors.color_purple;
                    button.border_rgb_on = Colors.color_black;
                    button.blink_rate = 2;
                    button.line3_text = "On      ";
                }
                else
                {
                    button.bkg_rgb_off = Colors.color_purple;
                    button.bkg_rgb_on = Colors.color_purple;
                    button.border_rgb_off = Colors.color_black;
                    button.border_rgb_on = Colors.color_black;
                    button.blink_rate = 10;
                }

                button.line2_text = "C2C Mute";

                button.text_rgb_off = Colors.color_white;
                button.text_rgb_on = Colors.color_white;

                buttonBoardService.Device.SendToDevice(Mapping.PageIndex, button);
            }
            else
            {
                buttonBoardService.Device.SendToDevice(Mapping.PageIndex,
                    ButtonBoardEmptyButton.MakeEmptyButton(string.Empty, Mapping.ButtonBoxIndex, Mapping.LogService));
            }
        }

        public override void OnButtonPressed(IButtonBoardService buttonBoardService, IButtonBoardMode mode, bool isKeyDown)
        {
            if (buttonBoardService.UserPreferenceCacheService.General.DialToneProduct == DialPlanProduct.C2C)
            {
                // The KPI event is logged only when the press arrives in Idle or Dial mode.
                // Presses in any other mode, such as Mute, are forwarded without it.
                if (mode.Mode == ButtonBoardMode.Idle || mode.Mode == ButtonBoardMode.Dial)
                {
                    Mapping.LogService.Kpi("C2C BB Mute mode used");
                }
                mode.OnC2CMutePressed(buttonBoardService, isKeyDown);
            }
            else
            {
                mode.OnEmptyButtonPressed(buttonBoardService, isKeyDown);
            }
        }
    }
}
