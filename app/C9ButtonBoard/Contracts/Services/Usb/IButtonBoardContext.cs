// Stands in for the connection side of a button board device, as UsbServiceNew (012) implements it.
using System;
using C9UsbLibrary.Universal;

namespace C9ButtonBoard.Contracts.Services.Usb
{
    /// <summary>
    /// Open reports whether the device is connected afterwards.
    /// </summary>
    public interface IButtonBoardContext
    {
        string InitializedDeviceName { get; }
        bool IsConnected { get; }
        event Action<string> DeviceInitialized;
        /// <summary>
        /// isAdded tells whether the board itself was plugged in.
        /// </summary>
        void OnDeviceChanged(DeviceInfo deviceInfo, out bool isAdded);
        void Close();
        bool Open();
    }
}
