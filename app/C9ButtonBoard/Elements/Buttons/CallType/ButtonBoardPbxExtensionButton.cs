/*
 * Extension button: on refresh it fetches its PBX item by board index and id with the speed-dial
 * flag false, renders it through the shared packet builder and sends it to its mapped page. Key
 * presses are passed to the current mode, again with the flag false.
 */
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Elements.Buttons;
using C9ButtonBoard.Contracts.Modes;
using C9ButtonBoard.Contracts.Services;

namespace C9ButtonBoard.Elements.Buttons.CallType
{
    public class ButtonBoardPbxExtensionButton : ButtonBoardPbxButtonBase
    {
        public override ButtonType ButtonType => ButtonType.PbxExtension;

        public override void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode)
        {
            var button = buttonBoardService.PbxCalculator.GetItemByIndex(Mapping.BoardIndex, Mapping.Id, false);
            var outPacket = GeneratePrintPacket(buttonBoardService, false,
                button, Mapping.ButtonBoxIndex, Mapping.LogService);

            buttonBoardService.Device.SendToDevice(Mapping.PageIndex, outPacket);
        }

        public override void OnButtonPressed(IButtonBoardService buttonBoardService, IButtonBoardMode mode,
            bool isKeyDown)
        {
            mode.OnPbxButtonPressed(this, buttonBoardService, isKeyDown, false);
        }
    }
}
