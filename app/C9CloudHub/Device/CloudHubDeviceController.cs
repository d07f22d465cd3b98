using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Audio;
using static C9CloudHub.Contracts.CloudHubSettings;
using C9CloudHub.Contracts.Device;
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Contracts.Services;
using C9UsbLibrary;
using C9Logging.Contracts;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Models;
using DrameNix.Contracts;
using IntelHexFormatReader;
using IntelHexFormatReader.Model;
using Prism.Events;

namespace C9CloudHub.Device
{
    /// <summary>
    /// The CloudHubController class.
    /// </summary>
    public class CloudHubDeviceController : CloudHubDeviceControllerBase
    {
        #region Constructor

        /// <summary>
        /// Keeps local references to the notification, upgrade-tracker and USB services, then
        /// builds the fixed device list. Every lookup below (GetLocalDevice, the USB ID checks,
        /// Upgrade) works over this Devices list and matches entries by their VirtualDevice value.
        /// </summary>
        public CloudHubDeviceController(ILogService logService, IGatewayService gatewayService,
            ITaskFactory taskFactory, IEventAggregator eventAggregator, IApplicationSettingsCacheService applicationSettingsCacheService,
            INotificationService notificationService, IDispatcherProvider dispatcherProvider,
            ICloudHubSettingsService cloudHubSettingsService,
            ICloudHubDeviceService cloudHubDeviceService, ICloudHubUpgradeTracker cloudhubUpgradeTracker,
            ICloudHubStatusService cloudHubStatusService, ICloudHubFirmwareSourceProvider firmwareSourceProvider,
            IApplicationParameters applicationParameters,
            ISystemIOService ioService, ISystemUsbService systemUsbService, IUserPreferenceCacheService userPreferenceCacheService,
            IVdiModeService vdiModeService, IUsbChildDeviceChecker usbChildDeviceChecker) : base(logService, gatewayService,
            taskFactory, applicationSettingsCacheService, eventAggregator, dispatcherProvider, notificationService,
            cloudHubSettingsService, cloudHubDeviceService, cloudHubStatusService, firmwareSourceProvider,
            applicationParameters, ioService, userPreferenceCacheService,
            vdiModeService, usbChildDeviceChecker)
        {
            _notificationService = notificationService;
            _cloudhubUpgradeTracker = cloudhubUpgradeTracker;
            _systemUsbService = systemUsbService;
            // The IO endpoint is created on its own first because its status event is wired below;
            // it is still placed last in Devices.
            var ioDevice = new CloudHubIODevice(logService, this, VirtualDevice.IO, taskFactory);
            // List order is display one, display two, IO; Upgrade re-sorts it, and GetLocalDevice
            // looks entries up by value, so nothing below depends on this order.
            Devices = new List<ICloudHubDevice>
            {
                new CloudHubDisplayDevice(_logService, this, VirtualDevice.DisplayOne, taskFactory),
                new CloudHubDisplayDevice(_logService, this, VirtualDevice.DisplayTwo, taskFactory),
                ioDevice
            };

            // Status data from the IO endpoint goes to the base-class processor; the handler
            // blocks on .Result until that task finishes and hands its boolean back to the device.
            ioDevice.StatusDataReceived += (d) =>
            {
                return ProcessStatusResponseData(d).Result;
            };
        }

        #endregion Constructor

        #region Abstract Function

        public override bool IsRpc => false;

        public override bool CanSetupDevices => !IsFirmwareMode;

        /// <summary>
        /// Tries a connection as soon as any one of the three endpoints is listed, while
        /// UsbDevicePresent below needs all three; e.g. only IO listed gives true here and false
        /// there.
        /// </summary>
        protected override async Task<bool> ShouldAttemptCloudHubConnection()
        {
            // The USB enumeration runs on the task factory so the awaiting caller is not held
            // while IDs are read.
            var usbDevices = await TaskFactory.StartNew(() => UsbChildDeviceChecker.GetUsbDeviceIds());

            return Devices.Any(device => UsbDeviceIdListContainsDevice(usbDevices, device));
        }

        /// <summary>
        /// Check usb devices
        /// </summary>
        /// <returns></returns>
        public override Task<bool> UsbDevicePresent()
        {
            // Reports true only when every endpoint in Devices, both displays and IO, appears in
            // one USB ID read; a single missing endpoint yields false.
            return TaskFactory.StartNew(() =>
            {
                var usbDevices = UsbChildDeviceChecker.GetUsbDeviceIds();

                return Devices.All(device => UsbDeviceIdListContainsDevice(usbDevices, device));
            });
        }

        /// <summary>
        /// Local endpoints use the open-and-poll loop below, bounded by FirmwareVersionRetryTimeout
        /// (15 s) and the caller's token, and reuse the caller's packet for every attempt; any
        /// other device type falls back to the base retry logic.
        /// </summary>
        protected override Task<string> GetFirmwareVersionOfDeviceWithRetry(ICloudHubDevice device, RegistrationInfoUsbPacket packet,
            CancellationTokenSource cancellationTokenSource)
        {
            if (device is CloudHubLocalDeviceBase localDevice)
            {
                return OpenDeviceAndReadFirmwareSignal(localDevice, FirmwareVersionRetryTimeout,
                    cancellationTokenSource, packet);
            }

            return base.GetFirmwareVersionOfDeviceWithRetry(device, packet, cancellationTokenSource);
        }

        /// <summary>
        /// Detect missing secondary CloudHub endpoints while IO is healthy and reset them back into normal mode.
        /// </summary>
        protected override async Task<CloudHubDevicePreparationStatus> PrepareDevicesForFirmwarePreflight(
            CancellationTokenSource localTokenSource)
        {
            // Nothing listed at all means nothing can be prepared, so NoDevice is returned before
            // any endpoint is opened or any notification is considered.
            var usbDevices = await TaskFactory.StartNew(() => UsbChildDeviceChecker.GetUsbDeviceIds());
            if (!Devices.Any(device => UsbDeviceIdListContainsDevice(usbDevices, device)))
            {
                return CloudHubDevicePreparationStatus.NoDevice;
            }

            // Display endpoints are every local device except IO; the reset commands for them are
            // sent through IO, so IO has to be listed and answering before any display recovery is
            // attempted.
            var ioDevice = GetLocalDevice(VirtualDevice.IO);
            var displayDevices = Devices
                .Where(device => device.Device != VirtualDevice.IO)
                .OfType<CloudHubLocalDeviceBase>()
                .ToArray();

            // IO missing while another endpoint is listed: poll for up to MissingIoRecoveryTimeout
            // (15 s) for IO to enumerate before giving up.
            if (ioDevice == null || !UsbDeviceIdListContainsDevice(usbDevices, ioDevice))
            {
                _logService.Warn("CloudHub IO device is not present while other CloudHub endpoints are present. " +
                                 "Waiting for IO to enumerate.");

                if (ioDevice != null)
                {
                    // usbDevices is replaced by the last list read, so the recheck just below uses
                    // fresh data instead of the read taken before the wait.
                    usbDevices = await WaitForUsbDevice(ioDevice, MissingIoRecoveryTimeout, localTokenSource);
                }

                if (ioDevice == null || !UsbDeviceIdListContainsDevice(usbDevices, ioDevice))
                {
                    _logService.Error("CloudHub partial recovery cannot run because the IO device is not present.");
                    // The fatal notification fires only when the hub ID or some other endpoint is
                    // still listed and IO is not; when nothing is listed the method returns plain
                    // Failed without notifying.
                    if (ioDevice != null &&
                        await NotifyFatalRecoveryFailureIfDevicesDidNotEnumerate(new[] { ioDevice },
                            "IO endpoint did not enumerate while other CloudHub endpoint(s) were present."))
                    {
                        return CloudHubDevicePreparationStatus.FailedAlreadyNotified;
                    }

                    return CloudHubDevicePreparationStatus.Failed;
                }
            }

            // IO gets up to 15 s to answer a firmware-version request; a bootloader reply also
            // counts as an answer and comes back as BootloaderVersionSentinel.
            var ioFirmwareVersion = await OpenDeviceAndReadFirmwareSignal(ioDevice, DisplayRecoverySignalTimeout,
                localTokenSource);
            // Cancellation is tested after each await because these helpers return a value when
            // the token fires instead of throwing.
            if (localTokenSource.IsCancellationRequested)
            {
                return CloudHubDevicePreparationStatus.Failed;
            }

            // IO listed but silent: NotifyIfCloudHubDeviceOpenBlocked gets the first chance to
            // notify, then displays that never enumerated are reported, and only if neither
            // notifies is plain Failed returned.
            if (string.IsNullOrEmpty(ioFirmwareVersion))
            {
                _logService.Error(
                    "CloudHub IO did not return firmware version or bootloader response during partial recovery preflight.");
                if (NotifyIfCloudHubDeviceOpenBlocked(new[] { ioDevice }))
                {
                    return CloudHubDevicePreparationStatus.FailedAlreadyNotified;
                }

                if (await NotifyFatalRecoveryFailureIfDevicesDidNotEnumerate(displayDevices,
                    "IO did not respond and one or more display endpoint(s) did not enumerate."))
                {
                    return CloudHubDevicePreparationStatus.FailedAlreadyNotified;
                }

                return CloudHubDevicePreparationStatus.Failed;
            }

            // An IO already in bootloader is added to _devicesInBootloaderMode, so UpgradeDevices
            // still treats it as a target when disconnected and RebootToBootloader skips its
            // reboot command.
            var ioInBootloader = ioFirmwareVersion == BootloaderVersionSentinel;
            if (ioInBootloader)
            {
                _logService.Warn("CloudHub IO is already in bootloader mode. " +
                                 "Waiting for user-approved firmware update.");
                _devicesInBootloaderMode.Add(ioDevice.Device);
            }

            // Both displays are queried in parallel; the returned set holds each display that gave
            // any reply, and displays that replied from bootloader are also added to
            // _devicesInBootloaderMode.
            var respondingDisplays = await ReadDisplayFirmwareSignals(displayDevices, localTokenSource);
            if (localTokenSource.IsCancellationRequested)
            {
                return CloudHubDevicePreparationStatus.Failed;
            }

            if (NotifyIfCloudHubDeviceOpenBlocked(displayDevices))
            {
                return CloudHubDevicePreparationStatus.FailedAlreadyNotified;
            }

            // A display is missing only if it neither replied nor is connected; a display that
            // answered counts as present even though it may have been closed afterwards.
            var missingDisplays = displayDevices
                .Where(device => !respondingDisplays.Contains(device.Device) && !device.IsConnected)
                .ToArray();
            if (missingDisplays.Any())
            {
                // With IO in bootloader the reset commands are not attempted; Ready is returned so
                // the firmware update handles the missing displays, since it resets them through
                // IO after IO reboots into its application.
                if (ioInBootloader)
                {
                    _logService.Warn("CloudHub partial recovery cannot reset missing display device(s) because " +
                                     "IO is in bootloader mode. " +
                                     "Allowing user-approved firmware update to recover missing display device(s): " +
                                     $"{string.Join(", ", missingDisplays.Select(device => device.Device))}.");
                    return CloudHubDevicePreparationStatus.Ready;
                }

                // First round: clear the BOOT0 selection for every missing display, pause
                // DisplayRecoveryCommandDelay (250 ms), then reset each display CPU, and finally
                // reread only those displays.
                _logService.Warn("CloudHub partial recovery: clearing BOOT0 and resetting missing display device(s): " +
                                 $"{string.Join(", ", missingDisplays.Select(device => device.Device))}.");
                // Each command goes to IO, and SendIoDisplayCommand picks the display-one or
                // display-two variant of the code for the device at hand.
                foreach (var device in missingDisplays)
                {
                    if (localTokenSource.IsCancellationRequested)
                    {
                        return CloudHubDevicePreparationStatus.Failed;
                    }

                    SendIoDisplayCommand(device.Device, RegistrationCommandCodes.ClearBootModeLcdCpu1,
                        RegistrationCommandCodes.ClearBootModeLcdCpu2, "clear display BOOT0 before reset");
                }

                // The 250 ms pause keeps the whole BOOT0-clear batch ahead of the reset batch;
                // cancellation is checked again after it because Delay here takes no token.
                await TaskFactory.Delay(DisplayRecoveryCommandDelay);
                if (localTokenSource.IsCancellationRequested)
                {
                    return CloudHubDevicePreparationStatus.Failed;
                }

                foreach (var device in missingDisplays)
                {
                    if (localTokenSource.IsCancellationRequested)
                    {
                        return CloudHubDevicePreparationStatus.Failed;
                    }

                    SendIoDisplayCommand(device.Device, RegistrationCommandCodes.ResetLcdCpu1,
                        RegistrationCommandCodes.ResetLcdCpu2, "reset display CPU");
                }

                // Replies from the reset displays are merged into respondingDisplays, so displays
                // that answered in the first read stay counted as present.
                var recoveredDisplays =
                    await ReadDisplayFirmwareSignals(missingDisplays, localTokenSource);
                respondingDisplays.UnionWith(recoveredDisplays);
                if (localTokenSource.IsCancellationRequested)
                {
                    return CloudHubDevicePreparationStatus.Failed;
                }

                // A blocked open reported here ends preparation with FailedAlreadyNotified, so
                // callers do not raise a second notification for the same problem.
                if (NotifyIfCloudHubDeviceOpenBlocked(missingDisplays))
                {
                    return CloudHubDevicePreparationStatus.FailedAlreadyNotified;
                }
            }

            // Second round: the missing set is recomputed and the same clear, pause, reset and
            // reread sequence runs once more for whatever is still missing; if both displays
            // answered, this block is skipped.
            missingDisplays = displayDevices
                .Where(device => !respondingDisplays.Contains(device.Device) && !device.IsConnected)
                .ToArray();
            if (missingDisplays.Any())
            {
                if (ioInBootloader)
                {
                    _logService.Warn("CloudHub partial recovery cannot retry display reset because IO is in " +
                                     "bootloader mode. " +
                                     "Allowing user-approved firmware update to recover missing display device(s): " +
                                     $"{string.Join(", ", missingDisplays.Select(device => device.Device))}.");
                    return CloudHubDevicePreparationStatus.Ready;
                }

                _logService.Warn("CloudHub partial recovery: retrying display reset for missing display device(s): " +
                                 $"{string.Join(", ", missingDisplays.Select(device => device.Device))}.");
                foreach (var device in missingDisplays)
                {
                    if (localTokenSource.IsCancellationRequested)
                    {
                        return CloudHubDevicePreparationStatus.Failed;
                    }

                    SendIoDisplayCommand(device.Device, RegistrationCommandCodes.ClearBootModeLcdCpu1,
                        RegistrationCommandCodes.ClearBootModeLcdCpu2, "clear display BOOT0 before reset retry");
                }

                await TaskFactory.Delay(DisplayRecoveryCommandDelay);
                if (localTokenSource.IsCancellationRequested)
                {
                    return CloudHubDevicePreparationStatus.Failed;
                }

                foreach (var device in missingDisplays)
                {
                    if (localTokenSource.IsCancellationRequested)
                    {
                        return CloudHubDevicePreparationStatus.Failed;
                    }

                    SendIoDisplayCommand(device.Device, RegistrationCommandCodes.ResetLcdCpu1,
                        RegistrationCommandCodes.ResetLcdCpu2, "reset display CPU retry");
                }

                var recoveredDisplaysAfterRetry =
                    await ReadDisplayFirmwareSignals(missingDisplays, localTokenSource);
                respondingDisplays.UnionWith(recoveredDisplaysAfterRetry);
                if (localTokenSource.IsCancellationRequested)
                {
                    return CloudHubDevicePreparationStatus.Failed;
                }

                if (NotifyIfCloudHubDeviceOpenBlocked(missingDisplays))
                {
                    return CloudHubDevicePreparationStatus.FailedAlreadyNotified;
                }
            }

            // After two rounds, displays still neither replying nor connected raise the fatal
            // notification only if they are also absent from a fresh USB ID read; listed but
            // silent displays fall through to the final check.
            missingDisplays = displayDevices
                .Where(device => !respondingDisplays.Contains(device.Device) && !device.IsConnected)
                .ToArray();
            if (missingDisplays.Any() &&
                await NotifyFatalRecoveryFailureIfDevicesDidNotEnumerate(missingDisplays,
                    "Display endpoint(s) did not enumerate after reset."))
            {
                return CloudHubDevicePreparationStatus.FailedAlreadyNotified;
            }

            // Ready needs IO connected and every display either replied or connected; e.g. IO
            // connected, display one replied, display two enumerated but silent gives Failed
            // without any notification.
            return ioDevice.IsConnected && displayDevices.All(device =>
                respondingDisplays.Contains(device.Device) || device.IsConnected)
                ? CloudHubDevicePreparationStatus.Ready
                : CloudHubDevicePreparationStatus.Failed;
        }

