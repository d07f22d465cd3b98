// Stands in for one key of the on-screen button board, as VirtualButtonBoardButton implements it.
using C9ButtonBoard.Contracts.USB;

namespace C9ButtonBoard.Wpf.VirtualButtonBoard
{
    public interface IVirtualButtonBoardButton
    {
        /// <summary>
        /// 1-based position on the page.
        /// </summary>
        int Index { get; }
        void Sync(clo_packet_button_box_t item);
        void Clear();
    }
}
