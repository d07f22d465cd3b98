/*
 * Extends a CloudHub device controller with what firmware upgrade needs: gateway and VDI services,
 * USB presence, firmware and RPC mode checks, and opening for upgrade. It also sends registration,
 * bootloader and arbitrary command packets either to the IO device or to a given display device.
 */
namespace DrameNix.Common.DialPadState.CloudHub {
    using DrameNix.Common.Components.Gateway;
    using DrameNix.Common.DialPadState.CloudHub.Packet;

    public interface ICloudHubUpgradeableDeviceController : ICloudHubDeviceController {
        IGatewayService GatewayService { get; }
        IVdiModeService VdiModeService { get; }
        bool UsbDevicePresent();
        bool IsFirmwareMode { get; }
        bool IsRpc { get; }

        bool TryOpenForFirmwareUpgrade();
        void SendRegistrationPacketToIoDevice(RegistrationUsbPacket packet);
        void SendRegistrationPacketToLcdDevice(RegistrationUsbPacketLcd packet, ICloudHubDevice device);
        void SendBootloaderPacketToIoDevice(BootloaderUsbPacket packet);
        void SendBootloaderPacketToDevice(BootloaderUsbPacket packet, ICloudHubDevice device);
        void SendArbitraryCommand(ICloudHubDevice targetDevice, CloudHubSettings.RegistrationCommandCodes command, CloudHubSettings.RegistrationCommandCodesLcd lcdCommand);
    }
}