        /// <summary>
        /// Check Usb Child Devices
        /// </summary>
        /// <param name="usbDevices"></param>
        /// <param name="device"></param>
        /// <returns></returns>
        private static bool UsbDeviceIdListContainsDevice(IEnumerable<string> usbDevices, ICloudHubDevice device)
        {
            return UsbDeviceIdListContainsVidPid(usbDevices, device.VendorId, device.ProductId);
        }

        /// <summary>
        /// Both tags are searched anywhere in each ID string, ignoring case, and in any order;
        /// vendor 0x1A2B formats as "VID_1a2b" and product 0xC3 as "PID_00c3", which match an ID
        /// containing "VID_1A2B&amp;PID_00C3". Null or empty IDs are skipped, and an empty list
        /// gives false.
        /// </summary>
        private static bool UsbDeviceIdListContainsVidPid(IEnumerable<string> usbDevices, int vendorId, int productId)
        {
            return usbDevices.Any(s => !string.IsNullOrEmpty(s) &&
                                       s.IndexOf($"VID_{vendorId:x4}", StringComparison.InvariantCultureIgnoreCase) >=
                                       0 && //device group
                                       s.IndexOf($"PID_{productId:x4}", StringComparison.InvariantCultureIgnoreCase) >=
                                       0); //pid of device
        }

        /// <summary>
        /// Checks for the fixed vendor/product pair that the fatal-recovery check below treats as
        /// the owner hub still being attached.
        /// </summary>
        private static bool UsbDeviceIdListContainsCloudHubOwnerHub(IEnumerable<string> usbDevices)
        {
            return UsbDeviceIdListContainsVidPid(usbDevices, 0x2C82, 0x0301);
        }

        /// <summary>
        /// Returns true only after raising the fatal notification: a fresh USB read must show the
        /// owner hub or at least one endpoint, and at least one expected device must be absent. It
        /// returns false when nothing of the hub is listed or when every expected device is listed
        /// but silent.
        /// </summary>
        private async Task<bool> NotifyFatalRecoveryFailureIfDevicesDidNotEnumerate(
            IReadOnlyCollection<CloudHubLocalDeviceBase> expectedDevices,
            string reason)
        {
            var usbDevices = await TaskFactory.StartNew(() => UsbChildDeviceChecker.GetUsbDeviceIds());
            var ownerHubPresent = UsbDeviceIdListContainsCloudHubOwnerHub(usbDevices);
            var anyChildPresent = Devices.OfType<CloudHubLocalDeviceBase>()
                .Any(device => UsbDeviceIdListContainsDevice(usbDevices, device));

            if (!ownerHubPresent && !anyChildPresent)
            {
                return false;
            }

            var missingExpectedDevices = expectedDevices
                .Where(device => !UsbDeviceIdListContainsDevice(usbDevices, device))
                .ToArray();
            if (!missingExpectedDevices.Any())
            {
                return false;
            }

            // Missing devices are named through FormatFirmwareComponentName, so the log line and
            // the notification text use the same names.
            var missingNames = string.Join(", ", missingExpectedDevices.Select(device =>
                FormatFirmwareComponentName(device.Device)));
            _logService.Error(
                "CloudHub fatal recovery: required endpoint(s) did not enumerate. " +
                $"Devices={missingNames}, ownerHubPresent={ownerHubPresent}, " +
                $"anyCloudHubEndpointPresent={anyChildPresent}. Reason={reason}");
            NotifyCloudHubFatalRecoveryFailure($"{reason} Missing endpoint(s): {missingNames}.");
            return true;
        }

        /// <summary>
        /// Returns null when the device is not in Devices or is not a local device; callers test
        /// for null before use.
        /// </summary>
        private CloudHubLocalDeviceBase GetLocalDevice(VirtualDevice device)
        {
            return Devices.FirstOrDefault(d => d.Device == device) as CloudHubLocalDeviceBase;
        }

        /// <summary>
        /// Polls the USB ID list every DisplayRecoveryPollDelay (500 ms) until the device appears,
        /// the timeout passes or the caller cancels, and returns the last list read. If the
        /// caller's token is already cancelled the loop never runs and an empty list comes back,
        /// which callers read as the device being absent.
        /// </summary>
        private async Task<List<string>> WaitForUsbDevice(CloudHubLocalDeviceBase device, TimeSpan timeout,
            CancellationTokenSource cancellationTokenSource)
        {
            using var localCancellationTokenSource = new CancellationTokenSource();
            localCancellationTokenSource.CancelAfter(timeout);

            // The linked token ends the delay on either the local timeout or the caller's
            // cancellation; the OperationCanceledException from Delay just ends the loop.
            using var combinedCancellationToken =
                CancellationTokenSource.CreateLinkedTokenSource(localCancellationTokenSource.Token,
                    cancellationTokenSource.Token);

            var usbDevices = new List<string>();
            while (!localCancellationTokenSource.IsCancellationRequested && !cancellationTokenSource.IsCancellationRequested)
            {
                usbDevices = await TaskFactory.StartNew(() => UsbChildDeviceChecker.GetUsbDeviceIds());
                if (UsbDeviceIdListContainsDevice(usbDevices, device))
                {
                    break;
                }

                try
                {
                    await TaskFactory.Delay(DisplayRecoveryPollDelay, combinedCancellationToken.Token);
                }
                catch (OperationCanceledException)
                {
                    break;
                }
            }

            return usbDevices;
        }

        /// <summary>
        /// Queries every given display at once, each with its own 15 s budget, so the total wait is
        /// about that of the slowest display rather than the sum.
        /// </summary>
        private async Task<HashSet<VirtualDevice>> ReadDisplayFirmwareSignals(
            IEnumerable<CloudHubLocalDeviceBase> displayDevices,
            CancellationTokenSource cancellationTokenSource)
        {
            var readTasks = displayDevices
                .Select(async device =>
                {
                    var displayDevice = device.Device;
                    var version = await OpenDeviceAndReadFirmwareSignal(device, DisplayRecoverySignalTimeout,
                        cancellationTokenSource);
                    return (Device: displayDevice, Version: version);
                })
                .ToArray();

            // Results are read only after WhenAll has finished, so the .Result calls below do not
            // block.
            await Task.WhenAll(readTasks);
            // A display that answered with the bootloader sentinel is recorded in
            // _devicesInBootloaderMode, which later lets RebootToBootloader skip its reboot
            // command.
            foreach (var task in readTasks.Where(task => task.Result.Version == BootloaderVersionSentinel))
            {
                _devicesInBootloaderMode.Add(task.Result.Device);
            }

            // Devices with any non-empty reply are returned, bootloader replies included; a null
            // reply (timeout or cancel) or an empty one leaves the device out.
            return new HashSet<VirtualDevice>(readTasks
                .Where(task => !string.IsNullOrEmpty(task.Result.Version))
                .Select(task => task.Result.Device));
        }

