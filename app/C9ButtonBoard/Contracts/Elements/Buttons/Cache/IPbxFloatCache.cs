/*
 * Extends the float cache for PBX calls: it keeps the board button index and the latest print
 * item, takes a replacement item through UpdateState, and builds a button-box packet for a given
 * index.
 */
using C9ButtonBoard.Contracts.Services.Mapping;
using C9ButtonBoard.Contracts.Services.Pbx;
using C9ButtonBoard.Contracts.USB;

namespace C9ButtonBoard.Contracts.Elements.Buttons.Cache
{
    /// <summary>
    /// Interface for storing pbx float button data
    /// </summary>
    public interface IPbxFloatCache : IFloatCache
    {
        int BoardButtonIndex { get; }
        PbxButtonBoxPrintItem CurrentState { get; }
        clo_packet_button_box_t GenerateButtonPrint(int index);
        void UpdateState(PbxButtonBoxPrintItem currentState);
    }
}
