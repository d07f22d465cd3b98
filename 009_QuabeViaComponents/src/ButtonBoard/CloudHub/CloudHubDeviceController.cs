/*
 * Drives the firmware upgrade of a CloudHub unit made of two LCD devices and one I/O device over
 * USB, and checks whether Windows lists all three as USB devices. Upgrade runs two phases on the
 * three devices in parallel. First each device is sent into its boot loader, where a reply-driven
 * sequence in OnFirmwareUpgradePacketReceived connects, erases sectors 5 through 11 and streams a
 * hex file. Then each device is told to leave the boot loader and is polled until it reports a
 * firmware version. Per-device state lives in three dictionaries keyed by VirtualDevice, and
 * Upgrade must fill them before any boot loader work starts.
 */
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.ApplicationConfiguration;

using DrameNix.Common.Concurrency;
using DrameNix.Common.CloudHub;
using DrameNix.Common.DialPadState.CloudHub;
using static DrameNix.Common.DialPadState.CloudHub.CloudHubSettings;
using DrameNix.Common.DialPadState.CloudHub.Packet;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Models;
using DrameNix.Common.Components.OS;

using DrameNix.Contracts;
using QuabeVia.Components.Settings.CloudHub;
using QuabeVia.Components.Settings.FunctionKeys;
using IntelHexFormatReader;
using Prism.Events;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Threading;
using System.Threading.Tasks;
using IntelHexFormatReader.Intel;
using IntelHexFormatReader.Model;
using System.IO;
using DrameNix.Common.DialPadState;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    /// <summary>
    /// Builds the fixed device list and holds the per-device upgrade state that the boot loader
    /// reply handler and the hex installer share.
    /// </summary>
    public class CloudHubDeviceController : CloudHubDeviceControllerBase
    {
        private readonly INotificationService _notificationService;
        private readonly ICloudHubUpgradeTracker _cloudhubUpgradeTracker;
        /// <summary>
        /// Used as the initial count of each device's write semaphore, so at most two hex records
        /// can be sent without a reply. It is also the number of slots the installer reclaims at
        /// the end to confirm every write was answered.
        /// </summary>
        private const int MaxOutstandingWrites = 2; // Maximum number of outstanding writes

        /// <summary>
        /// Per-device counting semaphore. Each hex record sent takes one slot, and each SendDataOut
        /// reply, good or bad, returns one. Upgrade creates it, and the installer replaces it under
        /// a lock before it starts streaming.
        /// </summary>
        private readonly Dictionary<VirtualDevice, SemaphoreSlim> _outstandingWrites = new Dictionary<VirtualDevice, SemaphoreSlim>();
        /// <summary>
        /// Set by the reply handler on every boot loader packet from that device. It is reset
        /// before the connect loop, so a successful wait there means the boot loader has answered.
        /// </summary>
        private readonly Dictionary<VirtualDevice, ManualResetEventSlim> _firmwareResponseEvent = new Dictionary<VirtualDevice, ManualResetEventSlim>();
        /// <summary>
        /// Ends the boot loader phase for one device. It becomes true only when the installer
        /// finishes. A connect failure, an erase failure that runs out of retries, a failed or
        /// timed-out write, an invalid record or cancellation makes it false.
        /// </summary>
        private readonly Dictionary<VirtualDevice, TaskCompletionSource<bool>> _upgradeTcs = new Dictionary<VirtualDevice, TaskCompletionSource<bool>>();

        public CloudHubDeviceController(
            ILogService logService,
            IGatewayService gatewayService,
            ITaskFactory taskFactory,
            IEventAggregator eventAggregator,
            IApplicationSettingsCacheService applicationSettingsCacheService,
            INotificationService notificationService,
            IDispatcherProvider dispatcherProvider,
            ICloudHubSettingsService cloudHubSettingsService,
            ICloudHubDeviceService cloudHubDeviceService,
            ICloudHubUpgradeTracker cloudhubUpgradeTracker,
            ICloudHubVersionMismatchSettingsViewModel cloudHubVersionMismatchSettingsViewModel,
            ICloudHubSettingsViewModel viewModel,
            IFunctionKeySettingsViewModel fkeyViewModel,
            IApplicationParameters applicationParameters,
            ISystemIOService ioService,
            IUserPreferenceCacheService userPreferenceCacheService,
            IVdiModeService vdiModeService
            ) : base(logService, gatewayService, taskFactory, applicationSettingsCacheService, eventAggregator, dispatcherProvider, notificationService,
            cloudHubSettingsService, cloudHubDeviceService, cloudHubVersionMismatchSettingsViewModel, viewModel, fkeyViewModel, applicationParameters, ioService, userPreferenceCacheService, vdiModeService)
        {
            _notificationService = notificationService;
            _cloudhubUpgradeTracker = cloudhubUpgradeTracker;

            const VirtualDevice virtualDevice = VirtualDevice.IoDevice;
            // The I/O device is kept in a local variable so its status event can be wired after
            // the list is built.
            var ioDevice = new CloudHubIODevice(logService, this, virtualDevice, taskFactory);

            // The order matters: Upgrade takes the non-I/O entries in list order, so lcdDevices[0]
            // is LcdDevice1 and lcdDevices[1] is LcdDevice2.
            Devices = new List<ICloudHubDevice>
            {
                new CloudHubDisplayDevice(_logService, this, VirtualDevice.LcdDevice1, taskFactory),
                new CloudHubDisplayDevice(_logService, this, VirtualDevice.LcdDevice2, taskFactory),
                ioDevice
            };

            // The handler must return a value synchronously, so it blocks on the base class's
            // asynchronous status processing with .Result.
            ioDevice.StatusDataReceived += data => ProcessStatusResponseData(data).Result;
        }

        /// <summary>
        /// Returns true only if all three devices finish the boot loader phase and then report a
        /// firmware version within 35 seconds. A second call while the tracker says an upgrade is
        /// running returns false at once without touching anything.
        /// </summary>
        public override async Task<bool> Upgrade(CancellationTokenSource cancellationTokenSource)
        {
            if (_cloudhubUpgradeTracker.Upgrading) return false;

            // Clears every current notification so the warning published next is the only one
            // shown during the upgrade.
            foreach (var item in _notificationService.NotificationItemList)
            {
                item.RemoveItem();
            }

            _notificationService.Publish("CloudHub is updating in the background.  Your CloudHub audio devices are unavailable during this time. Do not unplug.", NotificationLevel.Warn, true);
            _cloudhubUpgradeTracker.UpdateCloudHubDisplay(FirmwareStatus.ReadyToUpgrade, this);

            // The `as` cast gives null for any non-I/O entry that is not a
            // CloudHubLocalDeviceBase. RebootToBootloader treats a null device as a failure.
            var lcdDevices = Devices.Where(d => d.Device != VirtualDevice.IoDevice).Select(d => d as CloudHubLocalDeviceBase).ToArray();
            var ioDevice = Devices.FirstOrDefault(d => d.Device == VirtualDevice.IoDevice) as CloudHubLocalDeviceBase;

            // Both flags are cleared in the finally block, so every exit path, including
            // exceptions, ends the upgrade state.
            _cloudhubUpgradeTracker.Upgrading = true;
            IgnoreDeviceChange = true;

            bool rebootToAppSuccessful;
            try
            {
                // Initialize the response event as unset
                foreach (var device in new[] {lcdDevices[0], lcdDevices[1], ioDevice})
                {
                    // The reply event is reused across upgrades once it exists. The completion
                    // source and semaphore are created fresh each run, because a completion source
                    // can only be resolved once and the semaphore count may have been left short
                    // by an earlier run.
                    if (!_firmwareResponseEvent.ContainsKey(device.Device) || _firmwareResponseEvent[device.Device] == null)
                    {
                        _firmwareResponseEvent[device.Device] = new ManualResetEventSlim(false);
                    }

                    _upgradeTcs[device.Device] = new TaskCompletionSource<bool>();
                    _outstandingWrites[device.Device] = new SemaphoreSlim(MaxOutstandingWrites);
                }

                // The devices seem not to be reliable about identifying themselves, so they are passed explicitly
                var lcd1Task = RebootToBootloader(lcdDevices[0], cancellationTokenSource);
                var lcd2Task = RebootToBootloader(lcdDevices[1], cancellationTokenSource);
                var cpuTask = RebootToBootloader(ioDevice, cancellationTokenSource);

                // All three boot loader phases run at the same time, and the upgrade moves on only
                // after every one of them has returned.
                await TaskFactory.WhenAll(lcd1Task, lcd2Task, cpuTask);

                // Any single device failing its boot loader phase skips the reboot-to-app phase
                // entirely, and false is returned with no extra notification.
                rebootToAppSuccessful = lcd1Task.Result && lcd2Task.Result && cpuTask.Result;

                if (rebootToAppSuccessful)
                {
                    _cloudhubUpgradeTracker.UpdateIsRebooting();

                    var lcd1AppTask = RebootToApp(lcdDevices[0], cancellationTokenSource);
                    var lcd2AppTask = RebootToApp(lcdDevices[1], cancellationTokenSource);
                    var cpuAppTask = RebootToApp(ioDevice, cancellationTokenSource);

                    var allTask = TaskFactory.WhenAll(lcd1AppTask, lcd2AppTask, cpuAppTask);

                    // Races the three reboot-to-app polls against a 35-second delay. If the delay
                    // wins, allTask is not complete and the check below fails before any .Result
                    // is read, so the call does not block.
                    await TaskFactory.WhenAny(allTask, TaskFactory.Delay(TimeSpan.FromSeconds(35)));

                    // If one of the reboot tasks faulted, allTask is still complete, and reading
                    // that task's .Result throws. The exception lands in the catch block, which
                    // marks the upgrade as failed.
                    rebootToAppSuccessful = allTask.IsCompleted && lcd1AppTask.Result && lcd2AppTask.Result && cpuAppTask.Result;
                    if (rebootToAppSuccessful)
                    {
                        _logService.Info($"CloudHub Update Result: LCD1 {lcd1AppTask.Result} LCD2 {lcd2AppTask.Result} CPU {cpuAppTask.Result}");
                        _notificationService.Publish("CloudHub update complete.", NotificationLevel.Info, true);
                        _cloudhubUpgradeTracker.UpdateCloudHubDisplay(FirmwareStatus.Success, this);
                        // A 4-second pause before returning true, after the success status has
                        // been shown.
                        await TaskFactory.Delay(TimeSpan.FromSeconds(4));
                    }
                    else
                    {
                        _logService.Warn("CloudHub Update Result: completed but did not reboot in time");
                        _notificationService.Publish("CloudHub failed to reboot after update.", NotificationLevel.Warn, false);
                    }
                }

                // Reached on both success and failure. The return after the try block runs only
                // when the catch block has handled an exception.
                return rebootToAppSuccessful;
            }
            catch (Exception ex)
            {
                rebootToAppSuccessful = false;
                _logService.Error(ex, "Exception during Firmware Update");
                _cloudhubUpgradeTracker.UpdateCloudHubDisplay(FirmwareStatus.Failed, this);
            }
            finally
            {
                _cloudhubUpgradeTracker.Upgrading = false;
                IgnoreDeviceChange = false;
            }
            return false;
        }

        public override bool IsRpc => false;
        
        public override bool CanSetupDevices => !IsFirmwareMode;

        /// <summary>
        /// Queries WMI for every USB controller-to-device association and keeps each Dependent
        /// string, which holds the device path with its VID_ and PID_ parts. Returns true only if
        /// every device in Devices has at least one string that contains both its vendor and
        /// product ID.
        /// </summary>
        public override bool UsbDevicePresent()
        {
            List<string> usbDevices;
            using (var searcher = new ManagementObjectSearcher("Select * From Win32_USBControllerDevice"))
            using (var collection = searcher.Get())
                usbDevices = collection
                    .Cast<ManagementBaseObject>()
                    .Select(device => (string)device.GetPropertyValue("Dependent"))
                    .ToList();

            // Each ID is formatted as four lowercase hex digits, and the match ignores case. For
            // example, a VendorId of 0x1A2B becomes "VID_1a2b" and matches a path containing
            // "VID_1A2B". Both IDs must appear in the same string.
            return Devices.All(d => usbDevices.Any(s => s.IndexOf($"VID_{d.VendorId:x4}", StringComparison.InvariantCultureIgnoreCase) >= 0 &&
                                                        s.IndexOf($"PID_{d.ProductId:x4}", StringComparison.InvariantCultureIgnoreCase) >= 0));
        }

        /// <summary>
        /// This function will clear device's (both LCD and I/O Devices) memory containing firmware application
        /// and replace with new firmware
        /// </summary>
        /// <param name="targetDevice">Firmware update target device</param>
        private async Task<bool> RebootToBootloader(CloudHubLocalDeviceBase targetDevice, CancellationTokenSource cancellationTokenSource)
        {
            // Kept outside the loop so the dictionary lookups and the cancellation callback below
            // all use the device captured before the reopen loop. Inside that loop, the VID and
            // PID change.
            VirtualDevice targetDeviceAddress;

            // A cancelled or missing device returns false without sending anything. The task is
            // only left pending when the code reaches the await on the completion source below.
            if (cancellationTokenSource.IsCancellationRequested)
            {
                return false;
            }

            try
            {
                if (targetDevice == null || !targetDevice.IsConnected)
                {
                    return false;
                }
                targetDeviceAddress = targetDevice.Device;

                // Enter Driver mode to speed up the reboot
                var enterDriverMode = new RegistrationPageUsbPacket(true);
                targetDevice.SendToDevice(enterDriverMode.ToBytes().ToArray());

                // Send packet to device for rebooting into boot loader
                _logService.Debug("Rebooting CloudHub into boot loader mode, device is " + targetDevice.Device);
                // Both command codes are passed, and SendArbitraryCommand picks the I/O or LCD one
                // based on the target device.
                SendArbitraryCommand(targetDevice, RegistrationCommandCodes.ForceU2fRegistrationMode, RegistrationCommandCodesLcd.ForceBootLoaderMode);

                if (cancellationTokenSource.IsCancellationRequested)
                {
                    return false;
                }

                // Resetting here, before the first connect is sent, means a set left over from an
                // earlier upgrade cannot end the wait below early.
                _firmwareResponseEvent[targetDeviceAddress].Reset();

                _logService.Debug("After reboot of CloudHub into boot loader mode, device is " + targetDevice.Device);
                // Keep reconnecting until the device answers from the boot loader
                await TaskFactory.StartNew(async () =>
                {
                    while (true)
                    {
                        if (cancellationTokenSource.IsCancellationRequested) break;

                        // Close the device and reopen it.
                        // This is required because the VID and PID changes after reboot into bootloader
                        // It is unknown whether or not we need the device to stay open, but keep it open for now
                        // so we can detect if the device gets unplugged (stop the firmware upgrade if so)
                        targetDevice.Close();

                        // Reopening after the reboot lets the device be found again under its boot
                        // loader identity. The upgrade awaiter is set again on each pass so
                        // replies from the newly opened device reach the reply handler.
                        await targetDevice.OpenAsync(null);

                        targetDevice.SetUpgradeAwaiter((device, response) => OnFirmwareUpgradePacketReceived(device, response, cancellationTokenSource));

                        var bootloaderConnect = new BootloaderUsbPacket { Header = 0x0D, BootloaderData = new BtldrData() };
                        bootloaderConnect.BootloaderData.bcmd = (byte)BootloaderCommand.Connect;
                        bootloaderConnect.BootloaderData.dir = (byte)BootLoaderDirection.ToDevice;
                        bootloaderConnect.BootloaderData.status = 0;
                        SendBootloaderPacketToDevice(bootloaderConnect, targetDevice);

                        // Do not wait if it takes more than 1.5 seconds
                        if (_firmwareResponseEvent[targetDeviceAddress].Wait(1500))
                        {
                            _logService.Debug(
                                $"After sending connect command and waiting for response to CloudHub, device is {targetDevice.Device} and response was seen in time.");
                            break;
                        }

                        _logService.Debug(
                            $"Waiting for response from bootloader CloudHub, device is {targetDevice.Device} and no response was seen in time.");

                        if (cancellationTokenSource.IsCancellationRequested) break;
                    }
                });

                _logService.Debug("After sending connect command to CloudHub, device is " + targetDevice.Device);

                // Completes when the reply handler or the install sets the result, or when
                // cancellation is requested. That
                // happens on a connect failure, an erase failure, a write failure or the end of
                // the install.
                using (cancellationTokenSource.Token.Register(() => _upgradeTcs[targetDeviceAddress].TrySetResult(false)))
                {
                    await _upgradeTcs[targetDeviceAddress].Task;
                }
                return _upgradeTcs[targetDeviceAddress].Task.Result;
            }
            catch (Exception exception)
            {
                _logService.Error(exception, $"Error rebooting CloudHub into boot loader mode during upgrade, device is {targetDevice.Device}");
                _notificationService.Publish("CloudHub upgrade failed", NotificationLevel.Warn, true);
                return false;
            }
        }

        #region Boot Loader Instructions Methods

        /// <summary>
        /// Decodes each boot loader reply and advances that device's upgrade. Connect leads to
        /// erasing. Each erase reply leads to the next sector, or to the hex install after sector
        /// 11. Each write reply frees a write slot. Every reply also sets the device's response
        /// event.
        /// </summary>
        private void OnFirmwareUpgradePacketReceived(ICloudHubDevice targetDevice, DataReceivedUsbPacket response, CancellationTokenSource cancellationTokenSource)
        {
            // Reply layout as read here: byte 2 is the command, byte 3 is the direction and byte 4
            // is the status. The payload starts at byte 5.
            var bootloaderPacket = new BootloaderUsbPacket
            {
                Header = 0x0D,
                BootloaderData = new BtldrData
                {
                    status   = response.Data[4],
                    dir      = response.Data[3],
                    bcmd     = response.Data[2]
                }
            };

            // Copies Data.Length - 6 bytes from index 5 on. For a 64-byte reply, that is indices 5
            // through 62, and the last byte is not copied.
            for (var i = 0; i < response.Data.Length - 6; i++)
                bootloaderPacket.BootloaderData.data[i] = response.Data[i + 5];

            // Setting the event on every reply, not only on Connect, is what releases the
            // 1.5-second wait in the connect loop of RebootToBootloader.
            _firmwareResponseEvent[targetDevice.Device].Set();

            // Received response to connection request
            if (bootloaderPacket.BootloaderData.bcmd == (byte)BootloaderCommand.Connect)
            {
                _logService.Debug($"Bootloader connection response received, target device is {targetDevice.Device}");
                if (bootloaderPacket.BootloaderData.status == 0)
                {
                    _logService.Info($"Boot loader conection succeed, target device [{targetDevice.Device}]");
                    // Clear metadata section
                    EraseMemorySectorsAsync(targetDevice, targetDevice.SetCurrentSectorErasing(5));
                }
                else
                {
                    _logService.Error($"Boot loader conection failed, target device [{targetDevice.Device}]");
                    _upgradeTcs[targetDevice.Device].SetResult(false);
                }
            }
            else if (bootloaderPacket.BootloaderData.bcmd == (byte)BootloaderCommand.EraseRow) // Received erasing response
            {
                if (bootloaderPacket.BootloaderData.status == 0)
                {
                    // A successful erase clears the failure counter, so retries are counted per
                    // sector, not across the whole erase.
                    targetDevice.ResetMemoryFailureCounter();
                    var sectorIndex = targetDevice.GetCurrentSectorErasing();
                    sectorIndex++;
                    targetDevice.SetCurrentSectorErasing(sectorIndex);
                    // Sectors 5 through 11 are erased one at a time, seven in total, each started
                    // only after the previous one replies. When the index reaches 12, the hex
                    // install begins instead.
                    if (sectorIndex <= 11)
                    {
                        // Continue erasing target device storage memory
                        EraseMemorySectorsAsync(targetDevice, sectorIndex);
                    }
                    else
                    {
                        // Send packets with HEX file content
                        _logService.Info($"Bootloader memory sectors erased successfully, target device [{targetDevice.Device}]");
                        InstallFirmwareHexFileAsync(targetDevice, cancellationTokenSource);
                    }
                }
                else
                {
                    // The same sector is requested again for as long as the device's
                    // RetryMemoryFailure call returns true. After that, the boot loader phase
                    // fails.
                    if (targetDevice.RetryMemoryFailure())
                    {
                        var sectorIndex = targetDevice.GetCurrentSectorErasing();
                        // Re-Request failure erase memory sector
                        EraseMemorySectorsAsync(targetDevice, sectorIndex);
                    }
                    else
                    {
                        _logService.Error($"Bootloader memory sector erase failed, target device [{targetDevice.Device}]");
                        _upgradeTcs[targetDevice.Device].SetResult(false);
                    }
                }
            }
            else if (bootloaderPacket.BootloaderData.bcmd == (byte)BootloaderCommand.SendDataOut) // Received row of Hex packet
            {
                if (bootloaderPacket.BootloaderData.status == (byte)StatusCode.Success)
                {
                    // Each write reply returns the slot its record took, which lets the installer
                    // send the next record.
                    _outstandingWrites[targetDevice.Device].Release();
                }
                else
                {
                    _logService.Error($"Failed to write HexFile, target device [{targetDevice.Device}]");
                    _notificationService.Publish("Failed to write HexFile", NotificationLevel.Warn, true);
                    // The slot is still returned on failure so the installer is not left waiting
                    // for it. TrySetResult is used because the installer may already have resolved
                    // the same completion source.
                    _outstandingWrites[targetDevice.Device].Release();
                    _upgradeTcs[targetDevice.Device].TrySetResult(false);
                }
            }
        }

        /// <summary>
        /// Sends one EraseRow command whose only payload byte is the sector index. The reply
        /// handler does not wait for the returned task, because the erase result arrives later as a
        /// separate EraseRow reply.
        /// </summary>
        private Task EraseMemorySectorsAsync(ICloudHubDevice targetDevice, byte sectorIndex)
        {
            return Task.Factory.StartNew(() =>
            {
                var param = new byte[1];
                param[0] = sectorIndex;
                var packet = new BootloaderUsbPacket { Header = 0x0D, BootloaderData = new BtldrData() };
                packet.BootloaderData.bcmd = (byte)BootloaderCommand.EraseRow;
                packet.BootloaderData.dir = (byte)BootLoaderDirection.ToDevice;
                packet.BootloaderData.status = (byte)StatusCode.Success;
                for (int i = 0; i < param.Length; i++)
                    packet.BootloaderData.data[i] = param[i];

                SendBootloaderPacketToDevice(packet, targetDevice);
            });
        }

        /// <summary>
        /// Streams the device's hex file as SendDataOut packets, one per data record, with at most
        /// MaxOutstandingWrites unacknowledged at any time. At the end it resolves the device's
        /// completion source to true, or to false on any error.
        /// </summary>
        private Task InstallFirmwareHexFileAsync(ICloudHubDevice targetDevice, CancellationTokenSource cancellationTokenSource)
        {
            return Task.Factory.StartNew(async () =>
            {
                try
                {
                    // Select the appropriate firmware file based on the device type
                    string filePath;
                    // The I/O device gets the main CPU image, and both LCD devices get the same
                    // LCD image, each looked up in the application's base directory. If the file
                    // is missing, filePath is null, and the StreamReader throws into the catch
                    // block.
                    if (targetDevice.Device == VirtualDevice.IoDevice)
                    {
                        filePath = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, $"MainCpuFirmware.hex").FirstOrDefault();
                    }
                    else
                    {
                        filePath = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, $"LcdCpuFirmware.hex").FirstOrDefault();
                    }


                    _logService.Debug("Installing firmware for " + targetDevice.Device);

                    // Reset the counter at the start of a new firmware installation
                    lock (_outstandingWrites)
                    {
                        // Replacing the semaphore restores both write slots before the first
                        // record, whatever count the erase phase left behind.
                        _outstandingWrites[targetDevice.Device] = new SemaphoreSlim(MaxOutstandingWrites);
                    }

                    using (var reader = new StreamReader(filePath))
                    {
                        string record = string.Empty;
                        float currentLine = 0;
                        float totalLines = File.ReadLines(filePath).Count();
                        var currentAbsoluteAddress = new byte[4];
                        uint memoryUpperAddress = 0;
                        uint absoluteAddress = 0;

                        while ((record = reader.ReadLine()) != null)
                        {
                            var currentRecord = HexFileLineParser.ParseLine(record);
                            currentLine++;
                            switch (currentRecord.RecordType)
                            {
                                // End-of-file and start-linear-address records produce no packet.
                                case RecordType.EndOfFile:
                                case RecordType.StartLinearAddress:
                                    break;
                                case RecordType.ExtendedLinearAddress:
                                    // Builds the upper 16 address bits from the record's two
                                    // bytes, big-endian. For example, bytes 0x00 and 0x01 give
                                    // 0x0001, which is shifted to 0x00010000.
                                    memoryUpperAddress = currentRecord.Bytes[0];
                                    memoryUpperAddress <<= 8;
                                    memoryUpperAddress |= currentRecord.Bytes[1];
                                    memoryUpperAddress <<= 16;
                                    break;
                                default:
                                    // Only Data records compute a new address, which is the upper
                                    // bits plus the 16-bit record offset. For example, 0x00010000
                                    // + 0x0100 = 0x00010100. Any other record type that reaches
                                    // this branch reuses the last address.
                                    if (currentRecord.RecordType == RecordType.Data)
                                    {
                                        absoluteAddress = memoryUpperAddress + (uint)currentRecord.Address;
                                    }
                                    // The address is written in the machine's byte order from
                                    // BitConverter, which is little-endian on x86 and x64 Windows.
                                    currentAbsoluteAddress = BitConverter.GetBytes(absoluteAddress);
                                    var dataSize = (byte)currentRecord.ByteCount;
                                    // Records with no bytes or more than 52 bytes end the install
                                    // with a false result before anything is sent for them.
                                    if (dataSize == 0 || dataSize > 52)
                                    {
                                        _logService.Error($"Bootloader hex record invalid length, target device is [{targetDevice}]");
                                        _upgradeTcs[targetDevice.Device].SetResult(false);
                                        return;
                                    }
                                    // Immitate old code that treats the checksum as uint and without the bit inversion
                                    var dataPkgChecksum = uint.MaxValue - 255;

                                    // total data size = static data [4 Bytes] size + dataSize [Actual Data Size] + 1 [length byte] + 1 [checksum byte]
                                    var totalDataSize = 4 + dataSize + 1 + 1;
                                    // Layout: bytes 0-3 are the address, byte 4 is the data length
                                    // plus one, the data follows from byte 5, and the last byte is
                                    // the checksum. For 16 data bytes, the packet is 22 bytes with
                                    // the checksum at index 21.
                                    var compiledData = new byte[totalDataSize];
                                    currentAbsoluteAddress.CopyTo(compiledData, 0);
                                    compiledData[4] = Convert.ToByte(dataSize + 1);
                                    currentRecord.Bytes.CopyTo(compiledData, 5);
                                    // Immitate old code that treats the checksum as uint and without the bit inversion
                                    for (var i = 0; i < compiledData.Length - 1; i++)
                                    {
                                        dataPkgChecksum += compiledData[i];
                                    }

                                    // Two's complement of the sum. For example, a running total of
                                    // 0x00001134 becomes 0xFFFFEECC, and its low byte 0xCC is
                                    // sent. Adding 0xCC to the byte sum's low byte 0x34 gives
                                    // 0x100, which is zero in the low byte.
                                    dataPkgChecksum = ~dataPkgChecksum + 1;

                                    var checksumByteArray = BitConverter.GetBytes(dataPkgChecksum);
                                    compiledData[dataSize + 4 + 1] = checksumByteArray[0];

                                    var fwInstallPacket = new BootloaderUsbPacket { Header = 0x0D, BootloaderData = new BtldrData() };
                                    fwInstallPacket.BootloaderData.bcmd = (byte)BootloaderCommand.SendDataOut;
                                    fwInstallPacket.BootloaderData.dir = (byte)BootLoaderDirection.ToDevice;
                                    fwInstallPacket.BootloaderData.status = (byte)StatusCode.Success;
                                    // Byte packet
                                    for (var i = 0; i < compiledData.Length; i++)
                                    {
                                        fwInstallPacket.BootloaderData.data[i] = compiledData[i];
                                    }

                                    // Block if too many writes are outstanding
                                    if (!_outstandingWrites[targetDevice.Device].Wait(5000))
                                    {
                                        _logService.Error($"Failed to install firmware on device [{targetDevice.Device}]");
                                        _upgradeTcs[targetDevice.Device].SetResult(false);
                                        return;
                                    }

                                    // Stops sending once the completion source is already
                                    // resolved, for example after a failed write reply or a
                                    // cancellation.
                                    if (_upgradeTcs[targetDevice.Device].Task.IsCompleted)
                                    {
                                        return;
                                    }

                                    // Updates this device's progress on the tracker and sends the
                                    // record. The I/O device uses its own send path, and the LCD
                                    // devices are addressed explicitly.
                                    switch (targetDevice.Device)
                                    {
                                        case VirtualDevice.IoDevice:
                                            _cloudhubUpgradeTracker.CpuInstallProgress = (currentLine / totalLines) * 100;
                                            SendBootloaderPacketToIoDevice(fwInstallPacket);
                                            break;
                                        case VirtualDevice.LcdDevice1:
                                            _cloudhubUpgradeTracker.Lcd1InstallProgress = (currentLine / totalLines) * 100;
                                            SendBootloaderPacketToDevice(fwInstallPacket, targetDevice);
                                            break;
                                        case VirtualDevice.LcdDevice2:
                                            _cloudhubUpgradeTracker.Lcd2InstallProgress = (currentLine / totalLines) * 100;
                                            SendBootloaderPacketToDevice(fwInstallPacket, targetDevice);
                                            break;
                                    }
                                    break;
                            }
                        }
                    }

                    // Wait for all writes to complete
                    for (int i = 0; i < MaxOutstandingWrites; i++)
                    {
                        if (!_outstandingWrites[targetDevice.Device].Wait(5000))
                        {
                            _logService.Error($"Failed to install firmware on device [{targetDevice.Device}]");
                            _upgradeTcs[targetDevice.Device].SetResult(false);
                            return;
                        }
                    }

                    _logService.Debug("Firmware installation completed for " + targetDevice.Device);

                    _upgradeTcs[targetDevice.Device].TrySetResult(true);
                }
                catch (Exception )
                {
                    _notificationService.Publish(
                        $"Installing firmware for [{targetDevice.Device}] failed",
                        NotificationLevel.Critical, true);
                    _upgradeTcs[targetDevice.Device].TrySetResult(false);
                }
            });
        }

        /// <summary>
        /// Tells the device to leave the boot loader, then reconnects once per second and asks for
        /// its firmware version until one comes back or cancellation is requested. Returns true
        /// only if a non-empty version was read and cancellation was not requested.
        /// </summary>
        private async Task<bool> RebootToApp(ICloudHubDevice targetDevice, CancellationTokenSource cancellationTokenSource)
        {
            var rebootToApplication = new BootloaderUsbPacket { Header = 0x0D, BootloaderData = new BtldrData() };
            rebootToApplication.BootloaderData.bcmd = (byte)BootloaderCommand.ExitBootloader;
            rebootToApplication.BootloaderData.dir = (byte)BootLoaderDirection.ToDevice;
            rebootToApplication.BootloaderData.status = 0;
            SendBootloaderPacketToDevice(rebootToApplication, targetDevice);

            string firmwareVersion;

            do
            {
                // The device reboots after the exit command, so it is closed and reopened after a
                // 1-second delay on each try.
                targetDevice.Close();

                await TaskFactory.Delay(TimeSpan.FromMilliseconds(1000), cancellationTokenSource.Token);

                await targetDevice.OpenAsync(null);

                // All three devices are queried with the same version command.
                firmwareVersion = await GetFirmwareVersionOfDevice(targetDevice,
                    new RegistrationInfoUsbPacket(DeviceComponent.Device,
                        (byte)RegistrationInfoCommand.FirmwareVersionCpu), cancellationTokenSource);

            } while (string.IsNullOrEmpty(firmwareVersion) && !cancellationTokenSource.IsCancellationRequested);


            if (!cancellationTokenSource.IsCancellationRequested)
            {
                // Each device that finishes without cancellation writes this shared value, so the
                // last device to finish sets the stored version.
                CloudHubService.CloudHubFirmwareVersion = firmwareVersion ?? string.Empty;
            }

            return !string.IsNullOrEmpty(firmwareVersion) && !cancellationTokenSource.IsCancellationRequested;
        }


        #endregion

        #region BaseCloudHub Members

        /// <summary>
        /// The caller passes both an I/O command and an LCD command. Only the one that matches the
        /// target device is sent: an I/O registration packet for the I/O device, or an LCD
        /// registration packet for either LCD device.
        /// </summary>
        public override void SendArbitraryCommand(ICloudHubDevice targetDevice, RegistrationCommandCodes command, RegistrationCommandCodesLcd lcdCommand)
        {
            if (targetDevice.Device == VirtualDevice.IoDevice)
            {
                var fwBootModeOptions = new RegistrationUsbPacket(DeviceComponent.Device, command);
                SendRegistrationPacketToIoDevice(fwBootModeOptions);
            }
            else
            {
                var fwBootModeOptions = new RegistrationUsbPacketLcd(DeviceComponent.Device, lcdCommand);
                SendRegistrationPacketToLcdDevice(fwBootModeOptions, targetDevice);
            }
        }
        #endregion
    }
}
