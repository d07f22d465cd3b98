// Stands in for the PBX key locator of the button board, as PbxButtonBoardLocationCalculator (012)
// implements it.
using System.Collections.Generic;
using C9CallTypes.Pbx.Contracts;

namespace C9ButtonBoard.Contracts.Services.Pbx
{
    /// <summary>
    /// Places the active PBX calls on the mapped keys. CalculateAll must run before the getters.
    /// </summary>
    public interface IPbxButtonBoardLocationCalculator
    {
        void CalculateAll();
        IEnumerable<PbxButtonBoxPrintItem> GetItemsByCall(IPbxCallItem item, bool isAdded, bool isDisconnected);
        PbxButtonBoxPrintItem GetItemByIndex(int index, string id, bool isSpeedDial);
        PbxButtonPressedParameter HandleButtonPress(int index);
        IEnumerable<PbxButtonBoxPrintItem> GetAllItems();
    }
}