        /// <summary>
        /// Opens the device when needed and asks for its firmware version until a non-empty reply
        /// arrives or the timeout or caller token ends the loop, pausing 500 ms between passes.
        /// Returns the reply, possibly the bootloader sentinel, or null when time runs out.
        /// </summary>
        private async Task<string> OpenDeviceAndReadFirmwareSignal(
            CloudHubLocalDeviceBase device,
            TimeSpan timeout,
            CancellationTokenSource cancellationTokenSource,
            RegistrationInfoUsbPacket? packet = null)
        {
            // The caller's packet is reused on every attempt; without one, a command-interface
            // firmware-version request is built.
            var requestPacket = packet ?? new RegistrationInfoUsbPacket(DeviceComponent.COMPONENT_COMMAND_INTERFACE,
                RegistrationInfoTypes.FirmwareVersion);
            using var localCancellationTokenSource = new CancellationTokenSource();
            localCancellationTokenSource.CancelAfter(timeout);

            using var combinedCancellationToken =
                CancellationTokenSource.CreateLinkedTokenSource(localCancellationTokenSource.Token,
                    cancellationTokenSource.Token);

            while (!localCancellationTokenSource.IsCancellationRequested && !cancellationTokenSource.IsCancellationRequested)
            {
                if (!device.IsConnected)
                {
                    await device.OpenAsync(combinedCancellationToken);
                }

                if (device.IsConnected)
                {
                    var firmwareVersion = await GetFirmwareVersionOfDevice(device, requestPacket,
                        combinedCancellationToken);
                    if (!string.IsNullOrEmpty(firmwareVersion))
                    {
                        return firmwareVersion;
                    }

                    _logService.Info($"CloudHub {device.Device} opened but did not return firmware version or bootloader response.");
                    // A device that opened but stayed silent is closed so the next pass reopens it
                    // instead of querying the same handle again.
                    device.Close();
                }

                // The pause is skipped once either token has fired, so the loop exits without an
                // extra 500 ms wait.
                if (!localCancellationTokenSource.IsCancellationRequested && !cancellationTokenSource.IsCancellationRequested)
                {
                    try
                    {
                        await TaskFactory.Delay(DisplayRecoveryPollDelay, combinedCancellationToken.Token);
                    }
                    catch (OperationCanceledException)
                    {
                        break;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// DisplayOne gets displayOneCommand and any other device gets displayTwoCommand; in every
        /// case the command is sent to the IO endpoint as a command-interface registration packet.
        /// </summary>
        private void SendIoDisplayCommand(VirtualDevice displayDevice,
            RegistrationCommandCodes displayOneCommand, RegistrationCommandCodes displayTwoCommand, string reason)
        {
            var command = displayDevice == VirtualDevice.DisplayOne ? displayOneCommand : displayTwoCommand;
            _logService.Info($"CloudHub partial recovery: sending IO command {command} to {displayDevice}. Reason={reason}.");
            var packet = new RegistrationUsbPacket(DeviceComponent.COMPONENT_COMMAND_INTERFACE, command);
            SendRegistrationPacketToIoDevice(packet);
        }

        #endregion Abstract Function

        /// <summary>
        /// Collects every local endpoint and sorts displays ahead of IO (a stable sort, so display
        /// one stays first), which starts IO's reboot task last; the devices still go through the
        /// write phase concurrently. Notifications are shown and failures reported.
        /// </summary>
        public override async Task<bool> Upgrade(CancellationTokenSource cancellationTokenSource)
        {
            var upgradeDevices = Devices
                .OfType<CloudHubLocalDeviceBase>()
                .OrderBy(d => d.Device == VirtualDevice.IO ? 1 : 0) // CPU last
                .ToArray();

            return await UpgradeDevices(cancellationTokenSource, upgradeDevices, true, true);
        }

        /// <summary>
        /// Runs one full update over the given devices. Devices connected or in bootloader are
        /// flashed and rebooted to their application; the rest are deferred and, if that reboot
        /// succeeded, reset through IO and flashed in a second pass. Returns true only when both
        /// passes succeed.
        /// </summary>
        private async Task<bool> UpgradeDevices(CancellationTokenSource cancellationTokenSource,
            IReadOnlyCollection<CloudHubLocalDeviceBase> targetDevices,
            bool showNotifications,
            bool reportFailure)
        {
            // A second update started while one is running returns false at once, without
            // reporting failure or touching the tracker or any per-device state.
            if (_cloudhubUpgradeTracker.Upgrading)
            {
                return false;
            }

            // A null or empty target list reports failure, when asked, before any flag or state is
            // changed.
            if (targetDevices == null || targetDevices.Count == 0)
            {
                _logService.Error("CloudHub upgrade failed because no target devices were provided.");
                if (reportFailure)
                {
                    ReportFirmwareUpgradeFailure();
                }

                return false;
            }

            // Every current notification item is removed before the persistent "updating" warning
            // is published.
            if (showNotifications)
            {
                foreach (var notificationItem in _notificationService.NotificationItemList)
                {
                    notificationItem.RemoveItem();
                }

                _notificationService.Publish(
                    "CloudHub is updating in the background.  Your CloudHub audio devices are unavailable during this time. Do not unplug.",
                    NotificationLevel.Warning,
                    true,
                    false,
                    false);
            }

            // From here the tracker shows upgrading and IgnoreDeviceChange is set; the finally
            // block below resets Upgrading and IgnoreDeviceChange whatever happens.
            _cloudhubUpgradeTracker.UpdateCloudHubDisplay(FirmwareStatus.Upgrading, this);
            _cloudhubUpgradeTracker.Upgrading = true;
            IgnoreDeviceChange = true;

            var completed = false;

            try
            {
                // The pending set is emptied under its lock before InitializeFirmwareUpgradeDevice
                // refills it with this run's targets, so entries from an earlier run cannot hold
                // up WaitForAllCriticalStartsBeforeNormalWrites.
                lock (_firmwareUpgradeStateLock)
                {
                    _criticalStartPendingDevices.Clear();
                }

                if (targetDevices.Any(device => device == null))
                {
                    _logService.Error("CloudHub upgrade failed because a required local device was missing.");
                    if (reportFailure)
                    {
                        ReportFirmwareUpgradeFailure();
                    }

                    return false;
                }

                // Split by readiness: a device neither connected nor in _devicesInBootloaderMode
                // is deferred. With Upgrade's order, IO and display one connected and display two
                // unplugged give upgrade [display one, IO] and missing [display two].
                var missingTargetDevices = targetDevices
                    .Where(device => device != null && !device.IsConnected && !_devicesInBootloaderMode.Contains(device.Device))
                    .ToArray();
                var upgradeTargetDevices = targetDevices
                    .Where(device => device != null && (device.IsConnected || _devicesInBootloaderMode.Contains(device.Device)))
                    .ToArray();

                foreach (var missingTargetDevice in missingTargetDevices)
                {
                    _logService.Error(
                        $"CloudHub firmware upgrade will continue without {missingTargetDevice.Device} because it did not enumerate before the update started.");
                }

                if (upgradeTargetDevices.Length == 0)
                {
                    _logService.Error("CloudHub upgrade failed because no target devices were connected or in bootloader mode.");
                    if (reportFailure)
                    {
                        ReportFirmwareUpgradeFailure();
                    }

                    return false;
                }

                // The write phase returns only after every device's whole erase-and-write run has
                // settled, so false means at least one device failed, timed out or was cancelled.
                if (!await RunFirmwareWritePhase(upgradeTargetDevices, cancellationTokenSource, reportFailure))
                {
                    if (reportFailure)
                    {
                        ReportFirmwareUpgradeFailure();
                    }

                    return false;
                }

                // The tracker switches to its rebooting display before the application reboot
                // starts.
                _cloudhubUpgradeTracker.UpdateIsRebooting();
                // Each device gets the execute-app command and must come back with a normal
                // firmware version for this result to be true.
                var rebootToAppResult = await RebootFirmwareTargetsToApp(upgradeTargetDevices, cancellationTokenSource);

                // Recovery starts as "nothing to recover": with no missing targets the recovery
                // result is true and the second pass is skipped entirely.
                var recoveredMissingTargets = Array.Empty<CloudHubLocalDeviceBase>();
                var missingTargetRecoveryResult = !missingTargetDevices.Any();
                var missingTargetRecoveryAttempted = false;
                // Deferred displays are only tried after the first pass rebooted to the
                // application, since RecoverMissingDisplayTargetsAfterIoUpgrade sends its resets
                // through a connected IO.
                if (rebootToAppResult && missingTargetDevices.Any())
                {
                    missingTargetRecoveryAttempted = true;
                    recoveredMissingTargets =
                        await RecoverMissingDisplayTargetsAfterIoUpgrade(missingTargetDevices, cancellationTokenSource);
                    // Recovery counts as complete only if every missing target came back; e.g. two
                    // missing and one recovered gives false even if the recovered one then
                    // flashes.
                    missingTargetRecoveryResult = recoveredMissingTargets.Length == missingTargetDevices.Length;

                    if (recoveredMissingTargets.Any())
                    {
                        // Recovered displays go through InitializeFirmwareUpgradeDevice again, so
                        // their deadlines start from this second pass rather than from the first.
                        if (await RunFirmwareWritePhase(recoveredMissingTargets, cancellationTokenSource, reportFailure))
                        {
                            _cloudhubUpgradeTracker.UpdateIsRebooting();
                            missingTargetRecoveryResult = missingTargetRecoveryResult &&
                                                         await RebootFirmwareTargetsToApp(
                                                             recoveredMissingTargets,
                                                             cancellationTokenSource);
                        }
                        else
                        {
                            missingTargetRecoveryResult = false;
                        }
                    }
                }
                
                completed = rebootToAppResult && missingTargetRecoveryResult;

                if (completed)
                {
                    // The success log lists first-pass and recovered devices together.
                    var resultLog = "CloudHub Update Result: " + string.Join(", ",
                        upgradeTargetDevices.Concat(recoveredMissingTargets).Select(device =>
                            $"{device.Device}=true"));
                    _logService.Info(resultLog);
                    if (showNotifications)
                    {
                        _notificationService.Publish(
                            "CloudHub update complete.",
                            NotificationLevel.Success,
                            true,
                            false,
                            false);
                    }

                    _cloudhubUpgradeTracker.UpdateCloudHubDisplay(FirmwareStatus.Upgraded, this);

                    // When notifications are shown, the method holds for 4 s after the success
                    // message before the finally block clears the Upgrading flag.
                    if (showNotifications)
                        await TaskFactory.Delay(TimeSpan.FromSeconds(4));
                }
                else
                {
                    // completed= in this log carries only the first-pass reboot result; the
                    // missing and recovered lists account for the rest.
                    _logService.Warn(
                        $"CloudHub Update Result: completed={rebootToAppResult}, " +
                        $"missingTargetDevices=[{string.Join(", ", missingTargetDevices.Select(device => device.Device))}], " +
                        $"recoveredMissingTargetDevices=[{string.Join(", ", recoveredMissingTargets.Select(device => device.Device))}]");
                    if (reportFailure)
                    {
                        // A partial recovery gets the specific fatal-recovery notification; every
                        // other failure gets the generic failure report.
                        if (missingTargetRecoveryAttempted &&
                            recoveredMissingTargets.Length < missingTargetDevices.Length)
                        {
                            NotifyCloudHubFatalRecoveryFailure("CloudHub display endpoint did not enumerate after " +
                                                               "IO recovery reset.");
                        }
                        else
                        {
                            ReportFirmwareUpgradeFailure();
                        }
                    }
                    else
                    {
                        // Without failure reporting, the tracker still shows UpgradeFailed, but no
                        // power-cycle mark is made, and a warning is published only when
                        // notifications are enabled.
                        _cloudhubUpgradeTracker.UpdateCloudHubDisplay(FirmwareStatus.UpgradeFailed, this);
                        if (showNotifications)
                        {
                            _notificationService.Publish(
                                "CloudHub failed to reboot after update.",
                                NotificationLevel.Warning,
                                false,
                                false,
                                false);
                        }
                    }
                }

            }
            catch (Exception exc)
            {
                // Any exception counts as a failed update; the finally block still clears the
                // flags and all per-device state.
                completed = false;
                _logService.Error(exc, "Exception during Firmware Update");
                if (reportFailure)
                {
                    ReportFirmwareUpgradeFailure();
                }
            }
            finally
            {
                // CleanupFirmwareUpgradeState disposes the write semaphores and empties the
                // per-device collections, so the next update starts with no leftover tasks or
                // counters.
                _cloudhubUpgradeTracker.Upgrading = false;
                IgnoreDeviceChange = false;
                CleanupFirmwareUpgradeState();
            }

            return completed;
        }

        /// <summary>
        /// Shows UpgradeFailed, marks that the hub needs a power cycle and publishes the shared
        /// failure message; in this class it is called only when reportFailure is true.
        /// </summary>
        private void ReportFirmwareUpgradeFailure()
        {
            _cloudhubUpgradeTracker.UpdateCloudHubDisplay(FirmwareStatus.UpgradeFailed, this);
            MarkCloudHubRequiresPowerCycle();
            _notificationService.Publish(
                CloudHubFirmwareUpgradeFailureMessage,
                NotificationLevel.Error,
                true,
                true,
                false);
        }

        /// <summary>
        /// Prepares one device before its bootloader reboot. It resets the response event, creates
        /// fresh upgrade and critical-start completion sources, and creates a new state whose
        /// StartedUtc anchors the 60 s connect and 180 s absolute deadlines. It also adds the
        /// device to the critical-start pending set. A null device fails the run.
        /// </summary>
        private bool InitializeFirmwareUpgradeDevice(CloudHubLocalDeviceBase device, bool reportFailure)
        {
            if (device == null)
            {
                _logService.Error("CloudHub upgrade failed because a required local device was missing.");
                if (reportFailure)
                {
                    ReportFirmwareUpgradeFailure();
                }

                return false;
            }

            // The response event is created only the first time and kept across runs; each run
            // resets it to unsignalled.
            if (!_firmwareResponseEvent.ContainsKey(device.Device) ||
                _firmwareResponseEvent[device.Device] == null)
            {
                _firmwareResponseEvent[device.Device] = new ManualResetEventSlim(false);
            }

            _firmwareResponseEvent[device.Device].Reset();
            _upgradeTcs[device.Device] = new TaskCompletionSource<bool>();
            _upgradeStates[device.Device] = new FirmwareUpgradeDeviceState(device.Device);
            _criticalStartCompleted[device.Device] = new TaskCompletionSource<bool>();
            lock (_firmwareUpgradeStateLock)
            {
                _criticalStartPendingDevices.Add(device.Device);
            }

            return true;
        }

        /// <summary>
        /// Every device is initialized before any reboot starts, so the pending set already lists
        /// all targets when the first critical start ends. The reboots then run concurrently, and
        /// the phase is true only if every device's task returned true.
        /// </summary>
        private async Task<bool> RunFirmwareWritePhase(
            IReadOnlyCollection<CloudHubLocalDeviceBase> targetDevices,
            CancellationTokenSource cancellationTokenSource,
            bool reportFailure)
        {
            foreach (var device in targetDevices)
            {
                // A null device stops the phase with false before any device is rebooted.
                if (!InitializeFirmwareUpgradeDevice(device, reportFailure))
                {
                    return false;
                }
            }

            //first Reboot device to bootloader, concurrently
            var rebootToBootloaderTasks = targetDevices
                .Select(device => RebootToBootloader(device, cancellationTokenSource))
                .ToArray();

            // Each RebootToBootloader awaits its device's whole erase-and-write run, so after
            // WhenAll the .Result reads below do not block.
            await TaskFactory.WhenAll(rebootToBootloaderTasks.Cast<Task>().ToArray());
            return rebootToBootloaderTasks.All(task => task.Result);
        }

        /// <summary>
        /// Reboots all given devices to their application concurrently; true only if each reboot
        /// came back with a normal firmware version.
        /// </summary>
        private async Task<bool> RebootFirmwareTargetsToApp(
            IReadOnlyCollection<CloudHubLocalDeviceBase> targetDevices,
            CancellationTokenSource cancellationTokenSource)
        {
            //then reboot concurrently
            var rebootToAppTasks = targetDevices
                .Select(device => RebootToApp(device, cancellationTokenSource))
                .ToArray();

            await TaskFactory.WhenAll(rebootToAppTasks.Cast<Task>().ToArray());
            return rebootToAppTasks.All(task => task.Result);
        }

        /// <summary>
        /// Resets deferred display targets through IO once IO is back in its application and
        /// returns those that answered afterwards. IO in the missing list is ignored. An empty
        /// array comes back when there is nothing to do, when IO is absent or disconnected, or on
        /// cancellation.
        /// </summary>
        private async Task<CloudHubLocalDeviceBase[]> RecoverMissingDisplayTargetsAfterIoUpgrade(
            IReadOnlyCollection<CloudHubLocalDeviceBase> missingTargetDevices,
            CancellationTokenSource cancellationTokenSource)
        {
            var missingDisplayDevices = missingTargetDevices
                .Where(device => device.Device != VirtualDevice.IO)
                .ToArray();
            if (!missingDisplayDevices.Any())
            {
                return Array.Empty<CloudHubLocalDeviceBase>();
            }

            var ioDevice = GetLocalDevice(VirtualDevice.IO);
            if (ioDevice == null || !ioDevice.IsConnected)
            {
                _logService.Warn("CloudHub post-IO display recovery cannot run because IO is not connected in " +
                                 "app mode.");
                return Array.Empty<CloudHubLocalDeviceBase>();
            }

            _logService.Warn("CloudHub post-IO display recovery: resetting missing display device(s): " +
                             $"{string.Join(", ", missingDisplayDevices.Select(device => device.Device))}.");

            // Same clear-BOOT0, 250 ms pause, reset sequence as the preflight recovery, run once,
            // with cancellation checked before each command.
            foreach (var device in missingDisplayDevices)
            {
                if (cancellationTokenSource.IsCancellationRequested)
                {
                    return Array.Empty<CloudHubLocalDeviceBase>();
                }

                SendIoDisplayCommand(device.Device, RegistrationCommandCodes.ClearBootModeLcdCpu1,
                    RegistrationCommandCodes.ClearBootModeLcdCpu2, "clear display BOOT0 after IO firmware recovery");
            }

            await TaskFactory.Delay(DisplayRecoveryCommandDelay);

            foreach (var device in missingDisplayDevices)
            {
                if (cancellationTokenSource.IsCancellationRequested)
                {
                    return Array.Empty<CloudHubLocalDeviceBase>();
                }

                SendIoDisplayCommand(device.Device, RegistrationCommandCodes.ResetLcdCpu1,
                    RegistrationCommandCodes.ResetLcdCpu2, "reset display CPU after IO firmware recovery");
            }

            // Each reset display gets up to 15 s to answer. A bootloader reply counts as recovered
            // and adds the display to _devicesInBootloaderMode, so the second write pass does not
            // send it a reboot command.
            var respondingDisplays = await ReadDisplayFirmwareSignals(missingDisplayDevices, cancellationTokenSource);
            var recoveredDisplays = missingDisplayDevices
                .Where(device => respondingDisplays.Contains(device.Device))
                .ToArray();
            _logService.Info("CloudHub post-IO display recovery result: recovered=" +
                             $"[{string.Join(", ", recoveredDisplays.Select(device => device.Device))}], " +
                             "stillMissing=" +
                             $"[{string.Join(", ", missingDisplayDevices.Except(recoveredDisplays).Select(device => device.Device))}].");

            return recoveredDisplays;
        }

        /// <summary>
        /// IO takes the main command code in a RegistrationUsbPacket sent by the IO path; any other
        /// device takes the display variant in a RegistrationUsbPacketLcd sent to that device
        /// itself.
        /// </summary>
        public override void SendArbitraryCommand(ICloudHubDevice targetDevice,
            RegistrationCommandCodes command, RegistrationCommandCodesLcd lcdCommand)
        {
            switch (targetDevice.Device)
            {
                case VirtualDevice.IO:
                {
                    var packet = new RegistrationUsbPacket(DeviceComponent.COMPONENT_COMMAND_INTERFACE, command);
                    SendRegistrationPacketToIoDevice(packet);
                    break;
                }
                default:
                {
                    var packet = new RegistrationUsbPacketLcd(DeviceComponent.COMPONENT_COMMAND_INTERFACE, lcdCommand);
                    SendRegistrationPacketToLcdDevice(packet, targetDevice);
                    break;
                }
            }
        }

        /// <summary>
        /// Puts one device into bootloader mode, runs the connect handshake, then waits for the
        /// rest of its update and returns that device's final result.
        /// </summary>
        private async Task<bool> RebootToBootloader(CloudHubLocalDeviceBase targetDevice, CancellationTokenSource cancellationTokenSource)
        {
            if (cancellationTokenSource.IsCancellationRequested)
            {
                return false;
            }

            try
            {
                if (targetDevice == null)
                {
                    return false; //device invalid or disconnected
                }

                // Uses the task and state that InitializeFirmwareUpgradeDevice created for this
                // device.
                var upgradeTask = _upgradeTcs[targetDevice.Device].Task;
                var state = GetUpgradeState(targetDevice.Device);

                // A disconnected device is not an error here; the connect loop below keeps
                // reopening it until the 60 s connect deadline.
                if (!targetDevice.IsConnected)
                {
                    _logService.Info($"CloudHub device {targetDevice.Device} was not connected when firmware " +
                                     "update started. Will retry bootloader connection.");
                }

                // Devices found in bootloader during preflight or recovery are not sent the reboot
                // command and go straight to the connect loop.
                if (_devicesInBootloaderMode.Contains(targetDevice.Device))
                {
                    //already in bootloader
                    _logService.Info(
                        $"CloudHub device {targetDevice.Device} is already in bootloader mode, skipping reboot command.");
                }
                else
                {
                    // first reboot device to bootloader
                    var packet = new RegistrationPageUsbPacket(true);
                    // The page packet is written raw first; the reboot command then goes through
                    // SendArbitraryCommand, which sends IO's reboot through the IO path and a
                    // display's reboot to that display.
                    targetDevice.SendToDevice(packet.ToBytes().ToArray());

                    _logService.Debug(
                        $"Rebooting CloudHub into boot loader mode, device is {targetDevice.Device}");

                    SendArbitraryCommand(targetDevice, RegistrationCommandCodes.RebootToBootloader,
                        RegistrationCommandCodesLcd.RebootToBoot);
                }

                if (cancellationTokenSource.IsCancellationRequested)
                {
                    return false;
                }

                _logService.Debug(
                    $"After reboot of CloudHub into boot loader mode, device is {targetDevice.Device}");

                //set upgrade function
                targetDevice.SetUpgradeAwaiter(new Action<ICloudHubDevice, DataReceivedUsbPacket>((dev, resp) =>
                {
                    OnFirmwareUpgradePacketReceived(dev, resp, cancellationTokenSource);
                }));

                // Runs until the packet handler marks the bootloader connected or the upgrade task
                // is settled elsewhere, with about 1.5 s between attempts. It fails the device on
                // cancellation or at BootloaderConnectDeadlineUtc, 60 s after initialization.
                while (!state.BootloaderConnected && !upgradeTask.IsCompleted)
                {
                    //send connect command every 1.5s until connected
                    if (cancellationTokenSource.IsCancellationRequested)
                    {
                        TryCompleteDeviceUpgrade(targetDevice.Device, false,
                            "Firmware update was cancelled before bootloader connection completed.");
                        break;
                    }

                    if (DateTime.UtcNow >= state.BootloaderConnectDeadlineUtc)
                    {
                        TryCompleteDeviceUpgrade(targetDevice.Device, false,
                            $"Timed out waiting for bootloader connection response from {targetDevice.Device}.");
                        break;
                    }

                    // Each attempt holds the critical-start semaphore, so a close, reopen and
                    // connect never overlap another device's erase-and-seed window; the flag makes
                    // finally release only a slot that was taken.
                    var acquiredQuietBootloaderWindow = false;
                    try
                    {
                        // Wait(0) tries without blocking so the log shows when an attempt is held
                        // back. The fallback waits asynchronously on the run's token; a
                        // cancellation there throws into the outer catch, which fails this device
                        // and aborts the others.
                        if (!_firmwareCriticalStartSemaphore.Wait(0))
                        {
                            _logService.Info(
                                $"CloudHub bootloader connect for {targetDevice.Device} waiting for active " +
                                "critical firmware seed window to finish.");
                            await _firmwareCriticalStartSemaphore.WaitAsync(cancellationTokenSource.Token);
                            _logService.Info(
                                $"CloudHub bootloader connect for {targetDevice.Device} resumed after " +
                                "critical firmware seed window.");
                        }

                        acquiredQuietBootloaderWindow = true;

                        // The task may have been settled while this attempt waited for the
                        // semaphore, for example by an abort from another device.
                        if (upgradeTask.IsCompleted)
                        {
                            break;
                        }

                        //before sending connect command, close and re-open the device
                        targetDevice.Close();

                        // The device is reopened without a token, and the response handler is
                        // installed again afterwards so replies to this attempt's connect command
                        // reach OnFirmwareUpgradePacketReceived.
                        await targetDevice.OpenAsync(null);
                        //set the bootloader function after connection again
                        targetDevice.SetUpgradeAwaiter(new Action<ICloudHubDevice, DataReceivedUsbPacket>(
                            (dev, resp) =>
                            {
                                OnFirmwareUpgradePacketReceived(dev, resp, cancellationTokenSource);
                                return;
                            }));

                        //response has code 1 on device Data[2] , with status of success/failure
                        var connectCommand = new BootloaderUsbPacket
                        {
                            Header = 13,
                            BootloaderData = new BtldrData
                            {
                                bcmd = (byte)BtldrCmd.BTLDR_CMD_CONNECT,
                                dir = 0,
                                status = 0
                            }
                        };
                        // Sent directly rather than queued, with a failed send logged only at
                        // debug level while the bootloader is still enumerating; a failed send
                        // records no activity.
                        if (!TrySendFirmwareBootloaderPacket(targetDevice, connectCommand, "bootloader connect", false, false))
                        {
                            _logService.Info($"CloudHub bootloader connect for {targetDevice.Device} could not send yet; " +
                                             "waiting for bootloader HID enumeration.");
                        }
                        else
                        {
                            state.MarkActivity("bootloader connect command sent");
                        }
                    }
                    finally
                    {
                        if (acquiredQuietBootloaderWindow)
                        {
                            _firmwareCriticalStartSemaphore.Release();
                        }
                    }

                    // Waits about 1.5 s, or less if the upgrade task settles first.
                    await WaitForBootloaderConnectRetryDelay(targetDevice.Device);
                }

                _logService.Debug(
                    $"After sending connect command to CloudHub, device is {targetDevice.Device}");

                // After connect, the rest of the update runs from packet callbacks and background
                // tasks; this waits for that outcome under the progress and absolute timeouts.
                return await WaitForFirmwareUpgradeCompletion(targetDevice, cancellationTokenSource);
            }
            catch (Exception ex)
            {
                // Any exception, including a cancelled semaphore wait, settles this device as
                // failed and aborts the other active devices.
                _logService.Error(ex,
                    $"Error rebooting CloudHub into boot loader mode during upgrade, device is {targetDevice.Device}");
                if (targetDevice != null)
                {
                    TryCompleteDeviceUpgrade(targetDevice.Device, false,
                        $"Exception while rebooting to bootloader: {ex.Message}", true);
                }

                return false;
            }
        }

        /// <summary>
        /// Returns the device's state, creating and storing a new one when none exists; a new state
        /// starts its deadlines from now.
        /// </summary>
        private FirmwareUpgradeDeviceState GetUpgradeState(VirtualDevice device)
        {
            if (!_upgradeStates.TryGetValue(device, out var state))
            {
                state = new FirmwareUpgradeDeviceState(device);
                _upgradeStates[device] = state;
            }

            return state;
        }

        private void MarkFirmwareActivity(ICloudHubDevice targetDevice, string phase)
        {
            GetUpgradeState(targetDevice.Device).MarkActivity(phase);
        }

        private void MarkBootloaderConnected(ICloudHubDevice targetDevice, string phase)
        {
            GetUpgradeState(targetDevice.Device).MarkBootloaderConnected(phase);
        }

        /// <summary>
        /// True only while the device has an upgrade task that is not yet settled; after cleanup
        /// empties the dictionary it is false for every device.
        /// </summary>
        private bool FirmwareUpgradeIsActive(VirtualDevice device)
        {
            return _upgradeTcs.TryGetValue(device, out var tcs) && !tcs.Task.IsCompleted;
        }

        /// <summary>
        /// Sends one bootloader packet under _firmwareBootloaderSendLock, which serializes sends
        /// across all devices and lets the peer-abort path exclude them. Returns false without
        /// sending on a null device, a local device on WinUsbBulk transport, a failed send or an
        /// exception. queueWrite selects QueueToDevice over TrySendToDevice.
        /// </summary>
        private bool TrySendFirmwareBootloaderPacket(
            ICloudHubDevice targetDevice,
            BootloaderUsbPacket packet,
            string reason,
            bool queueWrite = false,
            bool logSendFailureAsError = true)
        {
            try
            {
                if (targetDevice == null)
                {
                    _logService.Error($"CloudHub firmware bootloader send failed because target device is missing. Reason={reason}");
                    return false;
                }

                lock (_firmwareBootloaderSendLock)
                {
                    var buff = packet.ToBytes().ToArray();
                    // Non-local devices use SendToDevice, which gives no result, so for them the
                    // send counts as done unless it throws.
                    if (targetDevice is CloudHubLocalDeviceBase localTargetDevice)
                    {
                        if (localTargetDevice.ActiveTransportKind == UsbTransportKind.WinUsbBulk)
                        {
                            _logService.Debug(
                                "CloudHub firmware bootloader send skipped because active transport is bulk. " +
                                $"Device={targetDevice.Device}, command={(BtldrCmd)packet.BootloaderData.bcmd}, " +
                                $"reason={reason}.");
                            return false;
                        }

                        var sent = queueWrite ? localTargetDevice.QueueToDevice(buff)
                            : localTargetDevice.TrySendToDevice(buff);
                        if (!sent)
                        {
                            var failureMessage = $"CloudHub firmware bootloader send failed. Device={targetDevice.Device}, " +
                                                 $"command={(BtldrCmd)packet.BootloaderData.bcmd}, reason={reason}.";
                            if (logSendFailureAsError)
                            {
                                _logService.Error(failureMessage);
                            }
                            else
                            {
                                _logService.Debug(failureMessage);
                            }

                            return false;
                        }
                    }
                    else
                    {
                        targetDevice.SendToDevice(buff);
                    }
                }

                _logService.Trace($"Cloudhub BootLoaderUsbPacket {(queueWrite ? "queued" : "sent")} to {targetDevice.Device}, " +
                             $"deviceType={targetDevice.GetType()}, command={(BtldrCmd)packet.BootloaderData.bcmd}, " +
                             $"reason={reason}.");
                return true;
            }
            catch (Exception exc)
            {
                _logService.Error(exc, $"CloudHub firmware bootloader send failed. Device={targetDevice?.Device}, " +
                               $"command={(BtldrCmd)packet.BootloaderData.bcmd}, reason={reason}.");
                return false;
            }
        }

        /// <summary>
        /// Turns acknowledged over total into a 0–100 value for the device's tracker field, capping
        /// acknowledgements at the total; e.g. 150 of 600 gives 25 and 605 of 600 gives 100. A
        /// total of zero or less leaves progress unchanged.
        /// </summary>
        private void UpdateFirmwareInstallProgress(
            ICloudHubDevice targetDevice,
            int acknowledgedPackets,
            int totalPackets)
        {
            if (totalPackets <= 0)
            {
                return;
            }

            var progress = (float)Math.Min(acknowledgedPackets, totalPackets) / totalPackets * 100.0f;
            switch (targetDevice.Device)
            {
                case VirtualDevice.IO:
                    _cloudhubUpgradeTracker.CpuInstallProgress = progress;
                    break;
                case VirtualDevice.DisplayOne:
                    _cloudhubUpgradeTracker.Lcd1InstallProgress = progress;
                    break;
                case VirtualDevice.DisplayTwo:
                    _cloudhubUpgradeTracker.Lcd2InstallProgress = progress;
                    break;
            }
        }

        /// <summary>
        /// Marks the switch from seed writes to normal streaming. Both counters start at the seed
        /// count, so with 2 seeds the first normal write raises sent to 3 and its acknowledgement
        /// raises acked to 3.
        /// </summary>
        private void MarkNormalFirmwareWritesStarted(ICloudHubDevice targetDevice, int acknowledgedSeedPackets)
        {
            lock (_firmwareUpgradeStateLock)
            {
                _normalFirmwareWritesStarted.Add(targetDevice.Device);
                _sentFirmwareWrites[targetDevice.Device] = acknowledgedSeedPackets;
                _acknowledgedFirmwareWrites[targetDevice.Device] = acknowledgedSeedPackets;
            }
        }

        private bool NormalFirmwareWritesStarted(VirtualDevice device)
        {
            lock (_firmwareUpgradeStateLock)
            {
                return _normalFirmwareWritesStarted.Contains(device);
            }
        }

        /// <summary>
        /// Counts a normal write as sent before it goes out, so an acknowledgement that arrives
        /// quickly already finds a write waiting for it.
        /// </summary>
        private void RecordFirmwareWriteSent(ICloudHubDevice targetDevice, int packetNumber, int totalPackets)
        {
            lock (_firmwareUpgradeStateLock)
            {
                _sentFirmwareWrites.TryGetValue(targetDevice.Device, out var sentPackets);
                sentPackets++;
                _sentFirmwareWrites[targetDevice.Device] = sentPackets;
            }

            MarkFirmwareActivity(targetDevice,
                $"firmware write packet {packetNumber}/{totalPackets} command sent");
        }

        /// <summary>
        /// Accepts an acknowledgement only while acked is below sent, so stray or repeated
        /// acknowledgements cannot free extra write slots; e.g. sent 5 and acked 5 is ignored and
        /// returns false. A counted one returns true, which lets the caller release one slot.
        /// </summary>
        private bool RecordFirmwareWriteAcknowledgement(ICloudHubDevice targetDevice, int totalPackets)
        {
            int acknowledgedPackets;
            lock (_firmwareUpgradeStateLock)
            {
                _acknowledgedFirmwareWrites.TryGetValue(targetDevice.Device, out acknowledgedPackets);
                _sentFirmwareWrites.TryGetValue(targetDevice.Device, out var sentPackets);
                if (acknowledgedPackets >= sentPackets)
                {
                    _logService.Debug(
                        $"Ignoring firmware write acknowledgement for {targetDevice.Device} because no normal write is awaiting acknowledgement. " +
                        $"Ack={acknowledgedPackets}, sent={sentPackets}, total={totalPackets}.");
                    return false;
                }

                acknowledgedPackets++;
                _acknowledgedFirmwareWrites[targetDevice.Device] = acknowledgedPackets;
            }

            MarkFirmwareActivity(targetDevice,
                $"firmware write acknowledged {acknowledgedPackets}/{totalPackets}");
            UpdateFirmwareInstallProgress(targetDevice, acknowledgedPackets, totalPackets);

            if (acknowledgedPackets > totalPackets)
            {
                _logService.Debug(
                    $"Ignoring extra firmware write acknowledgement for {targetDevice.Device}. " +
                    $"Ack={acknowledgedPackets}, total={totalPackets}.");
            }

            return true;
        }

        private int GetAcknowledgedFirmwareWriteCount(VirtualDevice device)
        {
            lock (_firmwareUpgradeStateLock)
            {
                return _acknowledgedFirmwareWrites.TryGetValue(device, out var acknowledgedPackets)
                    ? acknowledgedPackets
                    : 0;
            }
        }

        /// <summary>
        /// While a device still expects seed acknowledgements, each successful write
        /// acknowledgement reaching this point is taken as a seed ack: the counter drops and one
        /// slot is released. On the last one (e.g. 2, 1, 0) the window ends, erase may be marked
        /// done, and install is attempted. False means no seed ack was expected.
        /// </summary>
        private bool TryHandleCriticalStartWriteAcknowledgement(
            ICloudHubDevice targetDevice,
            SemaphoreSlim semaphore,
            CancellationTokenSource cancellationTokenSource)
        {
            int remaining;
            lock (_firmwareUpgradeStateLock)
            {
                if (!_criticalStartWriteAcksRemaining.TryGetValue(targetDevice.Device, out remaining) || remaining <= 0)
                {
                    return false;
                }

                remaining--;
                _criticalStartWriteAcksRemaining[targetDevice.Device] = remaining;
            }

            MarkFirmwareActivity(targetDevice,
                $"critical firmware seed write acknowledged; remaining={remaining}");
            _logService.Info(
                $"CloudHub critical firmware seed write acknowledged for {targetDevice.Device}. Remaining={remaining}.");

            // Each seed acknowledgement adds a slot to a semaphore that started at zero, so two
            // seeds leave MaxOutstandingWrites (2) slots ready for streaming.
            ReleaseOutstandingWriteSlot(targetDevice.Device, semaphore);

            if (remaining == 0)
            {
                // When the erase range is one sector, the critical start's single erase covers it,
                // so the seed acknowledgements (sent after that erase) are taken as erase
                // completion; the erase-reply path may mark it too, and the set keeps one entry.
                if (CriticalSeedAcknowledgementsImplyEraseCompleted(targetDevice.Device))
                {
                    MarkFirmwareEraseCompleted(targetDevice.Device,
                        "critical seed write acknowledgements received for single-sector firmware");
                }

                CompleteCriticalStartIsolation(targetDevice.Device,
                    "critical seed write acknowledgements received");
                // Install starts only if erase is also complete; otherwise the erase-completion
                // path starts it later, and _firmwareInstallStarted allows only one start.
                TryStartFirmwareInstall(targetDevice, cancellationTokenSource,
                    "critical seed write acknowledgements received");
            }

            return true;
        }

        private int GetCriticalStartWriteAcksRemaining(VirtualDevice device)
        {
            lock (_firmwareUpgradeStateLock)
            {
                return _criticalStartWriteAcksRemaining.TryGetValue(device, out var remaining)
                    ? remaining
                    : 0;
            }
        }

        /// <summary>
        /// Closes and reopens the device synchronously, then reinstalls the response handler, so a
        /// later seed resend goes over a fresh handle. It stops early on cancellation or when the
        /// device's upgrade is settled; exceptions are logged and swallowed.
        /// </summary>
        private void TryReconnectCriticalSeedDevice(
            ICloudHubDevice targetDevice,
            CancellationTokenSource cancellationTokenSource,
            int retryAttempt)
        {
            if (targetDevice is not CloudHubLocalDeviceBase localTargetDevice)
            {
                return;
            }

            if (cancellationTokenSource.IsCancellationRequested ||
                !FirmwareUpgradeIsActive(targetDevice.Device))
            {
                return;
            }

            try
            {
                _logService.Info(
                    $"CloudHub critical seed retry reconnect start. Device={targetDevice.Device}, retryAttempt={retryAttempt}.");

                localTargetDevice.Close();
                if (cancellationTokenSource.IsCancellationRequested ||
                    !FirmwareUpgradeIsActive(targetDevice.Device))
                {
                    return;
                }

                // The open is waited on with GetResult because this runs on the blocking seed-wait
                // thread.
                localTargetDevice.OpenAsync(null).GetAwaiter().GetResult();
                localTargetDevice.SetUpgradeAwaiter(new Action<ICloudHubDevice, DataReceivedUsbPacket>(
                    (dev, resp) =>
                    {
                        OnFirmwareUpgradePacketReceived(dev, resp, cancellationTokenSource);
                        return;
                    }));

                _logService.Info(
                    $"CloudHub critical seed retry reconnect finished. Device={targetDevice.Device}, " +
                    $"retryAttempt={retryAttempt}, connected={localTargetDevice.IsConnected}.");
            }
            catch (Exception exc)
            {
                _logService.Warn(
                    $"CloudHub critical seed retry reconnect failed. Device={targetDevice.Device}, " +
                    $"retryAttempt={retryAttempt}, message=\"{exc.Message}\".");
            }
        }

        /// <summary>
        /// Resends the first unacknowledged seed packet, queued, at index criticalWriteCount minus
        /// remaining, clamped to 0 through criticalWriteCount minus 1. With 2 seeds, 2 remaining
        /// resends packet 0 and 1 remaining resends packet 1. Attempts after the first reconnect
        /// first. True when nothing is missing; false when inactive or the send fails.
        /// </summary>
        private bool TryRetryMissingCriticalSeedWrite(
            ICloudHubDevice targetDevice,
            IReadOnlyList<BootloaderUsbPacket> packets,
            int criticalWriteCount,
            int retryAttempt,
            CancellationTokenSource cancellationTokenSource)
        {
            if (cancellationTokenSource.IsCancellationRequested ||
                !FirmwareUpgradeIsActive(targetDevice.Device))
            {
                return false;
            }

            var remaining = GetCriticalStartWriteAcksRemaining(targetDevice.Device);
            if (remaining <= 0)
            {
                return true;
            }

            var nextPacketIndex = Math.Max(0, Math.Min(criticalWriteCount - remaining, criticalWriteCount - 1));
            if (retryAttempt > 1)
            {
                TryReconnectCriticalSeedDevice(targetDevice, cancellationTokenSource, retryAttempt);
            }

            // remaining is read again after the reconnect because an acknowledgement may have
            // arrived meanwhile; if it reached zero nothing is resent.
            remaining = GetCriticalStartWriteAcksRemaining(targetDevice.Device);
            if (remaining <= 0)
            {
                return true;
            }

            nextPacketIndex = Math.Max(0, Math.Min(criticalWriteCount - remaining, criticalWriteCount - 1));

            _logService.Warn(
                $"Retrying missing CloudHub critical seed write. Device={targetDevice.Device}, " +
                $"retryAttempt={retryAttempt}/{MaxCriticalSeedWriteRetries}, " +
                $"packet={nextPacketIndex + 1}/{criticalWriteCount}, " +
                $"remainingAcks={remaining}.");

            MarkFirmwareActivity(targetDevice,
                $"critical firmware seed retry {retryAttempt}/{MaxCriticalSeedWriteRetries} " +
                $"packet {nextPacketIndex + 1}/{criticalWriteCount}");

            return TrySendFirmwareBootloaderPacket(
                targetDevice,
                packets[nextPacketIndex],
                $"critical seed retry {retryAttempt}/{MaxCriticalSeedWriteRetries} packet {nextPacketIndex + 1}/{criticalWriteCount}",
                true,
                true);
        }

        /// <summary>
        /// Adding to the set makes repeated marks harmless; only the first mark for a device is
        /// logged.
        /// </summary>
        private void MarkFirmwareEraseCompleted(VirtualDevice device, string reason)
        {
            var firstCompletion = false;
            lock (_firmwareUpgradeStateLock)
            {
                firstCompletion = _firmwareEraseCompleted.Add(device);
            }

            if (firstCompletion)
            {
                _logService.Info($"CloudHub firmware erase completed for {device}. Reason={reason}");
            }
        }

        /// <summary>
        /// True only when the last sector to erase equals the first application sector, meaning the
        /// image fits in one sector; a device with no computed range gives false.
        /// </summary>
        private bool CriticalSeedAcknowledgementsImplyEraseCompleted(VirtualDevice device)
        {
            if (!_lastSectorToErase.TryGetValue(device, out var lastSectorToErase))
            {
                return false;
            }

            return lastSectorToErase == (byte)BtldrMemSectorForApp.BTLDR_MEM_SECTOR_FOR_APP_START;
        }

        /// <summary>
        /// Starts streaming at most once, and only while the upgrade is active and erase is
        /// complete. The checks and the _firmwareInstallStarted insert share one lock, so the erase
        /// path and the seed path cannot both start it. The install task is not awaited.
        /// </summary>
        private bool TryStartFirmwareInstall(
            ICloudHubDevice targetDevice,
            CancellationTokenSource cancellationTokenSource,
            string reason)
        {
            lock (_firmwareUpgradeStateLock)
            {
                if (!FirmwareUpgradeIsActive(targetDevice.Device) ||
                    !_firmwareEraseCompleted.Contains(targetDevice.Device))
                {
                    return false;
                }

                if (!_firmwareInstallStarted.Add(targetDevice.Device))
                {
                    return false;
                }
            }

            _logService.Info($"Starting CloudHub firmware install for {targetDevice.Device}. Reason={reason}");
            InstallFirmwareHexFileAsync(targetDevice, cancellationTokenSource);
            return true;
        }

        /// <summary>
        /// Removes the device from the pending set and settles its critical-start source; the
        /// completion log runs only on the first settle, with an extra line once the pending set
        /// has just become empty.
        /// </summary>
        private void CompleteCriticalStartIsolation(VirtualDevice device, string reason)
        {
            var firstCompletion = false;
            var allDevicesComplete = false;

            lock (_firmwareUpgradeStateLock)
            {
                _criticalStartPendingDevices.Remove(device);
                if (_criticalStartCompleted.TryGetValue(device, out var completionSource))
                {
                    firstCompletion = completionSource.TrySetResult(true);
                }

                allDevicesComplete = _criticalStartPendingDevices.Count == 0;
            }

            if (firstCompletion)
            {
                _logService.Info(
                    $"CloudHub firmware critical isolation complete. Device={device}, reason={reason}.");
                if (allDevicesComplete)
                {
                    _logService.Info(
                        "CloudHub firmware critical isolation complete for all target devices.");
                }
            }
        }

        /// <summary>
        /// Blocks the critical-start thread until this device's seed acknowledgements arrive,
        /// resending a missing seed at 2, 4 and 6 s. Timeouts at 20 s elapsed or at the absolute
        /// deadline fail the device and abort peers. Cancellation or a settled upgrade returns
        /// false; a completed or absent source returns true.
        /// </summary>
        private bool WaitForDeviceCriticalStartIsolation(
            ICloudHubDevice targetDevice,
            IReadOnlyList<BootloaderUsbPacket> packets,
            int criticalWriteCount,
            CancellationTokenSource cancellationTokenSource)
        {
            var state = GetUpgradeState(targetDevice.Device);
            var stopwatch = Stopwatch.StartNew();
            var retryAttempt = 0;
            var nextRetryDelay = FirmwareCriticalSeedRetryDelay;
            _logService.Info(
                $"CloudHub firmware critical isolation waiting for seed acknowledgements. Device={targetDevice.Device}.");

            while (true)
            {
                TaskCompletionSource<bool> completionSource;
                lock (_firmwareUpgradeStateLock)
                {
                    // Read under the state lock because the packet handler settles this source
                    // through CompleteCriticalStartIsolation on another thread.
                    if (!_criticalStartCompleted.TryGetValue(targetDevice.Device, out completionSource) ||
                        completionSource.Task.IsCompleted)
                    {
                        _logService.Info(
                            $"CloudHub firmware critical isolation seed acknowledgements complete. " +
                            $"Device={targetDevice.Device}, elapsedMs={stopwatch.ElapsedMilliseconds}.");
                        return true;
                    }
                }

                if (cancellationTokenSource.IsCancellationRequested)
                {
                    TryCompleteDeviceUpgrade(targetDevice.Device, false,
                        "Firmware update was cancelled while waiting for critical seed acknowledgements.");
                    return false;
                }

                if (DateTime.UtcNow >= state.AbsoluteDeadlineUtc)
                {
                    TryCompleteDeviceUpgrade(targetDevice.Device, false,
                        "Timed out waiting for critical seed acknowledgements.", true);
                    return false;
                }

                if (retryAttempt < MaxCriticalSeedWriteRetries &&
                    stopwatch.Elapsed >= nextRetryDelay)
                {
                    retryAttempt++;
                    if (!TryRetryMissingCriticalSeedWrite(targetDevice, packets, criticalWriteCount,
                        retryAttempt, cancellationTokenSource))
                    {
                        _logService.Warn(
                            $"CloudHub critical seed write retry did not send. Device={targetDevice.Device}, " +
                            $"retryAttempt={retryAttempt}/{MaxCriticalSeedWriteRetries}.");
                    }

                    nextRetryDelay += FirmwareCriticalSeedRetryDelay;
                }

                if (stopwatch.Elapsed >= FirmwareCriticalSeedAckTimeout)
                {
                    TryCompleteDeviceUpgrade(targetDevice.Device, false,
                        $"Timed out after {FirmwareCriticalSeedAckTimeout.TotalSeconds:N0}s waiting for " +
                        "critical seed write acknowledgements.", true);
                    return false;
                }

                // An upgrade settled elsewhere, such as by a peer abort, still clears the pending
                // entry here so peers waiting for normal writes are not held up.
                if (!FirmwareUpgradeIsActive(targetDevice.Device))
                {
                    CompleteCriticalStartIsolation(targetDevice.Device,
                        "firmware update completed before critical seed acknowledgements finished");
                    return false;
                }

                // Wakes as soon as the source completes or after 500 ms to rerun the checks; the
                // thread stays blocked meanwhile.
                completionSource.Task.Wait(FirmwareCompletionPollDelay);
            }
        }

        /// <summary>
        /// Holds normal streaming for one device until every device in this run has finished its
        /// critical start, polling every 500 ms. Each pass records activity, which keeps the 20 s
        /// progress timeout in WaitForFirmwareUpgradeCompletion from firing while peers finish.
        /// Returns false on cancellation, at the absolute deadline or once the upgrade is settled.
        /// </summary>
        private bool WaitForAllCriticalStartsBeforeNormalWrites(
            ICloudHubDevice targetDevice,
            CancellationTokenSource cancellationTokenSource)
        {
            var state = GetUpgradeState(targetDevice.Device);
            var stopwatch = Stopwatch.StartNew();
            var waiting = false;

            while (true)
            {
                int pendingDevices;
                lock (_firmwareUpgradeStateLock)
                {
                    pendingDevices = _criticalStartPendingDevices.Count;
                }

                if (pendingDevices == 0)
                {
                    if (waiting)
                    {
                        _logService.Info(
                            $"CloudHub firmware normal writes unblocked after critical isolation. Device={targetDevice.Device}, " +
                            $"elapsedMs={stopwatch.ElapsedMilliseconds}.");
                    }

                    return true;
                }

                if (!waiting)
                {
                    _logService.Info(
                        $"CloudHub firmware normal writes waiting for critical isolation. Device={targetDevice.Device}, " +
                        $"remainingCriticalDevices={pendingDevices}.");
                    waiting = true;
                }

                MarkFirmwareActivity(targetDevice, "waiting for peer critical firmware starts");

                if (cancellationTokenSource.IsCancellationRequested)
                {
                    TryCompleteDeviceUpgrade(targetDevice.Device, false,
                        "Firmware installation was cancelled while waiting for critical isolation.");
                    return false;
                }

                if (DateTime.UtcNow >= state.AbsoluteDeadlineUtc)
                {
                    TryCompleteDeviceUpgrade(targetDevice.Device, false,
                        "Timed out waiting for all critical firmware starts to complete.");
                    return false;
                }

                if (!FirmwareUpgradeIsActive(targetDevice.Device))
                {
                    return false;
                }

                Thread.Sleep(FirmwareCompletionPollDelay);
            }
        }

        /// <summary>
        /// Used on a progress timeout to abort peers only while this device still holds up their
        /// wait for critical starts.
        /// </summary>
        private bool CriticalStartIsolationIsPending(VirtualDevice device)
        {
            lock (_firmwareUpgradeStateLock)
            {
                return _criticalStartPendingDevices.Contains(device);
            }
        }

        /// <summary>
        /// Must match the phase text set in StartFirmwareCriticalStartAsync exactly; while a device
        /// sits in that phase waiting for the shared semaphore, its progress timeout is suspended.
        /// </summary>
        private static bool IsWaitingForCriticalStart(FirmwareUpgradeDeviceState state)
        {
            return state.Phase == "waiting for critical firmware start";
        }

        /// <summary>
        /// Releases beyond MaxOutstandingWrites and releases after cleanup disposed the semaphore
        /// are logged and ignored, so late acknowledgements cannot throw out of the packet handler.
        /// </summary>
        private void ReleaseOutstandingWriteSlot(VirtualDevice device, SemaphoreSlim semaphore)
        {
            try
            {
                semaphore.Release();
            }
            catch (SemaphoreFullException exc)
            {
                _logService.Debug($"Ignoring extra firmware write acknowledgement slot for {device}: {exc.Message}");
            }
            catch (ObjectDisposedException exc)
            {
                _logService.Debug(
                    $"Ignoring firmware write acknowledgement for disposed upgrade state on {device}: {exc.Message}");
            }
        }

        /// <summary>
        /// Settles the device's upgrade task once: the first call wins, and later ones are logged
        /// and return false. Settling also clears the device's pending critical-start entry so
        /// peers stop waiting on it. A failure with abortOtherDevices set fails every other active
        /// device, and those nested calls pass no abort flag.
        /// </summary>
        private bool TryCompleteDeviceUpgrade(VirtualDevice device, bool result, string reason,
            bool abortOtherDevices = false)
        {
            if (!_upgradeTcs.TryGetValue(device, out var tcs))
            {
                _logService.Warn(
                    $"CloudHub firmware update for {device} completed after its task was removed. " +
                    $"Result={result}, reason={reason}");
                return false;
            }

            if (tcs.TrySetResult(result))
            {
                CompleteCriticalStartIsolation(device, $"firmware update completed; result={result}; reason={reason}");

                if (!result && abortOtherDevices)
                {
                    AbortOtherActiveFirmwareUpgrades(device, reason);
                }

                if (result)
                {
                    _logService.Info($"CloudHub firmware update completed for {device}. Reason={reason}");
                }
                else
                {
                    _logService.Error($"CloudHub firmware update failed for {device}. Reason={reason}");
                }

                return true;
            }

            _logService.Debug(
                $"Ignoring duplicate CloudHub firmware update completion for {device}. " +
                $"Result={result}, reason={reason}");
            return false;
        }

        /// <summary>
        /// Collects active peers under the state lock, then settles them while holding the send
        /// lock, which a critical start also holds while it rechecks activity and sends, so the two
        /// cannot interleave. The order is send lock then state lock, as in
        /// StartFirmwareCriticalStartAsync; taking them the other way round elsewhere could
        /// deadlock.
        /// </summary>
        private void AbortOtherActiveFirmwareUpgrades(VirtualDevice failedDevice, string reason)
        {
            lock (_firmwareBootloaderSendLock)
            {
                VirtualDevice[] activeDevices;
                lock (_firmwareUpgradeStateLock)
                {
                    activeDevices = _upgradeTcs
                        .Where(kvp => kvp.Key != failedDevice && !kvp.Value.Task.IsCompleted)
                        .Select(kvp => kvp.Key)
                        .ToArray();
                }

                foreach (var activeDevice in activeDevices)
                {
                    TryCompleteDeviceUpgrade(activeDevice, false,
                        $"Aborted because {failedDevice} failed during the critical firmware seed window. Reason={reason}");
                }
            }
        }

        /// <summary>
        /// Whichever comes first ends the wait: about 1.5 s passing or the device's upgrade task
        /// settling.
        /// </summary>
        private async Task WaitForBootloaderConnectRetryDelay(VirtualDevice device)
        {
            var delayTask = TaskFactory.Delay(BootloaderConnectRetryDelay);
            await TaskFactory.WhenAny(_upgradeTcs[device].Task, delayTask);
        }

        /// <summary>
        /// Polls the device's upgrade task every 500 ms. It fails the device on cancellation, at
        /// the absolute deadline (180 s from initialization), or after 20 s without activity once
        /// connected and not waiting for the critical-start semaphore. Returns the task's result,
        /// false if it never completed.
        /// </summary>
        private async Task<bool> WaitForFirmwareUpgradeCompletion(
            ICloudHubDevice targetDevice,
            CancellationTokenSource cancellationTokenSource)
        {
            var state = GetUpgradeState(targetDevice.Device);
            var upgradeTask = _upgradeTcs[targetDevice.Device].Task;

            while (!upgradeTask.IsCompleted)
            {
                if (cancellationTokenSource.IsCancellationRequested)
                {
                    TryCompleteDeviceUpgrade(targetDevice.Device, false,
                        "Firmware update was cancelled.");
                    break;
                }

                var now = DateTime.UtcNow;
                if (now >= state.AbsoluteDeadlineUtc)
                {
                    TryCompleteDeviceUpgrade(targetDevice.Device, false,
                        $"Timed out after {FirmwareAbsoluteTimeout.TotalSeconds:N0}s in phase [{state.Phase}].");
                    break;
                }

                if (state.BootloaderConnected &&
                    !IsWaitingForCriticalStart(state) &&
                    now - state.LastActivityUtc >= FirmwareProgressTimeout)
                {
                    // Peers are aborted on this timeout only while this device still holds up the
                    // shared wait for critical starts.
                    TryCompleteDeviceUpgrade(targetDevice.Device, false,
                        $"No bootloader progress for {FirmwareProgressTimeout.TotalSeconds:N0}s " +
                        $"in phase [{state.Phase}].", CriticalStartIsolationIsPending(targetDevice.Device));
                    break;
                }

                await TaskFactory.WhenAny(upgradeTask,
                    TaskFactory.Delay(FirmwareCompletionPollDelay));
            }

            return upgradeTask.IsCompleted && upgradeTask.Result;
        }

        /// <summary>
        /// Runs in UpgradeDevices' finally: disposes each write semaphore, then empties all
        /// per-device collections, leaving no upgrade active. _firmwareResponseEvent keeps its
        /// events for the next run.
        /// </summary>
        private void CleanupFirmwareUpgradeState()
        {
            foreach (var semaphore in _outstandingWrites.Values)
            {
                semaphore.Dispose();
            }

            //clean up the cache of out of bootloader state
            _outstandingWrites.Clear();
            _writePackets.Clear();
            _criticalStartWriteAcksRemaining.Clear();
            _criticalStartCompleted.Clear();
            _criticalStartPendingDevices.Clear();
            _acknowledgedFirmwareWrites.Clear();
            _sentFirmwareWrites.Clear();
            _normalFirmwareWritesStarted.Clear();
            _firmwareEraseCompleted.Clear();
            _firmwareInstallStarted.Clear();
            _lastSectorToErase.Clear();
            _upgradeStates.Clear();
            _upgradeTcs.Clear();
        }

        /// <summary>
        /// Handles one bootloader reply. Devices with no active upgrade are ignored, and replies
        /// shorter than 5 bytes fail the device. The rest are dispatched on the echoed command:
        /// connect, erase sector or bulk write.
        /// </summary>
        private void OnFirmwareUpgradePacketReceived(ICloudHubDevice targetDevice, DataReceivedUsbPacket response,
            CancellationTokenSource cancellationTokenSource)
        {
            //BootLoader Mode - Send to correct host via the dictionary instead of static flags
            if (!_upgradeTcs.TryGetValue(targetDevice.Device, out var fwUpgradeTcs) ||
                fwUpgradeTcs.Task.IsCompleted)
            {
                _logService.Debug(
                    $"Ignoring bootloader packet for inactive firmware update, target device [{targetDevice.Device}]");
                return;
            }

            if (response.Data == null || response.Data.Length < 5)
            {
                TryCompleteDeviceUpgrade(targetDevice.Device, false,
                    $"Invalid bootloader response from {targetDevice.Device}. Length={response.Data?.Length ?? 0}.");
                return;
            }

            // Data0 is always size should be 0x15
            // Data1 is alwyas 0x0d for the bootloader command
            // Data2 is the actual response to the bootloader command
            // Data3 is always dir (unused in this context)
            // Data4 is the bootloader command status - 0 = success 1 = failure
            var receivedBootloaderData = new BootloaderUsbPacket
            {
                Header = 13,
                BootloaderData = new BtldrData
                {
                    status = response.Data[4],
                    dir = response.Data[3],
                    bcmd = response.Data[2]
                }
            };

            var copyLen = Math.Min(response.Data.Length - 6, receivedBootloaderData.BootloaderData.data.Length);
            for (var i = 0; i < copyLen; i++)
            {
                receivedBootloaderData.BootloaderData.data[i] = response.Data[i + 5];
            }

            // Each valid reply signals the device's response event and records activity, which
            // resets the 20 s progress timer.
            _firmwareResponseEvent[targetDevice.Device].Set();
            MarkFirmwareActivity(targetDevice,
                $"bootloader response command={receivedBootloaderData.BootloaderData.bcmd}");

            if (receivedBootloaderData.BootloaderData.bcmd == (byte)BtldrCmd.BTLDR_CMD_CONNECT)
            {
                _logService.Debug(
                    $"Bootloader connection response received, target device is {targetDevice.Device}");

                // Repeated connect attempts can bring several success replies; only the first sets
                // BootloaderConnected and goes on to build packets.
                if (receivedBootloaderData.BootloaderData.status == 0)
                {
                    //Bootloader connect succeeded, device is now in bootloader mode
                    if (GetUpgradeState(targetDevice.Device).BootloaderConnected)
                    {
                        _logService.Debug(
                            $"Ignoring duplicate bootloader connection response, target device [{targetDevice.Device}]");
                        return;
                    }

                    // From here the connect loop in RebootToBootloader stops, because
                    // BootloaderConnected is now true.
                    _logService.Info($"Boot loader conection succeed, target device [{targetDevice.Device}]");
                    MarkBootloaderConnected(targetDevice, "bootloader connected");

                    // Packets are built from the HEX file only now, after connect; an empty list
                    // fails the device before anything is erased.
                    var packets = BuildWritePackets(targetDevice);
                    if (packets == null || packets.Count == 0)
                    {
                        _logService.Error(
                            $"Cannot read firmware hex file for {targetDevice.Device}, aborting upgrade to avoid bricking device.");
                        TryCompleteDeviceUpgrade(targetDevice.Device, false, "No firmware write packets were available.");
                        return;
                    }

                    var lastPacket = packets[packets.Count - 1];
                    _writePackets[targetDevice.Device] = packets;

                    // The range runs from the first packet's start address to the last packet's
                    // start plus its data length, since data[4] holds the length plus one.
                    var firstAddr = BitConverter.ToUInt32(packets[0].BootloaderData.data, 0);
                    var lastAddr = BitConverter.ToUInt32(lastPacket.BootloaderData.data, 0) +
                                   (lastPacket.BootloaderData.data[4] - 1u);

                    byte firstSector = (byte)BtldrMemSectorForApp.BTLDR_MEM_SECTOR_FOR_APP_START;
                    byte maxSector = (byte)BtldrMemSectorForApp.BTLDR_MEM_SECTOR_FOR_APP_END;
                    var sectorSizeBytes = GetAppSectorSizeBytes(targetDevice.Device);
                    // Sector count example for IO with 131072-byte sectors: a span of 300000 bytes
                    // gives 300000 / 131072 = 2, plus one makes 3. The last sector is then the
                    // first app sector plus 2, capped at the app end sector.
                    var sectorsToErase = (int)((lastAddr - firstAddr) / (ulong)sectorSizeBytes) + 1;
                    var lastSectorToErase = (byte)Math.Min(firstSector + sectorsToErase - 1, maxSector);
                    _lastSectorToErase[targetDevice.Device] = lastSectorToErase;
                    // The stored last sector drives erase chaining and the single-sector check.
                    // Next the critical start is launched with the start sector from
                    // SetCurrentSectorErasing; its task is not awaited, so this handler returns at
                    // once.
                    _logService.Info($"Prepared {packets.Count} write packets for {targetDevice.Device}, " +
                                     $"address range 0x{firstAddr:X8}-0x{lastAddr:X8}, " +
                                     $"erasing sectors {firstSector}-{lastSectorToErase} " +
                                     $"with sector size {sectorSizeBytes / 1024}KB.");

                    //CPU can be big (e.g 3.3MB)
                    //Erase and write can take a long time. Try to run the critical seed write and the first
                    //catch-up write before peer devices can compete for USB/HID service. The stricter token only
                    //protects this erase/seed path; later firmware streaming remains concurrent across devices.

                    StartFirmwareCriticalStartAsync(targetDevice, targetDevice.SetCurrentSectorErasing(firstSector),
                        lastSectorToErase, firstAddr, cancellationTokenSource);
                }
                else
                {
                    _logService.Error(
                        $"Boot loader conection failed, target device [{targetDevice.Device}]");
                    TryCompleteDeviceUpgrade(targetDevice.Device, false, "Bootloader connection command failed.");
                }
            }
            else if (receivedBootloaderData.BootloaderData.bcmd == (byte)BtldrCmd.BTLDR_CMD_ERASE_SECTOR)
            {
                // A successful erase reply resets the failure counter and advances the cursor.
                // With sectors s through s+2, replies move the cursor to s+1 and s+2, each erased
                // in turn; s+3 then ends erasing and tries to start install.
                if (receivedBootloaderData.BootloaderData.status == (ushort)BtldrStatus.BTLDR_STATUS_OK)
                {
                    targetDevice.ResetMemoryFailureCounter();
                    var sectorIndex = targetDevice.GetCurrentSectorErasing();
                    sectorIndex++;
                    targetDevice.SetCurrentSectorErasing(sectorIndex);

                    // Without a stored range, the end sector of the app area is used as the limit.
                    var lastSectorToErase =
                        _lastSectorToErase.TryGetValue(targetDevice.Device, out var configuredLastSector)
                            ? configuredLastSector
                            : (byte)BtldrMemSectorForApp.BTLDR_MEM_SECTOR_FOR_APP_END;

                    if (sectorIndex <= lastSectorToErase)
                    {
                        EraseMemorySectorsAsync(targetDevice, sectorIndex);
                    }
                    else
                    {
                        //All sectors done erasing
                        _logService.Info(
                            $"Bootloader memory sectors erased successfully, target device [{targetDevice.Device}]");
                        MarkFirmwareEraseCompleted(targetDevice.Device,
                            "bootloader erase acknowledgement received");
                        TryStartFirmwareInstall(targetDevice, cancellationTokenSource,
                            "bootloader erase acknowledgement received");
                    }
                }
                else
                {
                    //retry the last sector
                    var lastSector = targetDevice.GetCurrentSectorErasing();
                    // A failed erase retries the same sector while RetryMemoryFailure allows it;
                    // once it refuses, the device fails without aborting peers.
                    if (targetDevice.RetryMemoryFailure())
                    {
                        _logService.Warn(
                            $"Bootloader memory sector erase failed, target device [{targetDevice.Device}], " +
                            $"retrying sector {lastSector}.");
                        EraseMemorySectorsAsync(targetDevice, lastSector);
                    }
                    else
                    {
                        //Something got really messed up...
                        _logService.Error(
                            $"Bootloader memory sector erase failed, target device [{targetDevice.Device}]");
                        TryCompleteDeviceUpgrade(targetDevice.Device, false,
                            "Bootloader memory sector erase failed.");
                    }
                }
            }
            else if (receivedBootloaderData.BootloaderData.bcmd == (byte)BtldrCmd.BTLDR_CMD_WRITE_BULK)
            {
                // Write replies that arrive before the critical start created the device's
                // semaphore are dropped.
                if (!_outstandingWrites.TryGetValue(targetDevice.Device, out var semaphore))
                    return;

                if (receivedBootloaderData.BootloaderData.status == 0) //success
                {
                    // Seed acknowledgements are tested first; an ack counts toward normal writes
                    // only when no seed ack is expected and streaming has begun.
                    if (TryHandleCriticalStartWriteAcknowledgement(targetDevice, semaphore,
                            cancellationTokenSource))
                    {
                        return;
                    }

                    int totalPackets;
                    List<BootloaderUsbPacket> packets;

                    totalPackets = _writePackets.TryGetValue(targetDevice.Device, out packets)
                        ? packets.Count
                        : 0;

                    // A slot is released only for a counted acknowledgement, so at most two normal
                    // writes await acknowledgement.
                    if (totalPackets > 0 && NormalFirmwareWritesStarted(targetDevice.Device))
                    {
                        if (RecordFirmwareWriteAcknowledgement(targetDevice, totalPackets))
                        {
                            ReleaseOutstandingWriteSlot(targetDevice.Device, semaphore);
                        }
                    }
                    else
                    {
                        _logService.Debug(
                            $"Ignoring bootloader write acknowledgement for {targetDevice.Device} before normal firmware writes started.");
                    }
                }
                else
                {
                    //fail
                    _logService.Error($"Failed to write HexFile, target device [{targetDevice.Device}]");
                    _notificationService.Publish(
                        "Failed to write HexFile",
                        NotificationLevel.Warning,
                        true,
                        false,
                        false);
                    // The slot is released after settling so a streaming loop blocked in Wait
                    // wakes and finds the upgrade no longer active.
                    TryCompleteDeviceUpgrade(targetDevice.Device, false, "Bootloader write command failed.");
                    ReleaseOutstandingWriteSlot(targetDevice.Device, semaphore);
                }
            }
        }

        /// <summary>
        /// Runs one device's erase-and-seed window on a pool thread. It waits for the shared
        /// critical-start semaphore, rechecks activity under the send lock, arms the seed counter
        /// and a zero-slot write semaphore, then queues one erase plus the first seed writes. The
        /// semaphore is held until the seed wait ends, keeping peers' windows and connect attempts
        /// out.
        /// </summary>
        private Task StartFirmwareCriticalStartAsync(ICloudHubDevice targetDevice, byte sectorStart,
            byte lastSector, uint firstAddress, CancellationTokenSource cancellationTokenSource)
        {
            return Task.Factory.StartNew(() =>
            {
                var critSectionEntered = false;
                var criticalStartStopwatch = Stopwatch.StartNew();
                try
                {
                    if (!_writePackets.TryGetValue(targetDevice.Device, out var packets) ||
                        packets.Count == 0)
                    {
                        _logService.Error(
                            $"No write packets available for critical firmware start on {targetDevice.Device}");
                        TryCompleteDeviceUpgrade(targetDevice.Device, false,
                            "No write packets available for critical firmware start.", true);
                        return;
                    }

                    // At most CriticalFirmwareStartWritePackets (2) seeds are sent; a one-packet
                    // image sends one. Logged sizes come from data[4] minus 1.
                    var criticalWriteCount = Math.Min(CriticalFirmwareStartWritePackets, packets.Count);
                    var firstDataLen = packets[0].BootloaderData.data[4] - 1;
                    var secondDataLen = criticalWriteCount > 1 ? packets[1].BootloaderData.data[4] - 1 : 0;
                    _logService.Info(
                        $"CloudHub firmware critical start waiting. Device={targetDevice.Device}, " +
                        $"sectorStart={sectorStart}, sectorEnd={lastSector}, writePackets={packets.Count}, " +
                        $"criticalWritePackets={criticalWriteCount}, firstAddress=0x{firstAddress:X8}, " +
                        $"firstPacketBytes={firstDataLen}, secondPacketBytes={secondDataLen}.");
                    // This phase text suspends the progress timeout while the device queues for
                    // the semaphore; see IsWaitingForCriticalStart.
                    MarkFirmwareActivity(targetDevice, "waiting for critical firmware start");

                    // A blocking wait on the run's token. Cancellation throws
                    // OperationCanceledException, which is caught below without aborting peers;
                    // critSectionEntered stays false so finally releases nothing.
                    _firmwareCriticalStartSemaphore.Wait(cancellationTokenSource.Token);
                    critSectionEntered = true;

                    if (!FirmwareUpgradeIsActive(targetDevice.Device))
                    {
                        _logService.Debug(
                            $"Skipping CloudHub firmware critical start for inactive device {targetDevice.Device}.");
                        return;
                    }

                    // Activity is checked again under the send lock because
                    // AbortOtherActiveFirmwareUpgrades settles peers while holding that same lock.
                    lock (_firmwareBootloaderSendLock)
                    {
                        if (!FirmwareUpgradeIsActive(targetDevice.Device))
                        {
                            _logService.Debug(
                                "Skipping CloudHub firmware critical start for inactive device " +
                                $"{targetDevice.Device} before sending critical packets.");
                            return;
                        }

                        criticalStartStopwatch.Stop();
                        var criticalPacketSendStopwatch = Stopwatch.StartNew();
                        _logService.Info(
                            $"CloudHub firmware critical start begin. Device={targetDevice.Device}, " +
                            $"waitMs={criticalStartStopwatch.ElapsedMilliseconds}, sectorStart={sectorStart}, " +
                            $"firstAddress=0x{firstAddress:X8}.");
                        // The seed counter and ack count are set before any packet goes out, so an
                        // early acknowledgement finds them in place.
                        lock (_firmwareUpgradeStateLock)
                        {
                            _criticalStartWriteAcksRemaining[targetDevice.Device] = criticalWriteCount;
                            _acknowledgedFirmwareWrites[targetDevice.Device] = 0;
                        }
                        // The semaphore starts with zero slots; only seed acknowledgements add
                        // slots, up to MaxOutstandingWrites.
                        _outstandingWrites[targetDevice.Device] =
                            new SemaphoreSlim(0, MaxOutstandingWrites);

                        MarkFirmwareActivity(targetDevice, "critical firmware start begin");

                        // Erase and seeds are queued back to back; the erase reply later drives
                        // any remaining sectors through the packet handler.
                        if (!TrySendFirmwareBootloaderPacket(targetDevice,
                            CreateEraseMemorySectorPacket(sectorStart), $"critical start erase sector {sectorStart}",
                            true, true))
                        {
                            // A failed send inside the window settles this device and aborts all
                            // peers.
                            TryCompleteDeviceUpgrade(targetDevice.Device, false,
                                "Failed to send critical start erase command.", true);
                            return;
                        }

                        for (var i = 0; i < criticalWriteCount; i++)
                        {
                            if (!TrySendFirmwareBootloaderPacket(targetDevice, packets[i],
                                $"critical start write packet {i + 1}/{packets.Count}", true, true))
                            {
                                TryCompleteDeviceUpgrade(targetDevice.Device, false,
                                    $"Failed to send critical start write packet {i + 1}.", true);
                                return;
                            }
                        }

                        criticalPacketSendStopwatch.Stop();
                        MarkFirmwareActivity(targetDevice,
                            $"critical firmware start sent {criticalWriteCount} write packets");
                        _logService.Info(
                            $"CloudHub firmware critical start end. Device={targetDevice.Device}, " +
                            $"elapsedMs={criticalPacketSendStopwatch.ElapsedMilliseconds}, " +
                            $"writePacketsSent={criticalWriteCount}, " +
                            $"firstAddress=0x{firstAddress:X8}.");
                    }

                    // Its result is not needed: every failure there settles the device itself.
                    WaitForDeviceCriticalStartIsolation(targetDevice, packets, criticalWriteCount,
                        cancellationTokenSource);
                }
                catch (OperationCanceledException)
                {
                    TryCompleteDeviceUpgrade(targetDevice.Device, false,
                        "Firmware update was cancelled before critical start completed.");
                }
                catch (Exception exc)
                {
                    _logService.Error(exc, $"CloudHub firmware critical start failed for {targetDevice.Device}");
                    TryCompleteDeviceUpgrade(targetDevice.Device, false,
                        $"Exception during critical firmware start: {exc.Message}", true);
                }
                finally
                {
                    if (critSectionEntered)
                    {
                        _firmwareCriticalStartSemaphore.Release();
                    }
                }
            });
        }

        /// <summary>
        /// Builds an erase command whose only payload byte is the sector index.
        /// </summary>
        private static BootloaderUsbPacket CreateEraseMemorySectorPacket(byte sectorIndex)
        {
            var data = new byte[] { sectorIndex };

            var erase = new BootloaderUsbPacket
            {
                Header = 13,
                BootloaderData = new BtldrData
                {
                    bcmd = (byte)BtldrCmd.BTLDR_CMD_ERASE_SECTOR,
                    dir = 0,
                    status = 0
                }
            };

            for (var i = 0; i < data.Length; i++)
            {
                erase.BootloaderData.data[i] = data[i];
            }

            return erase;
        }

        /// <summary>
        /// Sends one erase command, unqueued, on a pool thread; a failed send fails the device
        /// without aborting peers.
        /// </summary>
        private Task EraseMemorySectorsAsync(ICloudHubDevice targetDevice, byte sectorIndex)
        {
            return Task.Factory.StartNew(() =>
            {
                MarkFirmwareActivity(targetDevice, $"erase sector {sectorIndex} command sent");

                if (!TrySendFirmwareBootloaderPacket(targetDevice, CreateEraseMemorySectorPacket(sectorIndex),
                    $"erase sector {sectorIndex}"))
                {
                    TryCompleteDeviceUpgrade(targetDevice.Device, false,
                        $"Failed to send erase sector {sectorIndex} command.");
                }
            });
        }

        /// <summary>
        /// Reads the device's HEX file (the main CPU file for IO, the display file otherwise) and
        /// packs its data records into write packets aimed at 48 bytes, filling small gaps with
        /// 0xFF. A missing file or any exception yields an empty list, which the caller treats as
        /// fatal.
        /// </summary>
        private List<BootloaderUsbPacket> BuildWritePackets(ICloudHubDevice targetDevice)
        {
            try
            {
                string hexFile;

                if (targetDevice.Device == VirtualDevice.IO)
                {
                    hexFile = FirmwareSourceProvider.GetMainCpuHexFile();
                }
                else
                {
                    hexFile = FirmwareSourceProvider.GetLcdCpuHexFile();
                }

                if (!File.Exists(hexFile))
                {
                    _logService.Error(
                        $"Cloudhub firmware hex file is missing for {targetDevice.Device}. Path={hexFile}");
                    return new List<BootloaderUsbPacket>();
                }

                // 51 minus 51 mod 4 is 51 minus 3, which is 48, the largest multiple of 4 not
                // above 51, so FlushToPacket's 4-byte padding does not push a full packet past it.
                var MaxDataLen = 51 - (51 % 4);
                var packets = new List<BootloaderUsbPacket>();

                uint upper16Bits = 0; // Current upper 16 bits of address
                uint packetStartAddress = 0; // Starting address for current packet
                var dataBuffer = new List<byte>();

                using (var sr = new StreamReader(hexFile))
                {
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        // Only extended-linear-address and data records are used; other record
                        // types are skipped. An address record sets the upper half of later
                        // addresses (bytes 0x00, 0x01 give 0x00010000) and flushes the buffer so
                        // no packet spans two segments.
                        var record = HexFileLineParser.ParseLine(line);

                        // Process the record based on its type
                        if (record.RecordType == RecordType.ExtendedLinearAddress)
                        {
                            //This record set(or cancels) the upper 16 bits of the next addressed data record
                            upper16Bits = (uint)((record.Bytes[0] << 8) | record.Bytes[1]) << 16;

                            // Start a new packet at the new address range
                            FlushToPacket(packets, dataBuffer, packetStartAddress);
                        }
                        else if (record.RecordType == RecordType.Data)
                        {
                            // The 32-bit address is the segment base plus the record's 16-bit
                            // offset.
                            uint fullAddress = upper16Bits + (uint)record.Address;

                            if (dataBuffer.Count > 0)
                            {
                                // Check for gap between data or non-contiguous address
                                var expectedAddress = packetStartAddress + (uint)dataBuffer.Count;
                                // gap is the next address minus where the buffer ends, taken as
                                // int: negative for a backward jump, positive for a hole.
                                var gap = (int)(fullAddress - expectedAddress);

                                // A buffer at 0x100 holding 16 bytes ends at 0x110; a 16-byte
                                // record at 0x114 has gap 4, and 16 + 4 + 16 = 36 ≤ 48, so four
                                // 0xFF bytes are inserted. A next record at 0x124 gives 36 + 16 =
                                // 52 > 48, so the buffer is flushed first.
                                if (gap < 0 || dataBuffer.Count + gap + record.ByteCount > MaxDataLen)
                                {
                                    FlushToPacket(packets, dataBuffer, packetStartAddress);
                                }
                                else if (gap > 0)
                                {
                                    for (var i = 0; i < gap; i++)
                                    {
                                        dataBuffer.Add(0xFF);
                                    }
                                }
                            }

                            // A new packet takes its start address from the first record placed in
                            // an empty buffer.
                            if (dataBuffer.Count == 0)
                            {
                                packetStartAddress = fullAddress;
                            }

                            // Add the data to the buffer
                            foreach (var b in record.Bytes)
                            {
                                dataBuffer.Add(b);
                            }

                            // Chunk data if exceed packet size
                            if (dataBuffer.Count >= MaxDataLen)
                            {
                                // A buffer that reaches 48 bytes is emitted at once, and the next
                                // record starts a new packet.
                                FlushToPacket(packets, dataBuffer, packetStartAddress);
                            }
                        }
                    }
                }

                // Emits whatever remains after the last record.
                FlushToPacket(packets, dataBuffer, packetStartAddress);

                _logService.Info($"Built {packets.Count} write packets for {targetDevice.Device} " +
                                 $"({packets[0].BootloaderData.data[4] - 1} bytes in first packet)");

                return packets;
            }
            catch (Exception exc)
            {
                _logService.Warn($"Failed to build write packets for {targetDevice.Device}: {exc.Message}");
                return new List<BootloaderUsbPacket>();
            }
        }

        /// <summary>
        /// Turns the buffer into one bulk-write packet and clears it; an empty buffer is ignored.
        /// The data field holds the start address in bytes 0–3 (BitConverter byte order), the
        /// length plus one in byte 4, then the data and one checksum byte. For example, 48 data
        /// bytes give data[4] = 49 and 54 bytes in all.
        /// </summary>
        private static void FlushToPacket(List<BootloaderUsbPacket> packets, List<byte> buffer, uint startAddr)
        {
            if (buffer.Count == 0) return;

            // Pads with 0xFF up to a multiple of 4; e.g. 45 bytes become 48.
            while (buffer.Count % 4 != 0)
            {
                buffer.Add(0xFF); // Pad to 4-byte alignment
            }

            // According to the PicKit3 host code comments for TX WRITE command: (data[0]==number of data bytes to write + 1);
            var dataSize = (byte)(buffer.Count);
            var addressBytes = BitConverter.GetBytes(startAddr);

            // Step 2: Create CRC package (data + address + length)
            var crcPackage = new byte[4 + dataSize + 1 + 1]; // address(4) + size(1) + data + ;
            addressBytes.CopyTo(crcPackage, 0);
            crcPackage[4] = Convert.ToByte(dataSize + 1);
            buffer.CopyTo(0, crcPackage, 5, dataSize);

            // Calculate CRC
            uint crc = 0xFFFFFF00;
            // The sum covers every byte except the checksum slot; the 0xFFFFFF00 start leaves the
            // low byte of the sum unchanged.
            for (var i = 0; i < crcPackage.Length - 1; i++) // Exclude last null byte from calculation
            {
                crc += crcPackage[i];
            }

            // Only the low byte is stored, and it makes all bytes sum to 0 modulo 256; e.g. a sum
            // of 0x1234 gives 0xCC, since 0x34 + 0xCC = 0x100.
            crc = ~crc + 1; // Two's complement
            crcPackage[dataSize + 4 + 1] = BitConverter.GetBytes(crc)[0]; // Store CRC in the array

            // Step 3: Create the write package (original code)
            var writePackage = new BootloaderUsbPacket
            {
                Header = 13,
                BootloaderData = new BtldrData
                {
                    bcmd = (byte)BtldrCmd.BTLDR_CMD_WRITE_BULK,
                    dir = 0,
                    status = 0
                }
            };
            for (var i = 0; i < crcPackage.Length; i++)
            {
                writePackage.BootloaderData.data[i] = crcPackage[i];
            }

            packets.Add(writePackage);
            buffer.Clear();
        }

        /// <summary>
        /// Streams the non-seed packets on a pool thread after every critical start has ended. Each
        /// send first takes a write slot (5 s limit), so at most two writes await acknowledgement.
        /// After the last send it keeps taking slots until the acknowledged count reaches the
        /// packet count, then settles the device as successful.
        /// </summary>
        private Task InstallFirmwareHexFileAsync(ICloudHubDevice targetDevice,
            CancellationTokenSource cancellationTokenSource)
        {
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    // Get pre-built packets
                    if (!_writePackets.TryGetValue(targetDevice.Device, out var packets) ||
                        packets.Count == 0)
                    {
                        _logService.Error($"No write packets available for {targetDevice.Device}");
                        TryCompleteDeviceUpgrade(targetDevice.Device, false, "No write packets available.");
                        return;
                    }

                    var criticalWriteCount = Math.Min(CriticalFirmwareStartWritePackets, packets.Count);

                    // Normally created by the critical start; if absent, a full-capacity semaphore
                    // is made so streaming can still run.
                    if (!_outstandingWrites.TryGetValue(targetDevice.Device, out var semaphore))
                    {
                        _logService.Warn(
                            $"Firmware write semaphore was missing for {targetDevice.Device}; continuing without critical-start capacity state.");
                        semaphore = new SemaphoreSlim(MaxOutstandingWrites, MaxOutstandingWrites);
                        _outstandingWrites[targetDevice.Device] = semaphore;
                    }

                    // Returns without settling because that wait either settled the device already
                    // or found it no longer active.
                    if (!WaitForAllCriticalStartsBeforeNormalWrites(targetDevice, cancellationTokenSource))
                    {
                        return;
                    }

                    // A 250 ms pause after critical isolation ends, before the first normal write.
                    Thread.Sleep(FirmwareCriticalSeedAckSettleDelay);
                    if (cancellationTokenSource.IsCancellationRequested)
                    {
                        TryCompleteDeviceUpgrade(targetDevice.Device, false,
                            "Firmware installation was cancelled before normal firmware writes started.");
                        return;
                    }

                    if (!FirmwareUpgradeIsActive(targetDevice.Device))
                    {
                        return;
                    }

                    // Both counters start at the seed count, so streaming begins at index
                    // criticalWriteCount; e.g. 600 packets with 2 seeds sends packets 3 through
                    // 600 here.
                    MarkNormalFirmwareWritesStarted(targetDevice, criticalWriteCount);

                    _logService.Info($"Installing firmware for {targetDevice.Device} from packet index " +
                                     $"{criticalWriteCount} after {criticalWriteCount} acknowledged critical seed packets. " +
                                     $"Packets={packets.Count}.");
                    MarkFirmwareActivity(targetDevice, "installing firmware");

                    for (var i = criticalWriteCount; i < packets.Count; i++)
                    {
                        if (cancellationTokenSource.IsCancellationRequested)
                        {
                            TryCompleteDeviceUpgrade(targetDevice.Device, false,
                                "Firmware installation was cancelled.");
                            return;
                        }

                        // Blocks until an acknowledgement frees a slot: with 2 slots, packets 3
                        // and 4 go out and packet 5 waits for packet 3's reply. No slot within 5 s
                        // fails the device.
                        if (!semaphore.Wait(5000))
                        {
                            _logService.Error($"Failed to install firmware on device [{targetDevice.Device}]");
                            TryCompleteDeviceUpgrade(targetDevice.Device, false,
                                "Timed out waiting for outstanding firmware write acknowledgement.");
                            return;
                        }

                        if (!FirmwareUpgradeIsActive(targetDevice.Device))
                        {
                            return;
                        }

                        // Counted as sent before sending, so its acknowledgement is accepted
                        // however fast it comes.
                        RecordFirmwareWriteSent(targetDevice, i + 1, packets.Count);

                        if (!TrySendFirmwareBootloaderPacket(targetDevice, packets[i],
                            $"firmware write packet {i + 1}/{packets.Count}", false, true))
                        {
                            //Communication error
                            TryCompleteDeviceUpgrade(targetDevice.Device, false,
                                $"Failed to send firmware write packet {i + 1}.");
                            return;
                        }
                    }

                    // Drain: each remaining acknowledgement releases a slot, and taking it lets
                    // the loop reread the count, which includes the seeds; the loop ends when
                    // acked equals the packet count.
                    while (GetAcknowledgedFirmwareWriteCount(targetDevice.Device) < packets.Count)
                    {
                        if (cancellationTokenSource.IsCancellationRequested)
                        {
                            TryCompleteDeviceUpgrade(targetDevice.Device, false,
                                "Firmware installation was cancelled while waiting for write acknowledgements.");
                            return;
                        }

                        if (!semaphore.Wait(5000))
                        {
                            _logService.Error($"Failed to install firmware on device [{targetDevice.Device}]");
                            TryCompleteDeviceUpgrade(targetDevice.Device, false,
                                "Timed out waiting for final firmware write acknowledgements.");
                            return;
                        }

                        if (!FirmwareUpgradeIsActive(targetDevice.Device))
                        {
                            return;
                        }
                    }

                    //All firmware written. Now post-upgrade RebootToApp command
                    var lastPacket = packets[packets.Count - 1];
                    var lastPacketDataLen = lastPacket.BootloaderData.data[4] - 1;
                    // The packet list is dropped before the device is settled as successful.
                    _writePackets.Remove(targetDevice.Device);
                    _logService.Debug(
                        $"Firmware installation completed for {targetDevice.Device}, last packet was {lastPacketDataLen} bytes");
                    
                    TryCompleteDeviceUpgrade(targetDevice.Device, true,
                        "All firmware write packets were acknowledged.");
                }
                catch (Exception exc)
                {
                    // An exception here fails only this device; peers are not aborted.
                    _logService.Error(exc, $"Installing firmware for [{targetDevice.Device}] failed");
                    _notificationService.Publish(
                        $"Installing firmware for [{targetDevice.Device}] failed",
                        NotificationLevel.Error,
                        true,
                        false,
                        false);
                    TryCompleteDeviceUpgrade(targetDevice.Device, false,
                        $"Exception while installing firmware: {exc.Message}");
                }
            });
        }

