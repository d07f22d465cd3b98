/*
 * Speed-dial button: on refresh it fetches its PBX item by board index and id with the speed-dial
 * flag true, renders it through the shared packet builder and sends it to its mapped page. Key
 * presses are passed to the current mode with the flag true.
 */
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Elements.Buttons;
using C9ButtonBoard.Contracts.Modes;
using C9ButtonBoard.Contracts.Services;

namespace C9ButtonBoard.Elements.Buttons.CallType
{
    public class ButtonBoardPbxSpeedDialButton : ButtonBoardPbxButtonBase
    {
        public override ButtonType ButtonType => ButtonType.SpeedDial;

        public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
        {
            var button = buttonBoardService.PbxCalculator.GetItemByIndex(Mapping.BoardIndex, Mapping.Id, true);
            var outPacket = GeneratePrintPacket(buttonBoardService, true,
                button, Mapping.ButtonBoxIndex, Mapping.LogService);

            buttonBoardService.Device.SendToDevice(Mapping.PageIndex, outPacket);
        }

        public override void OnButtonPressed(IButtonBoardService buttonBoardService, IButtonBoardMode mode,
            bool isKeyDown)
        {
            mode.OnPbxButtonPressed(this, buttonBoardService, isKeyDown, true);
        }
    }
}
