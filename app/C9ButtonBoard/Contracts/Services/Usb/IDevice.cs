// Stands in for the drawing side of a button board device, as UsbServiceNew (012) implements it.
using C9ButtonBoard.Contracts.USB;

namespace C9ButtonBoard.Contracts.Services.Usb
{
    public interface IDevice
    {
        /// <summary>
        /// onPageIndex is the 1-based position of the key on the page shown.
        /// </summary>
        void SendToDevice(int onPageIndex, clo_packet_button_box_t btncfg);
        void SendToDevice(clo_packet_ticker_t ticker);
        void SetPreselectionLeds();
        void SwitchBacklight(bool isEnabled, byte pageIndex);
    }
}
