/*
 * Declares saving raw byte data with device info, and a first-install flag.
 */
using C9UsbLibrary.Universal;

namespace C9ButtonBoard.Contracts.Services
{
    public interface IButtonBoardSettingsService
    {
        void SaveInfo(byte[] data, DeviceInfo deviceInfo);
        bool IsFirstInstall { get; set; }
    }
}
