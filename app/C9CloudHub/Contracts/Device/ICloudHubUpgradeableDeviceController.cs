/*
 * Extends the device controller with gateway and VDI services, a USB presence check, firmware-mode
 * and RPC flags, and an open path for firmware upgrades. It also adds high-speed mode,
 * registration and bootloader packet sending to the IO device or to a given device, and a hub
 * speed query.
 */
using C9CloudHub.Contracts.Packets;
using DrameNix.Common.Components.Gateway;
using System.Threading.Tasks;

namespace C9CloudHub.Contracts.Device
{
    public interface ICloudHubUpgradeableDeviceController : ICloudHubDeviceController
    {
        IGatewayService GatewayService { get; }
        IVdiModeService VdiModeService { get; }
        Task<bool> UsbDevicePresent();
        bool IsFirmwareMode { get; }
        bool IsRpc { get; }
        string ActiveIoTransportDescription { get; }
        bool TryOpenForFirmwareUpgrade();
        bool SetCloudHubHighSpeedMode(bool enabled);
        void SendRegistrationPacketToIoDevice(RegistrationUsbPacket packet);
        /// <summary>
        /// Unlike the IO variant, the LCD registration packet names its target device explicitly.
        /// </summary>
        void SendRegistrationPacketToLcdDevice(RegistrationUsbPacketLcd packet, ICloudHubDevice device);
        void SendBootloaderPacketToIoDevice(BootloaderUsbPacket packet);
        void SendBootloaderPacketToDevice(BootloaderUsbPacket packet, ICloudHubDevice device);
        /// <summary>
        /// Both an IO command code and an LCD command code are passed together for one target
        /// device.
        /// </summary>
        void SendArbitraryCommand(ICloudHubDevice targetDevice, CloudHubSettings.RegistrationCommandCodes command, CloudHubSettings.RegistrationCommandCodesLcd lcdCommand);
        /// <summary>
        /// The global:: prefix starts name lookup at the root namespace, so a nested namespace with
        /// the same name cannot shadow the log service type.
        /// </summary>
        UsbHubConnectionSpeed GetHubConnectionSpeed(int cloudHubHubVendorId, int cloudHubHubProductId, global::C9Logging.Contracts.ILogService logService);
    }
}
