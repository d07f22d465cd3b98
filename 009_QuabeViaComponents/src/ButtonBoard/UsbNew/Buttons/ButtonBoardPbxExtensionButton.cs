/*
 * Extension key on the PBX panel. Refresh asks the PBX calculator for the item at this board index
 * and id with the speed-dial flag set to false, then renders it through the shared
 * GeneratePrintPacket. Presses go to the mode's PBX handler with the same false flag, so drawing
 * and handling agree.
 */
using C9ButtonBoard.Contracts;

namespace QuabeVia.Components.ButtonBoard.UsbNew.Buttons
{
    public class ButtonBoardPbxExtensionButton : ButtonBoardPbxButtonBase
    {
        public override ButtonType ButtonType => ButtonType.PbxExtension;

        public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
        {
            var state = buttonBoardService.PbxCalculator.GetItemByIndex(Mapping.BoardIndex, Mapping.Id, false);
            var packet = GeneratePrintPacket(buttonBoardService, false, state, Mapping.ButtonBoxIndex, Mapping.LogService);
            buttonBoardService.Device.SendToDevice(Mapping.PageIndex, packet);
        }

        public override void OnButtonPressed(IButtonBoardService buttonBoardService,
            IButtonBoardMode mode,
            bool isKeyDown)
        {
            mode.OnPbxButtonPressed(this,
                buttonBoardService,
                isKeyDown,
                false);
        }
    }
}
