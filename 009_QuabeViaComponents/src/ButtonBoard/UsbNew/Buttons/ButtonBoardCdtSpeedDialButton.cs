using C9ButtonBoard.Contracts;
using MineTra.Components.Gateway;
using MineTra.Contracts;
using DrameNix.Common.Pbx;
using DrameNix.Contracts;
using C9StateMachine;

namespace QuabeVia.Components.ButtonBoard.UsbNew.Buttons
{
    public class ButtonBoardCdtSpeedDialButton : ButtonBoardCdtButtonBase
    {
        public override ButtonType ButtonType => ButtonType.CdtSpeedDial;

        public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
        {
            // The as-cast gives null for a missing cache and for any other CdtState cache type,
            // including the extension cache; either way a blank key is sent.
            var state = buttonBoardService.StateService.GetButtonStateCache<CdtState>(Mapping.Id) as CloudDialToneSpeedDialTraderButtonStateCache;
            if (state == null)
            {
                buttonBoardService.Device.SendToDevice(Mapping.PageIndex, ButtonBoardEmptyButton.MakeEmptyButton(string.Empty, Mapping.ButtonBoxIndex, Mapping.LogService));
                return;
            }

            // Setup default states first
            var button = ButtonBox.GetButton(state.Label, Mapping.ButtonBoxIndex, Mapping.LogService);
            button.text_rgb_off = Colors.color_white;
            button.text_rgb_on = Colors.color_white;

            button.line4_text = "     CDT";

            // Override button light state based on registration
            if (!buttonBoardService.Storage.IsCdtRegistered)
            {
                // These colours survive only when nothing later replaces them. A free,
                // non-requesting key stays black, but a requesting key or any matched call state
                // overwrites them even while unregistered.
                button.bkg_rgb_off = Colors.color_black;
                button.bkg_rgb_on = Colors.color_black;
                button.border_rgb_off = Colors.color_grayscale10;
                button.border_rgb_on = Colors.color_grayscale10;
                button.line4_text = "     CDT";
            }

            if (state.AlwaysBoxOn)
            {
                button.line1_text = "  BOX-ON";
            }

            // Without an underlying line the CDT speed dial button is assumed to be free
            if (!state.HasUnderlying)
            {
                // Check just in case its not free, call on it!
                if (state.IsRequesting)
                {
                    // A requesting key alternates green and dark green at rate 2, the same as an
                    // outgoing call, whether or not CDT is registered.
                    button.bkg_rgb_off = Colors.color_green;
                    button.bkg_rgb_on = Colors.color_darkGreen;
                    button.border_rgb_off = Colors.color_black;
                    button.border_rgb_on = Colors.color_black;
                    button.blink_rate = 2;    
                }
                else if (buttonBoardService.Storage.IsCdtRegistered)
                {                    
                    // Free and registered gives dark blue with a grey border. Free and
                    // unregistered falls through with the black set above.
                    button.bkg_rgb_off = Colors.color_darkblue;
                    button.bkg_rgb_on = Colors.color_darkblue;
                    button.border_rgb_off = Colors.color_grayscale10;
                    button.border_rgb_on = Colors.color_grayscale10;
                }
            }
            else if (state.CurrentState.IsInitiated || state.CurrentState.IsPreRing || state.CurrentState.IsIRing || state.CurrentState.IsGRing)
            {
                button.bkg_rgb_off = Colors.color_green;
                button.bkg_rgb_on = Colors.color_darkGreen;
                button.border_rgb_off = Colors.color_black;
                button.border_rgb_on = Colors.color_black;
                button.blink_rate = 2;
                button.line1_text = state.Device.ToButtonBoxPacket(state.IsPrivate);
            }
            else if (state.CurrentState.IsPeerInitiated || state.CurrentState.IsPeerPreRing || state.CurrentState.IsPeerRing)
            {
                ushort t_rgb_on = Colors.color_kaitoke_green;
                ushort t_rgb_off = Colors.color_kaitoke_green_dark;
                button.bkg_rgb_off = t_rgb_off;
                button.bkg_rgb_on = t_rgb_on;
                button.border_rgb_off = Colors.color_black;
                button.border_rgb_on = Colors.color_black;
                // Peer-state calls blink only when EnableRemoteActiveButtonFlashing is on.
                if (buttonBoardService.UserPreferenceCacheService.General.EnableRemoteActiveButtonFlashing)
                {
                    button.blink_rate = 2;    
                }
                button.line1_text = state.Device.ToButtonBoxPacket(state.IsPrivate);
            }
            else if (state.CurrentState.IsIHold || state.CurrentState.IsAllHold || state.CurrentState.IsIConferenceHold || state.CurrentState.IsITransferHold)
            {
                button.bkg_rgb_off = Colors.color_yellow;
                button.bkg_rgb_on = Colors.color_lightYellow;
                button.border_rgb_off = Colors.color_black;
                button.border_rgb_on = Colors.color_black;
                // Hold recall blinks at rate 8; a plain hold keeps the GetButton blink value.
                if (state.IsHoldRecall)
                {
                    button.blink_rate = 8;
                }
                button.line1_text = state.Device.ToButtonBoxPacket(state.IsPrivate);
            }
            else if (state.CurrentState.IsAllBusy)
            {
                button.bkg_rgb_off = Colors.color_green;
                button.bkg_rgb_on = Colors.color_green;
                button.border_rgb_off = Colors.color_black;
                button.border_rgb_on = Colors.color_black;
                button.line1_text = state.Device.ToButtonBoxPacket(state.IsPrivate);
            }
            else if (state.CurrentState.IsAllHeld || state.CurrentState.IsUConferenceHold || state.CurrentState.IsUTransferHold)
            {
                button.bkg_rgb_off = Colors.color_brown;
                button.bkg_rgb_on = Colors.color_lightBrown;
                button.border_rgb_off = Colors.color_black;
                button.border_rgb_on = Colors.color_black;
                button.blink_rate = 2;
                button.line1_text = state.Device.ToButtonBoxPacket(state.IsPrivate);
            }
            else if (state.CurrentState.IsURing)
            {
                ushort t_rgb_on;
                ushort t_rgb_off;

                // Priority picks salmon over red. For example, a non-priority ring gives
                // bkg_rgb_on = color_red and bkg_rgb_off = color_darkRed at rate 2.
                if (state.IsPriority)
                {
                    t_rgb_on = Colors.color_salmon;
                    t_rgb_off = Colors.color_salmon_dark;
                }
                else
                {
                    t_rgb_on = Colors.color_red;
                    t_rgb_off = Colors.color_darkRed;
                }

                button.bkg_rgb_off = t_rgb_off;
                button.bkg_rgb_on = t_rgb_on;
                button.border_rgb_off = Colors.color_black;
                button.border_rgb_on = Colors.color_black;
                button.blink_rate = 2;
                button.line1_text = state.Device.ToButtonBoxPacket(state.IsPrivate);
            }
            else if (state.CurrentState.IsUBusy)
            {
                ushort t_rgb_on = Colors.color_kaitoke_green;
                ushort t_rgb_off = Colors.color_kaitoke_green_dark;

                button.bkg_rgb_off = t_rgb_off;
                button.bkg_rgb_on = t_rgb_on;
                button.border_rgb_off = Colors.color_black;
                button.border_rgb_on = Colors.color_black;
                if (buttonBoardService.UserPreferenceCacheService.General.EnableRemoteActiveButtonFlashing)
                {
                    button.blink_rate = 2;    
                }
                button.line1_text = state.Device.ToButtonBoxPacket(state.IsPrivate);
            }

            // The single send at the end means every non-null path sends a packet, including an
            // underlying line that matches no state.
            buttonBoardService.Device.SendToDevice(Mapping.PageIndex, button);
        }
    }
}
