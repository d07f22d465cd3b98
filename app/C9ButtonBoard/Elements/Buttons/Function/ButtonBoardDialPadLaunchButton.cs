/*
 * Draws and handles the DialPad launch key for every dial-tone product other than ClickToCall, the
 * opposite of the C2C keys, and labels it with the current dial-pad state. Under ClickToCall it is
 * drawn blank and presses fall through to the empty-key handler. Refresh and OnButtonPressed test
 * the product with the same != check, so the key's look and behaviour switch together.
 */
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Modes;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.USB;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Contracts;

namespace C9ButtonBoard.Elements.Buttons.Function
{
    /// <summary>
    /// Shown for every dial-tone product except ClickToCall.
    /// </summary>
    public class ButtonBoardDialPadLaunchButton : ButtonBoardFunctionButtonBase
    {
        public override ButtonType ButtonType => ButtonType.DialPadLaunch;

        /// <summary>
        /// The mode argument is not used; only the product and DialPadState decide the packet.
        /// </summary>
        public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
        {
            // Any product value other than ClickToCall shows the key.
            if (buttonBoardService.UserPreferenceCacheService.General.DialToneProduct != DialPlanProduct.ClickToCall)
            {
                // The packet starts from this mapping's id, and the colours and text below then
                // overwrite its fields.
                var button = ButtonBox.GetButton(Mapping.Id, Mapping.ButtonBoxIndex, Mapping.LogService);

                button.bkg_rgb_off = Colors.color_purple;
                button.bkg_rgb_on = Colors.color_purple;
                button.border_rgb_off = Colors.color_black;
                button.border_rgb_on = Colors.color_black;
                button.blink_rate = 10;
                button.text_rgb_off = Colors.color_white;
                button.text_rgb_on = Colors.color_white;
                button.line2_text = "DialPad";
                // Shows the dial-pad state on line 3; any other state clears the line.
                switch(buttonBoardService.DialPadState)
                {
                    // For example, DialPadState NewCall gives line3_text "New Call", exactly eight
                    // characters, and DialTone gives "Tone".
                    case DialPadMode.NewCall:
                        button.line3_text = "New Call";
                        break;
                    case DialPadMode.DialTone:
                        button.line3_text = "Tone";
                        break;
                    default:
                        button.line3_text = "";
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
            // Logged before the product check, so presses on an empty key are counted too.
            Mapping.LogService.Kpi("DialPad Launch used");
            if (buttonBoardService.UserPreferenceCacheService.General.DialToneProduct != DialPlanProduct.ClickToCall)
            {
                // Both key-down and key-up reach the mode handler, because the press is not
                // filtered by isKeyDown here.
                mode.OnDialPadLaunchPressed(buttonBoardService, isKeyDown);
            }
            else
            {
                mode.OnEmptyButtonPressed(buttonBoardService, isKeyDown);
            }
        }
    }
}
