using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Modes;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.USB;

namespace C9ButtonBoard.Elements.Buttons.Function
{
    /// <summary>
    /// The purpose of this class is to standardize the appearance between function button
    /// types.  Refresh is overridden to avoid the mode-specific base refresh methods.
    /// </summary>
    public abstract class ButtonBoardFunctionButtonBase : ButtonBoardButtonBase
    {
        /// <summary>
        /// Default look shared by function keys: purple background, black border, white text, in
        /// both phases, so the key does not visibly change.
        /// </summary>
        public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
        {
            var packet = ButtonBox.GetButton(Mapping.Id, Mapping.ButtonBoxIndex, Mapping.LogService);

            packet.bkg_rgb_off = Colors.color_purple;
            packet.bkg_rgb_on = Colors.color_purple;
            packet.border_rgb_off = Colors.color_black;
            packet.border_rgb_on = Colors.color_black;
            packet.blink_rate = 10;
            packet.text_rgb_off = Colors.color_white;
            packet.text_rgb_on = Colors.color_white;

            buttonBoardService.Device.SendToDevice(Mapping.PageIndex, packet);
        }
    }
}