        /// <summary>
        /// Used only to size the erase range in the connect handler.
        /// </summary>
        private static int GetAppSectorSizeBytes(VirtualDevice device)
        {
            return device == VirtualDevice.IO
                ? 131072
                : 262144;
        }

        /// <summary>
        /// Sends the execute-app command, then repeatedly closes, waits 1 s, reopens and asks for
        /// the firmware version until a normal version comes back. A failed send, a bootloader
        /// reply, cancellation or the absolute deadline returns false; that deadline counts from
        /// InitializeFirmwareUpgradeDevice, so time spent writing is included.
        /// </summary>
        private async Task<bool> RebootToApp(ICloudHubDevice targetDevice, CancellationTokenSource cancellationTokenSource)
        {
            var state = GetUpgradeState(targetDevice.Device);
            
            //reboot packet
            var data = new BootloaderUsbPacket()
            {
                Header = 13,
                BootloaderData = new BtldrData()
                {
                    bcmd = (byte)BtldrCmd.BTLDR_CMD_EXECUTE_APP,
                    dir = 0,
                    status = 0
                }
            };

            var jumpSent = TrySendFirmwareBootloaderPacket(targetDevice, data, "reboot to app");
            if (!jumpSent)
            {
                return false;
            }

            state.MarkActivity("reboot to app command sent");

            string firmwareVersion;

            do
            {
                if (cancellationTokenSource.IsCancellationRequested)
                {
                    return false;
                }

                if (DateTime.UtcNow >= state.AbsoluteDeadlineUtc)
                {
                    _logService.Error(
                        $"CloudHub device {targetDevice.Device} failed to reboot to app before the " +
                        $"{FirmwareAbsoluteTimeout.TotalSeconds:N0}s firmware update timeout.");
                    return false;
                }

                targetDevice.Close();

                await TaskFactory.Delay(TimeSpan.FromMilliseconds(1000));

                await targetDevice.OpenAsync((CancellationTokenSource)null);

                firmwareVersion = await GetFirmwareVersionOfDevice(
                    targetDevice,
                    new RegistrationInfoUsbPacket(DeviceComponent.COMPONENT_COMMAND_INTERFACE, RegistrationInfoTypes.FirmwareVersion),
                    cancellationTokenSource);

                // A bootloader reply after the jump fails the reboot at once; the execute-app
                // command is not sent again.
                if (firmwareVersion == BootloaderVersionSentinel)
                {
                    _logService.Warn(
                        $"CloudHub device {targetDevice.Device} is still in bootloader after reboot-to-app command; " +
                        "treating reboot as failed.");
                    return false;
                }

                if (!string.IsNullOrEmpty(firmwareVersion))
                {
                    state.MarkActivity("rebooted to app");
                }
            } while (string.IsNullOrEmpty(firmwareVersion) && !cancellationTokenSource.IsCancellationRequested);
            
            // The version is stored only when not cancelled; devices rebooting concurrently each
            // write the same property, so the last one to finish sets it.
            if (!cancellationTokenSource.IsCancellationRequested)
            {
                CloudHubService.CloudHubFirmwareVersion = firmwareVersion ?? string.Empty;
            }

            return !string.IsNullOrEmpty(firmwareVersion) && !cancellationTokenSource.IsCancellationRequested;
        }

