/*
 * Controls the physical hub devices. It holds the device list and service, initializes devices,
 * connects or disconnects them, and routes typed packets to a chosen virtual device; LED packets
 * take no device argument. It also covers keep-alive toggling with an interval in seconds,
 * button-press injection by type and uint index, and mic and internal-amp control through
 * registration packets. Log-off teardown and firmware upgrade complete the contract.
 */
using DrameNix.Common.DialPadState.CloudHub.Packet;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DrameNix.Common.DialPadState.CloudHub
{
    public interface ICloudHubDeviceController
    {
        ICloudHubService CloudHubService { get; }
        IList<ICloudHubDevice> Devices { get; }
        Task TryInitializeDevice();
        bool CanSetupDevices { get; }
        bool CanEnableKeepAlive { get; }
        IEnumerable<ICloudHubDisplayDevice> GetDisplayDevices();
        ICloudHubIODevice GetIODevice();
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
        void SendToDevice(LedUsbPacket packet);
        void ResetInternalAmp(RegistrationUsbPacket packet);
        void ToggleMic(RegistrationUsbPacket micPacket);
        Task TryConnectOrDisconnectDevice(bool connect, bool onLogin);
        void OnLogOff();
        void CloseOnLogOff();
        void Init(ICloudHubService cloudHubService);
        void PressButton(ButtonType buttonType, bool pressed, uint index);
        /// <summary>
        /// nint is a native-sized integer and shares one runtime type with the IntPtr that the IO
        /// device's registration takes.
        /// </summary>
        void RegisterUsbDeviceNotification(nint windowHandle);
        void SendKeepAlive();
        void ToggleKeepAlive(bool enable, int timeSpanInSeconds);
        Task UpgradeFirmwareFromViewModel();
    }
}
