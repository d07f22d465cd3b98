/*
 * Builds the button-box packet for PBX extension keys and speed-dial keys from a
 * PbxButtonBoxPrintItem. GeneratePrintPacket walks an else-if chain in which the first matching
 * case sets the colours, blink rate and text lines. The cases, in order, are: PBX not registered,
 * privacy, no call, hold, active, speaker hold, holding, conferenced, and a plain green fallback.
 * Two border overrides run after the chain: a blue badge for idle internal extensions, then a
 * purple border for a muted call. Because the mute check runs last, it wins.
 * IsNotOutBoundExtension supports the blue badge by looking the extension up in the extension
 * cache.
 */
using System.Linq;
using C9ButtonBoard.Contracts;
using MineTra.Components.Gateway;
using MineTra.Contracts;
using DalbeDex.Common.Components.CallManager;
using DalbeDex.Common.Models;
using DrameNix.Common.Pbx.Models;
using Colors = C9ButtonBoard.Contracts.Colors;

namespace QuabeVia.Components.ButtonBoard.UsbNew.Buttons
{
    public abstract class ButtonBoardPbxButtonBase : ButtonBoardButtonBase
    {
        /// <summary>
        /// Width of one text line on a key. The privacy branch splits long extensions at this
        /// width.
        /// </summary>
        private const int MaxCharsPerLine = 8;

