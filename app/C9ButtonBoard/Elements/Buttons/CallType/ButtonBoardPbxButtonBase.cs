/*
 * Builds the button-box print packet for a PBX extension or speed-dial button from its current
 * call item. It starts from a base packet built from the label, adding the extension when there is
 * a call model or a 3-way conference. Background, border, blink rate and first-line text are then
 * chosen by one precedence chain: PBX not registered, then privacy on a non-speed-dial button,
 * then privacy on a speed dial, then the call UI state. After the chain, text is forced white, and
 * two border overrides run in order: blue, then purple, so a muted call's purple always wins.
 */
using System.Linq;
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Modes;
using C9ButtonBoard.Contracts.USB;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.Services.Pbx;
using C9CallTypes.Pbx;
using C9CallTypes.Pbx.Contracts;
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using C9CallTypes.Pbx.Services.CallManager;
using C9Logging.Contracts;
using MineTra.Components.Gateway;
using MineTra.Contracts;
using DrameNix.Common.Components.Extension;

namespace C9ButtonBoard.Elements.Buttons.CallType
{
    public abstract class ButtonBoardPbxButtonBase : ButtonBoardButtonBase
    {
        private const int MaxCharsPerLine = 8;

        public static clo_packet_button_box_t GeneratePrintPacket(IButtonBoardService buttonBoardService, bool isSpeedDial,
            PbxButtonBoxPrintItem state, int buttonBoxIndex, ILogService logService)
        {
            // Get the intial button
            clo_packet_button_box_t printBtn;
            // Calls with a model, and 3-way conferences, also pass the extension to the base
            // packet; every other item is built from the label alone.
            if (state.Is3WayConference || state.CallModel != null)
                printBtn = ButtonBox.GetButtonEx(state.Label, state.Extension, buttonBoxIndex, logService);
            else
                printBtn = ButtonBox.GetButton(
                    state.Label, buttonBoxIndex, logService);


            // An unregistered PBX takes precedence over privacy and call state, so every button is
            // drawn black with a grey border.
            if (!buttonBoardService.Storage.IsPbxRegistered)
            {
                printBtn.bkg_rgb_off = Colors.color_black;
                printBtn.bkg_rgb_on = Colors.color_black;

                printBtn.border_rgb_off = Colors.color_grayscale10;
                printBtn.border_rgb_on = Colors.color_grayscale10;

                if (string.IsNullOrEmpty(printBtn.line4_text))
                    printBtn.line4_text = "     C2C";
                else
                    printBtn.line4_text = printBtn.line4_text.Substring(0, printBtn.line4_text.Length - 3) + "C2C";
            }
            // Privacy
            else if (state.IsPrivacyOn && !isSpeedDial)
            {
                // Privacy on an extension button shows solid red and the extension in place of the
                // label's lower lines.
                printBtn.bkg_rgb_off = Colors.color_red;
                printBtn.bkg_rgb_on = Colors.color_red;

                printBtn.border_rgb_off = Colors.color_black;
                printBtn.border_rgb_on = Colors.color_black;

                printBtn.line1_text = C9AudioRecDeviceTypeExtensions.ToButtonBoxPacket(state.ButtonBoardInstanceIdText,
                    AudioDeviceTarget.None, false);

                if (state.Extension.Length >= MaxCharsPerLine)
                {
                    var split1 = state.Extension.Substring(0, MaxCharsPerLine);
                    var split2 = state.Extension.Substring(MaxCharsPerLine, state.Extension.Length - MaxCharsPerLine);
                    printBtn.line2_text = split1;
                    printBtn.line3_text = split2.Length > 0 ? split2 + " " : "";
                }
                else
                {
                    printBtn.line2_text = state.Extension;
                    printBtn.line3_text = string.Empty;
                }

                printBtn.line4_text = string.Empty;
            }
            else if ((state.SetPrivacy || state.IsPrivacyOn) && isSpeedDial)
            {
                if (state.State == CallUiStates.Connected)
                {
                    printBtn.bkg_rgb_off = Colors.color_darkGreen;
                    printBtn.bkg_rgb_on = Colors.color_green;

                    printBtn.border_rgb_off = Colors.color_black;
                    printBtn.border_rgb_on = Colors.color_black;

                    // A blink rate of 2 alternates between the dark-green off colour and the green
                    // on colour while the call is connected.
                    printBtn.blink_rate = 2;
                }
                else if (state.State == CallUiStates.Paper || state.State == CallUiStates.Joined ||
                         state.State == CallUiStates.ConferenceWaiting)
                {
                    printBtn.bkg_rgb_off = Colors.color_yellow;
                    printBtn.bkg_rgb_on = Colors.color_lightYellow;

                    printBtn.border_rgb_off = Colors.color_black;
                    printBtn.border_rgb_on = Colors.color_black;
                    // Hold recall raises the blink rate to 8; otherwise the base packet's blink
                    // rate is kept.
                    if (state.IsHoldRecall) printBtn.blink_rate = 8;
                }
                else
                {
                    printBtn.bkg_rgb_off = Colors.color_green;
                    printBtn.bkg_rgb_on = Colors.color_green;

                    printBtn.border_rgb_off = Colors.color_black;
                    printBtn.border_rgb_on = Colors.color_black;
                }

                // UI DeviceTarget, should be same as the UI RecDeviceTarget
                printBtn.line1_text = C9AudioRecDeviceTypeExtensions.ToButtonBoxPacket(state.ButtonBoardInstanceIdText,
                    CallModelExtension.GetUIAudioDeviceTarget(
                        buttonBoardService.UserPreferenceCacheService.General.RememberDeviceOnHeldCalls,
                        state.State, state.DeviceTarget,
                        buttonBoardService.AudioDeviceManager.GetDefaultDevice(MineTra.Contracts.CallType.Pbx)),
                    true);
            }
            else
            {
                // An item with no call model and no 3-way conference is drawn as an idle line, in
                // dark blue with the same C2C tag logic as the unregistered case.
                if (state.CallModel == null && !state.Is3WayConference)
                {
                    printBtn.bkg_rgb_off = Colors.color_darkblue;
                    printBtn.bkg_rgb_on = Colors.color_darkblue;

                    printBtn.border_rgb_off = Colors.color_grayscale10;
                    printBtn.border_rgb_on = Colors.color_grayscale10;

                    printBtn.line1_text = C9AudioRecDeviceTypeExtensions.ToButtonBoxPacket(
                        state.ButtonBoardInstanceIdText, AudioDeviceTarget.None, false);

                    if (string.IsNullOrEmpty(printBtn.line4_text))
                        printBtn.line4_text = "     C2C";
                    else
                        printBtn.line4_text = printBtn.line4_text.Substring(0, printBtn.line4_text.Length - 3) +
                                              "C2C";
                }
                else if (state.State == CallUiStates.Paper || state.State == CallUiStates.Joined ||
                         state.State == CallUiStates.ConferenceWaiting)
                {
                    printBtn.bkg_rgb_off = Colors.color_yellow;
                    printBtn.bkg_rgb_on = Colors.color_lightYellow;

                    printBtn.border_rgb_off = Colors.color_black;
                    printBtn.border_rgb_on = Colors.color_black;

                    // UI DeviceTarget, should be same as the UI RecDeviceTarget
                    printBtn.line1_text = C9AudioRecDeviceTypeExtensions.ToButtonBoxPacket(
                        state.ButtonBoardInstanceIdText,
                        CallModelExtension.GetUIAudioDeviceTarget(
                            buttonBoardService.UserPreferenceCacheService.General.RememberDeviceOnHeldCalls,
                            state.State,
                            state.DeviceTarget,
                            buttonBoardService.AudioDeviceManager.GetDefaultDevice(MineTra.Contracts.CallType.Pbx)),
                        true);

                    if (state.IsHoldRecall) printBtn.blink_rate = 8;
                }
                else if (state.State == CallUiStates.Connected ||
                         (state.CallModel as IPbxReadOnlyProperties)?.CallState == CallUiStates.Idle)
                {
                    printBtn.bkg_rgb_off = Colors.color_darkGreen;
                    printBtn.bkg_rgb_on = Colors.color_green;

                    printBtn.border_rgb_off = Colors.color_black;
                    printBtn.border_rgb_on = Colors.color_black;

                    printBtn.blink_rate = 2;

                    printBtn.line1_text = C9AudioRecDeviceTypeExtensions.ToButtonBoxPacket(
                        state.ButtonBoardInstanceIdText, state.DeviceTarget, state.SetPrivacy);
                }
                else if (state.State == CallUiStates.Ringing)
                {
                    // A priority ringing call gets a lighter red background and a red border pair;
                    // an ordinary ringing call gets dark red with a black border.
                    if (state.CallModel?.IsPriorityOn ?? false)
                    {
                        printBtn.bkg_rgb_off = Colors.color_light_red;
                        printBtn.bkg_rgb_on = Colors.color_red;

                        printBtn.border_rgb_off = Colors.color_darkRed;
                        printBtn.border_rgb_on = Colors.color_bittersweet_red;
                    }
                    else
                    {
                        printBtn.bkg_rgb_off = Colors.color_darkRed;
                        printBtn.bkg_rgb_on = Colors.color_red;

                        printBtn.border_rgb_off = Colors.color_black;
                        printBtn.border_rgb_on = Colors.color_black;
                    }

                    printBtn.blink_rate = 2;
                    printBtn.line1_text = C9AudioRecDeviceTypeExtensions.ToButtonBoxPacket(
                        state.ButtonBoardInstanceIdText, state.DeviceTarget, state.SetPrivacy);
                }
                else if (state.State == CallUiStates.Dialing)
                {
                    printBtn.bkg_rgb_off = Colors.color_kaitoke_green_dark;
                    printBtn.bkg_rgb_on = Colors.color_kaitoke_green;

                    printBtn.border_rgb_off = Colors.color_black;
                    printBtn.border_rgb_on = Colors.color_black;
                    printBtn.blink_rate = 2;
                    printBtn.line1_text = C9AudioRecDeviceTypeExtensions.ToButtonBoxPacket(
                        state.ButtonBoardInstanceIdText, AudioDeviceTarget.None, false);
                }
                else if (state.State == CallUiStates.Held)
                {
                    printBtn.bkg_rgb_off = Colors.color_brown;
                    printBtn.bkg_rgb_on = Colors.color_lightBrown;

                    printBtn.border_rgb_off = Colors.color_black;
                    printBtn.border_rgb_on = Colors.color_black;

                    // Held calls always blink, at 8 during hold recall and at 2 otherwise.
                    printBtn.blink_rate = state.IsHoldRecall ? (byte)8 : (byte)2;

                    printBtn.line1_text = C9AudioRecDeviceTypeExtensions.ToButtonBoxPacket(
                        state.ButtonBoardInstanceIdText, AudioDeviceTarget.None, state.SetPrivacy);
                }
                else
                {
                    // Any state not matched above gets solid green, and no blink rate is set here.
                    printBtn.bkg_rgb_off = Colors.color_green;
                    printBtn.bkg_rgb_on = Colors.color_green;

                    printBtn.border_rgb_off = Colors.color_black;
                    printBtn.border_rgb_on = Colors.color_black;

                    printBtn.line1_text = C9AudioRecDeviceTypeExtensions.ToButtonBoxPacket(
                        state.ButtonBoardInstanceIdText, state.DeviceTarget, state.SetPrivacy);
                }
            }

            // The text colour is set after the chain, so every branch shows white text.
            printBtn.text_rgb_off = Colors.color_white;
            printBtn.text_rgb_on = Colors.color_white;

            // Check for outbound collision
            if (!isSpeedDial && IsNotOutBoundExtension(buttonBoardService.ExtensionInfoCacheService, state.Extension) &&
                buttonBoardService.Storage.IsPbxRegistered && state.State == CallUiStates.Idle)
            {
                // The blue border applies only to idle, non-speed-dial items on a registered PBX
                // whose extension is not an outbound channel. Because it runs after the chain, it
                // replaces whatever border the chain set.
                printBtn.border_rgb_off = Colors.color_blue;
                printBtn.border_rgb_on = Colors.color_blue;
            }

            // Check for muted
            if ((state.CallModel as IPbxReadOnlyProperties)?.IsMuted ?? false)
            {
                // This check runs last, so purple replaces both the chain's border and the blue
                // override. It needs a call model that implements IPbxReadOnlyProperties with
                // IsMuted true.
                printBtn.border_rgb_off = Colors.color_purple;
                printBtn.border_rgb_on = Colors.color_purple;
            }

            return printBtn;
        }

        private static bool IsNotOutBoundExtension(IExtensionInfoCacheService extensionInfoCacheService,
            string extension)
        {
            // A null IsOutboundChannel counts as false. The method returns true when no cached
            // entry is an outbound channel with this extension, which includes an empty cache.
            return !extensionInfoCacheService.Extensions.Any(e => e.IsOutboundChannel.GetValueOrDefault() && e.Extension == extension);
        }

    }
}
