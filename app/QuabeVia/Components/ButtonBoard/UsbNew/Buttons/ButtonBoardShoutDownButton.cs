using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Elements.Buttons;
using C9ButtonBoard.Contracts.Elements.Buttons.Cache;
using C9ButtonBoard.Contracts.Modes;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.USB;
using C9ButtonBoard.Elements.Buttons;
using C9ButtonBoard.Elements.Buttons.Cache;
using MineTra.Components.Gateway;
using DrameNix.Contracts;
using C9StateMachine;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.UsbNew.Buttons
{
    public class ButtonBoardShoutDownButton : ButtonBoardTraderButtonBase
    {
        public override ButtonType ButtonType => ButtonType.ShoutDown;

        public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
        {
            var state = buttonBoardService.StateService.GetButtonStateCache<ShoutDownState>(Mapping.Id);
            // A missing cache draws a blank button under the same id and returns before any packet
            // is built.
            if (state is not { })
            {
                buttonBoardService.Device.SendToDevice(Mapping.PageIndex, ButtonBoardEmptyButton.MakeEmptyButton(Mapping.Id, Mapping.ButtonBoxIndex, Mapping.LogService));
                return;
            }

            var btn = GeneratePrintPacket(mode, state, buttonBoardService, Mapping.ButtonBoxIndex, Mapping.LogService);
            buttonBoardService.Device.SendToDevice(Mapping.PageIndex, btn);
        }

        public static clo_packet_button_box_t GeneratePrintPacket(ButtonBoardMode mode, ITraderButtonStateCache<ShoutDownState> state, IButtonBoardService buttonBoardService, int buttonBoxIndex, ILogService logService)
        {
            var packet = ButtonBox.GetButton(state.Label, buttonBoxIndex, logService);

            // The volume overlay applies only to the one button whose C9RefNum equals the stored
            // AdjustVolumeButtonC9Ref, and only while the board is in AdjustVolume mode.
            var adjustingActive = mode == ButtonBoardMode.AdjustVolume && state.ButtonViewModel.C9RefNum == buttonBoardService.Storage.AdjustVolumeButtonC9Ref;

            packet.line4_text = state.Volume switch
            {
                0 => "SIL" + "SD".PadLeft(5),
                _ => "SD".PadLeft(8) ?? ""
            };


            if (state.CurrentState.IsOffline)
            {
                packet.bkg_rgb_off = Colors.color_black;
                packet.bkg_rgb_on = Colors.color_black;

                packet.border_rgb_off = Colors.color_grayscale10;
                packet.border_rgb_on = Colors.color_grayscale10;
            }

            if (state.CurrentState.IsActive)
            {
                packet.bkg_rgb_off = Colors.color_darkblue;
                packet.bkg_rgb_on = Colors.color_darkblue;

                packet.border_rgb_off = Colors.color_grayscale10;
                packet.border_rgb_on = Colors.color_grayscale10;
            }

            if (state.CurrentState.IsIBusy)
            {
                packet.bkg_rgb_off = Colors.color_darkGreen;
                packet.bkg_rgb_on = Colors.color_green;

                packet.border_rgb_off = Colors.color_black;
                packet.border_rgb_on = Colors.color_black;

                packet.line1_text = state.Device.ToButtonBoxPacket();

                packet.blink_rate = 2;
            }

            if (state.CurrentState.IsUBusy)
            {
                ushort activeColor, flashColor;

                // Priority shouts use the salmon pair instead of red, with the darker colour as
                // the off colour and the brighter one as the on colour.
                if (state.IsPriority)
                {
                    activeColor = Colors.color_salmon;
                    flashColor = Colors.color_salmon_dark;
                }
                else
                {
                    activeColor = Colors.color_red;
                    flashColor = Colors.color_darkRed;
                }

                packet.bkg_rgb_off = flashColor;
                packet.bkg_rgb_on = activeColor;

                packet.border_rgb_off = Colors.color_black;
                packet.border_rgb_on = Colors.color_black;

                packet.line1_text = state.Device.ToButtonBoxPacket();

                packet.blink_rate = 2;
            }

            if (state.CurrentState.IsAllBusy)
            {
                packet.bkg_rgb_off = Colors.color_green;
                packet.bkg_rgb_on = Colors.color_green;

                packet.border_rgb_off = Colors.color_black;
                packet.border_rgb_on = Colors.color_black;

                packet.line1_text = state.Device.ToButtonBoxPacket();
            }

            if (adjustingActive)
            {
                var volume = state.Volume.ToString().PadLeft(8);

                packet.line1_text = volume;

                packet.border_rgb_off = Colors.color_purple;
                packet.border_rgb_on = Colors.color_purple;
            }

            packet.text_rgb_off = Colors.color_white;
            packet.text_rgb_on = Colors.color_white;

            return packet;
        }
    }
}
