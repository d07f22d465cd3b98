/*
 * Draws and handles the ring-down privacy function button, which exists only while the user's
 * PrivacyDefault preference is above zero; otherwise it is drawn and handled as an empty button.
 * Refresh builds an "RD Priv" button and styles it by whether the board is in privacy mode. A
 * press is passed to the mode's ring-down privacy handler together with this button.
 */
using C9ButtonBoard.Contracts;
using DrameNix.Contracts;

namespace QuabeVia.Components.ButtonBoard.UsbNew.Buttons
{
    public class ButtonBoardRingDownPrivacyButton : ButtonBoardFunctionButtonBase
    {
        public override ButtonType ButtonType => ButtonType.Privacy;

        public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
        {
            if (buttonBoardService.UserPreferenceCacheService.General.PrivacyDefault > 0)
            {
                var packet = ButtonBox.GetButton("RD Priv", Mapping.ButtonBoxIndex, Mapping.LogService);
                // In privacy mode the background and border swap black and purple between off and
                // on, with blink rate 2. Any other mode gets a solid purple button with a black
                // border and blink rate 10.
                if (mode == ButtonBoardMode.Privacy)
                {
                    packet.bkg_rgb_off = Colors.color_black;
                    packet.bkg_rgb_on = Colors.color_purple;

                    packet.border_rgb_off = Colors.color_purple;
                    packet.border_rgb_on = Colors.color_black;

                    packet.blink_rate = 2;
                }
                else
                {
                    packet.bkg_rgb_off = Colors.color_purple;
                    packet.bkg_rgb_on = Colors.color_purple;

                    packet.border_rgb_off = Colors.color_black;
                    packet.border_rgb_on = Colors.color_black;

                    packet.blink_rate = 10;
                }

                packet.text_rgb_off = Colors.color_white;
                packet.text_rgb_on = Colors.color_white;

                buttonBoardService.Device.SendToDevice(Mapping.PageIndex, packet);
            }
            else
            {
                buttonBoardService.Device.SendToDevice(Mapping.PageIndex, ButtonBoardEmptyButton.MakeEmptyButton(string.Empty, Mapping.ButtonBoxIndex, Mapping.LogService));
            }
        }

        public override void OnButtonPressed(IButtonBoardService buttonBoardService, IButtonBoardMode mode, bool isKeyDown)
        {
            // Same preference check as Refresh, so a press reaches privacy handling only while the
            // button is drawn as a privacy button.
            if (buttonBoardService.UserPreferenceCacheService.General.PrivacyDefault > 0)
            {
                mode.OnRingDownPrivacyPressed(this, buttonBoardService, isKeyDown);
            }
            else
            {
                mode.OnEmptyButtonPressed(buttonBoardService, isKeyDown);
            }
        }
    }
}