        #region members
        private readonly INotificationService _notificationService;
        private readonly ICloudHubUpgradeTracker _cloudhubUpgradeTracker;
        private readonly ISystemUsbService _systemUsbService;

        /// <summary>
        /// Limit on normal writes awaiting acknowledgement, also used as the write semaphore's
        /// maximum count.
        /// </summary>
        private const int MaxOutstandingWrites = 2;
        /// <summary>
        /// Number of leading packets sent during the critical start; streaming resumes after them.
        /// </summary>
        private const int CriticalFirmwareStartWritePackets = 2;
        /// <summary>
        /// Maximum resends of a missing seed within the seed wait.
        /// </summary>
        private const int MaxCriticalSeedWriteRetries = 3;

        /// <summary>
        /// Serializes all bootloader sends across devices and the peer abort; take it before
        /// _firmwareUpgradeStateLock, not while holding it.
        /// </summary>
        private readonly object _firmwareBootloaderSendLock = new();
        /// <summary>
        /// Guards the seed counter, the sent and acked counts and the pending, erase and install
        /// sets shared between the packet handler and background tasks.
        /// </summary>
        private readonly object _firmwareUpgradeStateLock = new();

        /// <summary>Serializes only time-critical first write(s) across CPU and LCDs; later writes stay concurrent.</summary>
        private readonly SemaphoreSlim _firmwareCriticalStartSemaphore = new(1, 1);