        public static clo_packet_button_box_t GeneratePrintPacket(IButtonBoardService buttonBoardService,
            bool isSpeedDial,
            PbxButtonBoxPrintItem state,
            int buttonBoxIndex,
            C9Logging.Contracts.ILogService logService)
        {
            // The extended layout, which also carries the extension, is used only when there is a
            // call model or a three-way conference. An idle key gets the plain labelled layout.
            var print = state.Is3WayConference || state.CallModel != null
                ? ButtonBox.GetButtonEx(state.Label, state.Extension, buttonBoxIndex, logService)
                : ButtonBox.GetButton(state.Label, buttonBoxIndex, logService);

            if (!buttonBoardService.Storage.IsPbxRegistered)
            {
                print.bkg_rgb_off = Colors.color_black;
                print.bkg_rgb_on = Colors.color_black;
                print.border_rgb_off = Colors.color_grayscale10;
                print.border_rgb_on = Colors.color_grayscale10;
                if (string.IsNullOrEmpty(print.line4_text))
                {
                    print.line4_text = "     C2C";
                }
                else
                {
                    print.line4_text = print.line4_text.Substring(0, print.line4_text.Length - 3) + "C2C";
                }
            }
            else if (state.IsPrivacyOn && !isSpeedDial)
            {
                print.bkg_rgb_off = Colors.color_red;
                print.bkg_rgb_on = Colors.color_red;
                print.border_rgb_off = Colors.color_black;
                print.border_rgb_on = Colors.color_black;
                print.line1_text = state.ButtonBoardInstanceIdText.ToButtonBoxPacket(
                    AudioDeviceTarget.Unspecified,
                    false);

                if (state.Extension.Length >= MaxCharsPerLine)
                {
                    print.line2_text = state.Extension.Substring(0, MaxCharsPerLine);
                    var ext = state.Extension.Substring(MaxCharsPerLine);
                    print.line3_text = ext.Length > 0 ? ext + " " : "";
                }
                else
                {
                    print.line2_text = state.Extension;
                    print.line3_text = string.Empty;
                }

                print.line4_text = string.Empty;
            }
            else if ((state.SetPrivacy || state.IsPrivacyOn) && isSpeedDial)
            {
                // Speed-dial keys with privacy set or on still show call progress. Unlike the
                // extension branch above, they pass true to ToButtonBoxPacket and use the audio
                // device target resolved for the UI.
                if (state.State == CallUiStates.EstablishedActive)
                {
                    print.bkg_rgb_off = Colors.color_darkGreen;
                    print.bkg_rgb_on = Colors.color_green;
                    print.border_rgb_off = Colors.color_black;
                    print.border_rgb_on = Colors.color_black;
                    print.blink_rate = 2;
                }
                else if (state.State == CallUiStates.EstablishedOnPublicHold ||
                         state.State == CallUiStates.EstablishedOnHold ||
                         state.State == CallUiStates.EstablishedOnPrivateHold)
                {
                    print.bkg_rgb_off = Colors.color_yellow;
                    print.bkg_rgb_on = Colors.color_lightYellow;
                    print.border_rgb_off = Colors.color_black;
                    print.border_rgb_on = Colors.color_black;
                    // A hold recall makes the held key blink at rate 8. Otherwise the blink rate
                    // from GetButton stands.
                    if (state.IsHoldRecall)
                    {
                        print.blink_rate = 8;
                    }
                }
                else
                {
                    print.bkg_rgb_off = Colors.color_green;
                    print.bkg_rgb_on = Colors.color_green;
                    print.border_rgb_off = Colors.color_black;
                    print.border_rgb_on = Colors.color_black;
                }

                // The target depends on four inputs: the remember-device-on-held-calls preference,
                // the call state, the item's own device target and the default duplex device.
                var uiTarget = CallModelExtension.GetUIAudioDeviceTarget(
                    buttonBoardService.UserPreferenceCacheService.General
                        .RememberDeviceOnHeldCalls,
                    state.State,
                    state.DeviceTarget,
                    buttonBoardService.AudioDeviceManager.GetDefaultDevice(CallType.Duplex));
                print.line1_text = state.ButtonBoardInstanceIdText.ToButtonBoxPacket(uiTarget,
                    true);
            }
            else if (state.CallModel == null && !state.Is3WayConference)
            {
                print.bkg_rgb_off = Colors.color_darkblue;
                print.bkg_rgb_on = Colors.color_darkblue;
                print.border_rgb_off = Colors.color_grayscale10;
                print.border_rgb_on = Colors.color_grayscale10;

                print.line1_text =
                    state.ButtonBoardInstanceIdText.ToButtonBoxPacket(
                        AudioDeviceTarget.Unspecified,
                        false);

                if (string.IsNullOrEmpty(print.line4_text))
                {
                    print.line4_text = "     C2C";
                }
                else
                {
                    print.line4_text = print.line4_text.Substring(0, print.line4_text.Length - 3) + "C2C";
                }
            }
            else if (state.State == CallUiStates.EstablishedOnPublicHold ||
                     state.State == CallUiStates.EstablishedOnHold ||
                     state.State == CallUiStates.EstablishedOnPrivateHold)
            {
                // All three hold states share the yellow look. A hold recall raises the blink rate
                // to 8.
                print.bkg_rgb_off = Colors.color_yellow;
                print.bkg_rgb_on = Colors.color_lightYellow;
                print.border_rgb_off = Colors.color_black;
                print.border_rgb_on = Colors.color_black;
                print.line1_text = state.ButtonBoardInstanceIdText.ToButtonBoxPacket(
                    CallModelExtension.GetUIAudioDeviceTarget(buttonBoardService.UserPreferenceCacheService
                            .General.RememberDeviceOnHeldCalls,
                        state.State,
                        state.DeviceTarget,
                        buttonBoardService.AudioDeviceManager.GetDefaultDevice(CallType
                            .Duplex)),
                    true);
                if (state.IsHoldRecall)
                {
                    print.blink_rate = 8;
                }
            }
            else if ((state.State == CallUiStates.EstablishedActive) ||
                     (state.CallModel?.CallState == CallUiStates.Idle))
            {
                // CallModel?.CallState is null when there is no call model, and null never equals
                // Idle. So the second half of the condition matches only a present call model in
                // the Idle state.
                print.bkg_rgb_off = Colors.color_darkGreen;
                print.bkg_rgb_on = Colors.color_green;
                print.border_rgb_off = Colors.color_black;
                print.border_rgb_on = Colors.color_black;
                print.blink_rate = 2;
                print.line1_text = state.ButtonBoardInstanceIdText.ToButtonBoxPacket(state.DeviceTarget, state.SetPrivacy);
            }
            else if (state.State == CallUiStates.EstablishedOnSPKHold)
            {
                // Speaker hold blinks red. A priority call gets a lighter background and coloured
                // borders, and a missing call model counts as not priority.
                if (state.CallModel?.IsPriorityOn ?? false)
                {
                    print.bkg_rgb_off = Colors.color_light_red;
                    print.bkg_rgb_on = Colors.color_red;
                    print.border_rgb_off = Colors.color_darkRed;
                    print.border_rgb_on = Colors.color_bittersweet_red;
                }
                else
                {
                    print.bkg_rgb_off = Colors.color_darkRed;
                    print.bkg_rgb_on = Colors.color_red;
                    print.border_rgb_off = Colors.color_black;
                    print.border_rgb_on = Colors.color_black;
                }

                print.blink_rate = 2;
                print.line1_text = state.ButtonBoardInstanceIdText.ToButtonBoxPacket(state.DeviceTarget, state.SetPrivacy);
            }
            else if (state.State == CallUiStates.Holding)
            {
                print.bkg_rgb_off = Colors.color_kaitoke_green_dark;
                print.bkg_rgb_on = Colors.color_kaitoke_green;
                print.border_rgb_off = Colors.color_black;
                print.border_rgb_on = Colors.color_black;
                print.blink_rate = 2;
                print.line1_text =
                    state.ButtonBoardInstanceIdText.ToButtonBoxPacket(
                        AudioDeviceTarget.Unspecified,
                        false);
            }
            else if (state.State == CallUiStates.Conferenced)
            {
                print.bkg_rgb_off = Colors.color_brown;
                print.bkg_rgb_on = Colors.color_lightBrown;
                print.border_rgb_off = Colors.color_black;
                print.border_rgb_on = Colors.color_black;
                // A conference in hold recall blinks at rate 8; otherwise it blinks at rate 2.
                print.blink_rate = state.IsHoldRecall ? (byte)8 : (byte)2;
                print.line1_text = state.ButtonBoardInstanceIdText.ToButtonBoxPacket(
                    AudioDeviceTarget.Unspecified,
                    state.SetPrivacy);
            }
            else
            {
                // Any state not named above, with a call model or conference present, falls back
                // to solid green.
                print.bkg_rgb_off = Colors.color_green;
                print.bkg_rgb_on = Colors.color_green;
                print.border_rgb_off = Colors.color_black;
                print.border_rgb_on = Colors.color_black;
                print.line1_text = state.ButtonBoardInstanceIdText.ToButtonBoxPacket(state.DeviceTarget, state.SetPrivacy);
            }

            // Set after the chain, so every branch ends with white text.
            print.text_rgb_off = Colors.color_white;
            print.text_rgb_on = Colors.color_white;

            // make extension badge blue when diplaying extension
            if (!isSpeedDial && IsNotOutBoundExtension(buttonBoardService.ExtensionInfoCacheService, state.Extension) &&
                buttonBoardService.Storage.IsPbxRegistered &&
                state.State == CallUiStates.Idle)
            {
                // Applies only to extension keys on a registered PBX, in the Idle state, whose
                // extension is not an outbound channel. It replaces whatever border the chain set.
                print.border_rgb_off = Colors.color_blue;
                print.border_rgb_on = Colors.color_blue;
            }

            // make button purple to indicate mute
            if (state.CallModel?.IsMuted ?? false)
            {
                // A null call model counts as not muted.
                print.border_rgb_off = Colors.color_purple;
                print.border_rgb_on = Colors.color_purple;
            }

            return print;
        }

        /// <summary>
        /// Returns true unless some cached extension is marked as an outbound channel and matches
        /// the given string exactly. An empty cache returns true.
        /// </summary>
        private static bool IsNotOutBoundExtension(DrameNix.Common.Components.Extension.IExtensionInfoCacheService extensionInfoCacheService, string extension)
        {
            return !extensionInfoCacheService.Extensions.Any(e => e.IsOutboundChannel == true && e.Extension == extension);
        }
    }
}
