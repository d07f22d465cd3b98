/*
 * Speed-dial key on the PBX panel. Refresh asks the PBX calculator for the item at this board
 * index and id with the speed-dial flag set to true, then renders it through the shared
 * GeneratePrintPacket. Presses go to the mode's PBX handler with the same true flag, which selects
 * the speed-dial privacy rules.
 */
using C9ButtonBoard.Contracts;

namespace QuabeVia.Components.ButtonBoard.UsbNew.Buttons
{
    public class ButtonBoardPbxSpeedDialButton : ButtonBoardPbxButtonBase
    {
        public override ButtonType ButtonType => ButtonType.PbxSpeedDial;

        public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
        {
            var state = buttonBoardService.PbxCalculator.GetItemByIndex(Mapping.BoardIndex, Mapping.Id, true);
            var packet = GeneratePrintPacket(buttonBoardService, true, state, Mapping.ButtonBoxIndex, Mapping.LogService);
            buttonBoardService.Device.SendToDevice(Mapping.PageIndex, packet);
        }

        public override void OnButtonPressed(IButtonBoardService buttonBoardService,
            IButtonBoardMode mode,
            bool isKeyDown)
        {
            mode.OnPbxButtonPressed(this,
                buttonBoardService,
                isKeyDown,
                true);
        }
    }
}
