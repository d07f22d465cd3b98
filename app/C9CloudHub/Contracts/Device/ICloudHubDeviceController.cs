/*
 * Declares the controller that owns the device list and device setup. It hands out the display
 * devices and the single IO device, and sends typed packets to a chosen virtual device. It also
 * handles login and logoff connection, button presses, keep-alive, USB notifications and firmware
 * upgrade from a view model.
 */
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace C9CloudHub.Contracts.Device
{
    public interface ICloudHubDeviceController
    {
        ICloudHubService CloudHubService { get; }

        IList<ICloudHubDevice> Devices { get; }
        Task TryInitializeDevice();
        bool CanSetupDevices { get; }
        bool CanEnableKeepAlive { get; }
        /// <summary>
        /// Display devices come back as a sequence, while the IO device is a single instance.
        /// </summary>
        IEnumerable<ICloudHubDisplayDevice> GetDisplayDevices();

        ICloudHubIODevice GetIODevice();

        /// <summary>
        /// Each overload binds one packet struct type, and the compiler picks the overload from the
        /// argument's static type. A packet held as object must therefore be cast before it can be
        /// sent.
        /// </summary>
        void SendToDevice(VirtualDevice device, ButtonUsbPacket packet);
        void SendToDevice(VirtualDevice device, ButtonSimpleUsbPacket packet);
        void SendToDevice(VirtualDevice device, HistoryButtonUsbPacket packet);
        void SendToDevice(VirtualDevice device, RemoveButtonPacket packet);
        void SendToDevice(VirtualDevice device, PageUsbPacket packet);
        void SendToDevice(VirtualDevice device, SimpleCallWellUsbPacket packet);
        void SendToDevice(VirtualDevice device, RowUsbPacket packet);
        void SendToDevice(VirtualDevice device, VolumeUsbPacket packet);
        void SendToDevice(VirtualDevice device, BlankRowPacket packet);
        void SendToDevice(VirtualDevice device, BannerUsbPacket packet);
        /// <summary>
        /// LED packets take no VirtualDevice argument, unlike every other SendToDevice overload
        /// here.
        /// </summary>
        void SendToDevice(LedUsbPacket packet);
        void ResetInternalAmp(RegistrationUsbPacket packet);
        void SetMicLed();
        /// <summary>
        /// A single method covers both directions: connect chooses attach or detach, and onLogin
        /// tells it whether this happens during login.
        /// </summary>
        Task TryConnectOrDisconnectDevice(bool connect, bool onLogin);
        void OnLogOff();
        void CloseOnLogOff();
        void PressButton(ButtonType buttonType, bool pressed, uint index);
        void RegisterUsbDeviceNotification(IntPtr windowHandle);
        void SendKeepAlive();
        /// <summary>
        /// The interval is given in whole seconds as an int, and enable turns keep-alive on or off.
        /// </summary>
        void ToggleKeepAlive(bool enable, int timeSpanInSeconds);
        Task<bool> UpgradeFirmwareFromViewModel();
    }
}
