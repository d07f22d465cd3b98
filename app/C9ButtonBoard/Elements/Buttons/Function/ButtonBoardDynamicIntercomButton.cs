/*
 * Draws one key that shows either an intercom directory button or, when a dynamic intercom is
 * displayed, that intercom's state, and forwards every press to the mode's directory handler.
 * Refresh requires the current product type to allow intercom and dynamic intercom to be enabled
 * in the read-only user settings. Otherwise, or when no state cache exists for the displayed
 * intercom, an empty key is sent instead.
 */
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Modes;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.USB;
using C9ButtonBoard.Elements.Buttons.CallType;
using DrameNix.Common.ProductType;
using C9StateMachine;

namespace C9ButtonBoard.Elements.Buttons.Function
{
    public class ButtonBoardDynamicIntercomButton : ButtonBoardFunctionButtonBase
    {
        public override ButtonType ButtonType => ButtonType.IntercomDirectory;

        public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
        {
            // The cast assumes the current product type implements ITraderProductTypeControl; if
            // it does not, the cast throws.
            if (((ITraderProductTypeControl)buttonBoardService.ProductTypeService.CurrentProductType).AllowIntercom
               && buttonBoardService.UserInfoCacheService.Value.ReadOnlySettings.DynamicIntercomEnabled)
            {
                var button = ButtonBox.GetButton(Mapping.Id, Mapping.ButtonBoxIndex, Mapping.LogService);

                //directory button style
                if (string.IsNullOrEmpty(buttonBoardService.Storage.DisplayedDynamicIcm))
                {
                    // Only the on colours change with the directory state: open gives black with a
                    // purple border at rate 2, closed gives plain purple at rate 10.
                    if (buttonBoardService.Storage.IsIntercomDirectoryOpen)
                    {
                        button.bkg_rgb_on = Colors.color_black;
                        button.border_rgb_on = Colors.color_purple;
                        button.blink_rate = 2;
                    }
                    else
                    {
                        button.bkg_rgb_on = Colors.color_purple;
                        button.border_rgb_on = Colors.color_black;
                        button.blink_rate = 10;
                    }

                    button.bkg_rgb_off = Colors.color_purple;
                    button.border_rgb_off = Colors.color_black;
                }
                else //icm style
                {
                    var cache = buttonBoardService.StateService.GetButtonStateCache<IntercomState>(buttonBoardService.Storage.DisplayedDynamicIcm);
                    if (cache == null)
                    {
                        buttonBoardService.Device.SendToDevice(Mapping.PageIndex, ButtonBoardEmptyButton.MakeEmptyButton(Mapping.Id, Mapping.ButtonBoxIndex, Mapping.LogService));
                        return;
                    }

                    button = ButtonBoardIntercomButton.GeneratePrintPacket(cache, Mapping.ButtonBoxIndex, Mapping.LogService);
                    if (string.IsNullOrEmpty(button.line4_text))
                    {
                        button.line4_text = "     " + "ICM";
                    }
                    else
                    {
                        // Keeps the text length and overwrites its last three characters, so
                        // ABCDEFGH becomes ABCDEICM; the empty case gets five spaces plus ICM,
                        // which is eight characters.
                        button.line4_text = button.line4_text.Substring(0, button.line4_text.Length - 3) + "ICM";
                    }
                }

                button.text_rgb_off = Colors.color_white;
                button.text_rgb_on = Colors.color_white;
                buttonBoardService.Device.SendToDevice(Mapping.PageIndex, button);
            }
            else
            {
                buttonBoardService.Device.SendToDevice(Mapping.PageIndex, ButtonBoardEmptyButton.MakeEmptyButton(string.Empty, Mapping.ButtonBoxIndex, Mapping.LogService));
            }
        }

        public override void OnButtonPressed(IButtonBoardService buttonBoardService, IButtonBoardMode mode, bool isKeyDown)
        {
            mode.OnIntercomDirectoryPressed(buttonBoardService, isKeyDown);
        }
    }
}