        /// <summary>
        /// Per-device write-slot semaphores, created with zero slots at critical start and disposed
        /// in cleanup.
        /// </summary>
        private readonly Dictionary<VirtualDevice, SemaphoreSlim> _outstandingWrites = new();
        /// <summary>
        /// Signalled on each valid bootloader reply and reset when a run initializes the device.
        /// </summary>
        private readonly Dictionary<VirtualDevice, ManualResetEventSlim> _firmwareResponseEvent = new();
        /// <summary>
        /// Write packets per device, stored on connect and removed after a successful install.
        /// </summary>
        private readonly Dictionary<VirtualDevice, List<BootloaderUsbPacket>> _writePackets = new();
        /// <summary>
        /// Seed acknowledgements still expected; a non-zero value sends write acks down the seed
        /// path.
        /// </summary>
        private readonly Dictionary<VirtualDevice, int> _criticalStartWriteAcksRemaining = new();
        /// <summary>
        /// Settled once a device's seed window ends, whether by success or by failure.
        /// </summary>
        private readonly Dictionary<VirtualDevice, TaskCompletionSource<bool>> _criticalStartCompleted = new();
        /// <summary>
        /// Devices whose critical start has not ended; normal streaming for any device waits until
        /// this set is empty.
        /// </summary>
        private readonly HashSet<VirtualDevice> _criticalStartPendingDevices = new();
        /// <summary>
        /// Once streaming starts, the acknowledged and sent counts include the seed packets.
        /// </summary>
        private readonly Dictionary<VirtualDevice, int> _acknowledgedFirmwareWrites = new();
        private readonly Dictionary<VirtualDevice, int> _sentFirmwareWrites = new();
        private readonly HashSet<VirtualDevice> _normalFirmwareWritesStarted = new();
        /// <summary>
        /// Erase done; install starts only when this holds and the upgrade is still active.
        /// </summary>
        private readonly HashSet<VirtualDevice> _firmwareEraseCompleted = new();
        /// <summary>
        /// Install already launched; prevents a second launch.
        /// </summary>
        private readonly HashSet<VirtualDevice> _firmwareInstallStarted = new();
        /// <summary>
        /// Last sector of the computed erase range for each device.
        /// </summary>
        private readonly Dictionary<VirtualDevice, byte> _lastSectorToErase = new();
        /// <summary>
        /// Each device's final outcome; present and unsettled means its upgrade is active.
        /// </summary>
        private readonly Dictionary<VirtualDevice, TaskCompletionSource<bool>> _upgradeTcs = new();
        private readonly Dictionary<VirtualDevice, FirmwareUpgradeDeviceState> _upgradeStates = new();

