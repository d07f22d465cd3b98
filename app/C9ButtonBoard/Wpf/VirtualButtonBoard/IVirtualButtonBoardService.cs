// Stands in for the on-screen button board contract, as VirtualButtonBoardService implements it.
using System.Collections.ObjectModel;
using C9ButtonBoard.Contracts.USB;

namespace C9ButtonBoard.Wpf.VirtualButtonBoard
{
    /// <summary>
    /// The on-screen copy of the board; it takes the same packets as the hardware.
    /// </summary>
    public interface IVirtualButtonBoardService
    {
        bool IsOpen { get; }
        ObservableCollection<IVirtualButtonBoardButton> Buttons { get; }
        void RefreshButton(int boardIndex, clo_packet_button_box_t btncfg);
        void RefreshTicker(clo_packet_ticker_t ticker);
        void RefreshPage(int page);
        void RefreshLedLight(clo_packet_leds_t lcd);
        void Open();
        void Close();
    }
}
