// Stands in for the float key service of the button board, as FloatServiceNew (012) implements it.
using System.Collections.Generic;
using C9ButtonBoard.Contracts.Elements.Buttons.Cache;
using C9ButtonBoard.Contracts.Services.Pbx;

namespace C9ButtonBoard.Contracts.Services
{
    /// <summary>
    /// Keeps the trader and PBX items shown on FLOAT keys. The Update methods return true when the
    /// floats need redrawing.
    /// </summary>
    public interface IFloatServiceNew
    {
        bool UpdateTraderFloatState(string c9ref, int page, ITraderButtonStateCache state, bool isOriginalButtonOnPage, bool forceRemove = false);
        bool UpdatePbxFloatState(int pageNumber, bool isOriginalButtonOnPage, PbxButtonBoxPrintItem currentState);
        void RefreshPbxFloats(int pageNumber, IList<PbxButtonBoxPrintItem> pbxItems);
        void RefreshTraderFloats(int pageNumber, IDictionary<string, ITraderButtonStateCache> traderItems);
        IFloatCache GetFloatCacheByBoardIndex(int boardIndex);
        void CalculateFloatPosition(int pageNumber);
        void ResetFloatsPostion();
    }
}
