/*
 * Draws and handles a button-board key that launches the dial pad, but only while the user's
 * dial-tone product preference is Pbx. Refresh reads the button box for this mapping, sets its
 * colours and text, and sends it to the mapping's page; otherwise it sends an empty button to the
 * same slot. OnButtonPressed checks the same preference when the key is pressed and forwards the
 * press to either the mode's dial-pad handler or its empty-button handler, so the key acts as
 * blank whenever it is drawn blank.
 */
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Services;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Pbx;
using NLog;

namespace QuabeVia.Components.ButtonBoard.UsbNew.Buttons
{
    public class ButtonBoardPbxDialPadLaunchButton : ButtonBoardFunctionButtonBase
    {
        public override ButtonType ButtonType => ButtonType.BUTTON_TYPE_DIALPAD_LAUNCH;

        public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
        {
            // The preference is read on each refresh, so a change shows up the next time Refresh
            // runs.
            if (buttonBoardService.UserPreferenceCacheService.General.DialToneProduct == DialPlanProduct.Pbx)
            {
                var box = ButtonBox.GetButton(Mapping.Id, Mapping.ButtonBoxIndex);

                box.bkg_rgb_off = Colors.color_purple;
                box.bkg_rgb_on = Colors.color_purple;
                box.border_rgb_off = Colors.color_black;
                box.border_rgb_on = Colors.color_black;

                box.blink_rate = 10;

                box.text_rgb_off = Colors.color_white;
                box.text_rgb_on = Colors.color_white;

                box.line2_text = "DialPad";

                // The third text line follows the service's current dial-pad state, and any state
                // other than NewCall or ToneMode blanks it.
                switch (buttonBoardService.DialPadState)
                {
                    case DialPadMode.NewCall:
                        box.line3_text = "New Call";
                        break;

                    case DialPadMode.ToneMode:
                        box.line3_text = "Tone";
                        break;

                    default:
                        box.line3_text = "";
                        break;
                }

                buttonBoardService.Device.SendToDevice(Mapping.PageIndex, box);
            }
            else
            {
                // The empty button takes the same box index and page as the dial-pad key, so it
                // overwrites that slot.
                buttonBoardService.Device.SendToDevice(Mapping.PageIndex, ButtonBoardEmptyButton.MakeEmptyButton(string.Empty, Mapping.ButtonBoxIndex));
            }
        }

        public override void OnButtonPressed(IButtonBoardService buttonBoardService, IButtonBoardMode mode, bool isKeyDown)
        {
            // The KPI entry is logged for every call, key down and key up alike, before the
            // preference is checked.
            Logger.LogKpi("DialPad Launch used");

            if (buttonBoardService.UserPreferenceCacheService.General.DialToneProduct == DialPlanProduct.Pbx)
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