        /// <summary>
        /// Timing record for one device in one pass. StartedUtc anchors the 60 s connect and 180 s
        /// absolute deadlines. MarkActivity refreshes LastActivityUtc for the 20 s progress check
        /// and sets Phase, which is used for logs and the critical-start test.
        /// </summary>
        private sealed class FirmwareUpgradeDeviceState
        {
            public FirmwareUpgradeDeviceState(VirtualDevice device)
            {
                Device = device;
                StartedUtc = DateTime.UtcNow;
                LastActivityUtc = StartedUtc;
                Phase = "starting";
            }

            public VirtualDevice Device { get; }
            public DateTime StartedUtc { get; }
            public DateTime LastActivityUtc { get; private set; }
            public string Phase { get; private set; }
            public bool BootloaderConnected { get; private set; }
            public DateTime BootloaderConnectDeadlineUtc => StartedUtc + BootloaderConnectTimeout;
            public DateTime AbsoluteDeadlineUtc => StartedUtc + FirmwareAbsoluteTimeout;

            public void MarkActivity(string phase)
            {
                LastActivityUtc = DateTime.UtcNow;
                Phase = phase;
            }

            /// <summary>
            /// BootloaderConnected stays true for the life of this state; each pass creates a new
            /// state.
            /// </summary>
            public void MarkBootloaderConnected(string phase)
            {
                BootloaderConnected = true;
                MarkActivity(phase);
            }
        }

        /// <summary>
        /// Per-endpoint limit for a firmware-version or bootloader reply during recovery.
        /// </summary>
        private static readonly TimeSpan DisplayRecoverySignalTimeout = TimeSpan.FromSeconds(15);
        /// <summary>
        /// Pause between the BOOT0-clear batch and the reset batch.
        /// </summary>
        private static readonly TimeSpan DisplayRecoveryCommandDelay = TimeSpan.FromMilliseconds(250);
        /// <summary>
        /// Interval for USB enumeration polls and version retries.
        /// </summary>
        private static readonly TimeSpan DisplayRecoveryPollDelay = TimeSpan.FromMilliseconds(500);
        private static readonly TimeSpan MissingIoRecoveryTimeout = TimeSpan.FromSeconds(15);
        /// <summary>
        /// The normal version retry uses the same 15 s as recovery.
        /// </summary>
        private static readonly TimeSpan FirmwareVersionRetryTimeout = DisplayRecoverySignalTimeout;
        /// <summary>
        /// Limit for the connect handshake, counted from state creation.
        /// </summary>
        private static readonly TimeSpan BootloaderConnectTimeout = TimeSpan.FromSeconds(60);
        /// <summary>
        /// Longest silence allowed after bootloader connect before a device fails.
        /// </summary>
        private static readonly TimeSpan FirmwareProgressTimeout = TimeSpan.FromSeconds(20);
        /// <summary>
        /// Seed acknowledgements get the same 20 s, measured from the start of the seed wait.
        /// </summary>
        private static readonly TimeSpan FirmwareCriticalSeedAckTimeout = FirmwareProgressTimeout;
        /// <summary>
        /// Gap between seed resends, giving resends at 2, 4 and 6 s.
        /// </summary>
        private static readonly TimeSpan FirmwareCriticalSeedRetryDelay = TimeSpan.FromSeconds(2);
        /// <summary>
        /// Pause between the end of critical isolation and the first normal write.
        /// </summary>
        private static readonly TimeSpan FirmwareCriticalSeedAckSettleDelay = TimeSpan.FromMilliseconds(250);
        /// <summary>
        /// Limit for a whole pass from state creation, including the reboot to the application.
        /// </summary>
        private static readonly TimeSpan FirmwareAbsoluteTimeout = TimeSpan.FromSeconds(180);
        /// <summary>
        /// Spacing between bootloader connect attempts.
        /// </summary>
        private static readonly TimeSpan BootloaderConnectRetryDelay = TimeSpan.FromMilliseconds(1500);
        /// <summary>
        /// Poll interval for the completion and critical-start waits.
        /// </summary>
        private static readonly TimeSpan FirmwareCompletionPollDelay = TimeSpan.FromMilliseconds(500);

        #endregion members
    }
}
