/*
 * Controls a CloudHub reached over the gateway's RPC connection on a virtual desktop server. It
 * builds two display devices and one IO device, reports the board present only in that setup, and
 * runs firmware upgrades. Upgrade closes every device and pushes two hex files from the
 * application folder to the gateway. It then reads a stream of text progress messages, updating
 * the upgrade tracker per component, until a top-level finish message reopens the devices or an
 * error message ends the run. Status packets from the IO device are handed to the base
 * controller's status processing.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Audio;
using C9CloudHub.Contracts.Device;
using C9CloudHub.Contracts.Services;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Models;
using Prism.Events;
using C9Logging.Contracts;

// The CloudHub generation the program runs (018) creates this controller in its factory and holds
// no copy of it, so this one is built on that generation's controller base and contracts.
namespace C9CloudHub.Device
{
    public class CloudHubRpcDeviceController : CloudHubDeviceControllerBase
    {
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        private readonly INotificationService _notificationService;
        private readonly ICloudHubUpgradeTracker _cloudhubUpgradeTracker;

        public CloudHubRpcDeviceController(ILogService logService, IGatewayService gatewayService,
            ITaskFactory taskFactory,
            IEventAggregator eventAggregator, IApplicationSettingsCacheService applicationSettingsCacheService,
            IDispatcherProvider dispatcherProvider, INotificationService notificationService,
            ICloudHubSettingsService cloudHubSettingsService,
            ICloudHubDeviceService cloudHubDeviceService, ICloudHubUpgradeTracker cloudhubUpgradeTracker,
            ICloudHubStatusService cloudHubStatusService, ICloudHubFirmwareSourceProvider firmwareSourceProvider,
            IApplicationParameters applicationParameters, ISystemIOService ioService, IUserPreferenceCacheService userPreferenceCacheService,
            IVdiModeService vdiModeService, IUsbChildDeviceChecker usbChildDeviceChecker
        )
            : base(logService, gatewayService, taskFactory, applicationSettingsCacheService, eventAggregator,
                dispatcherProvider, notificationService, cloudHubSettingsService, cloudHubDeviceService,
                cloudHubStatusService, firmwareSourceProvider, applicationParameters, ioService, userPreferenceCacheService, vdiModeService, usbChildDeviceChecker)
        {
            _applicationSettingsCacheService = applicationSettingsCacheService;
            _notificationService = notificationService;
            _cloudhubUpgradeTracker = cloudhubUpgradeTracker;
            // The IO device is kept in a local so its status event can be wired after the list is
            // built.
            var iodevice = new CloudHubRpcIoDevice(_logService, this, VirtualDevice.IO, taskFactory, gatewayService);
            Devices = new List<ICloudHubDevice>
            {
                new CloudHubRpcDisplayDevice(_logService, this, VirtualDevice.DisplayOne, taskFactory, gatewayService),
                new CloudHubRpcDisplayDevice(_logService, this, VirtualDevice.DisplayTwo, taskFactory, gatewayService),
                iodevice
            };
            // The handler waits synchronously on the base class's status-processing task and
            // returns its result to the device.
            iodevice.StatusDataReceived += d => ProcessStatusResponseData(d).Result;
        }

        /// <summary>
        /// These component ids prefix the per-component lines of the upgrade stream and are
        /// compared as text against the part before the colon.
        /// </summary>
        private const string CpuId = "0303";
        private const string Lcd1Id = "0304";
        private const string Lcd2Id = "0305";
        private const int ProductId = 0x0303; // 771;
        private const int VendorId = 0x2C82; // 11394



        public override Task<bool> UsbDevicePresent()
        {
            // The board counts as present only on the virtual desktop server where USB redirection
            // is off, the case in which the factory chooses this controller, so that the gateway
            // path is used.
            return Task.FromResult(VdiModeService.VdiMode == VdiMode.ServerApp && !_applicationSettingsCacheService.UseUsbRedirect);
        }


        public override async Task<bool> Upgrade(CancellationTokenSource cancellationTokenSource)
        {
            _notificationService.Publish(
                "CloudHub is updating in the background.  Your CloudHub audio devices are unavailable during this time. Do not unplug.",
                NotificationLevel.Warning);

            try
            {
                // Set for the whole upgrade and cleared in the finally block, which also runs on
                // the return paths inside the try.
                IgnoreDeviceChange = true;

                // Devices are closed before flashing, and only the success path below reopens
                // them.
                foreach (var device in Devices) device.Close();

                string mediaFilePath = AppDomain.CurrentDomain.BaseDirectory;

                // Find LCD.HEX file
                var filePaths = Directory.GetFiles(mediaFilePath, "LcdCpuFirmware.hex");
                // FirstOrDefault yields null when the file is absent from the application base
                // directory.
                var lcdCpuHexFile = filePaths.FirstOrDefault();
                // Find CPU.HEX file
                filePaths = Directory.GetFiles(mediaFilePath, "MainCpuFirmware.hex");
                var cpuHexFile = filePaths.FirstOrDefault();
                // Upgrade CPU and LCD CPUs..
                _logService.Info("CloudhubFirmwareUpgrade: Pushing Hex files to media service");
                var pushedLcdHex = await GatewayService.PushLcdHexFile(lcdCpuHexFile);
                var pushedCpuHex = await GatewayService.PushCpuHexFile(cpuHexFile);
                _logService.Info($"CloudhubFirmwareUpgrade: Lcd Result: {pushedLcdHex} Cpu Result {pushedCpuHex}");
                // Upgrading is raised even when a push failed; the finally block lowers it again.
                _cloudhubUpgradeTracker.Upgrading = true;
                // If either push failed, the stream is never started and the method falls through
                // to the failure notice at the end.
                if (pushedCpuHex && pushedLcdHex)
                {
                    _logService.Info("CloudhubFirmwareUpgrade: Firmware Upgrade starting");
                    var serverStream = GatewayService.StartRpcFirmwareUpgrade();
                    FirmwareStatus lastStatusLcd1 = FirmwareStatus.Initialise;
                    FirmwareStatus lastStatusLcd2 = FirmwareStatus.Initialise;
                    FirmwareStatus lastStatusCpu = FirmwareStatus.Initialise;
                    // Messages are awaited until the stream ends. Reaching its end without a
                    // Finished or error message leaves the method to report failure below.
                    while (await serverStream.ResponseStream.MoveNext(CancellationToken.None))
                    {
                        var data = serverStream.ResponseStream.Current.Data.Split(':');
                        // One part means a top-level message. Only one containing Finished is
                        // acted on; the rest are skipped.
                        if (data.Length == 1)
                        {
                            // Top level messages:
                            if (data[0].Contains("Finished"))
                            {
                                _logService.Info("CloudhubFirmwareUpgrade: Firmware Upgraded Successfully");
                                foreach (var device in Devices)
                                {
                                    // All three devices are reopened before the tracker and the
                                    // notification report completion.
                                    await device.OpenAsync(false, 10);
                                }

                                Thread.Sleep(TimeSpan.FromSeconds(2));
                                _cloudhubUpgradeTracker.Upgrading = false;
                                _notificationService.Publish("CloudHub update complete.", NotificationLevel.Success);
                                return true;
                            }
                        }
                        else
                        {
                            // d[0] is the payload's text before the first percent sign. For the
                            // message 0303:42.5% this gives data ["0303", "42.5%"] and d[0]
                            // "42.5".
                            var d = data[1].Split('%');
                            // Prefixes other than the three ids and [ERROR] match no case and
                            // leave every status unchanged.
                            switch (data[0])
                            {
                                // The guarded Done cases come before the plain component cases, so
                                // a payload containing Done marks that component finished at 100
                                // instead of being parsed as progress.
                                case CpuId when data[1].Contains("Done"):
                                    _cloudhubUpgradeTracker.CpuInstallProgress = 100;
                                    lastStatusCpu = FirmwareStatus.Finished;
                                    _logService.Info("CloudhubFirmwareUpgrade: Main CPU updated");
                                    break;
                                case Lcd1Id when data[1].Contains("Done"):
                                    _cloudhubUpgradeTracker.Lcd1InstallProgress = 100;
                                    lastStatusLcd1 = FirmwareStatus.Finished;
                                    _logService.Info("CloudhubFirmwareUpgrade: LCD1 updated");
                                    break;
                                case Lcd2Id when data[1].Contains("Done"):
                                    _cloudhubUpgradeTracker.Lcd2InstallProgress = 100;
                                    lastStatusLcd2 = FirmwareStatus.Finished;
                                    _logService.Info("CloudhubFirmwareUpgrade: LCD2 updated");
                                    break;
                                // The first message for the CPU only moves it to ApplyingCpu and
                                // logs, and its number is not stored. Later messages set the
                                // progress when the number parses as a float: 0303:5% followed by
                                // 0303:12% leaves progress 12. A non-Done message after Finished
                                // moves the status back to ApplyingCpu.
                                case CpuId:
                                    if (lastStatusCpu != FirmwareStatus.ApplyingCpu)
                                    {
                                        lastStatusCpu = FirmwareStatus.ApplyingCpu;
                                        _logService.Info("CloudhubFirmwareUpgrade: Installing main CPU");
                                    }
                                    else
                                    {
                                        if (float.TryParse(d[0], out var cpuProgress))
                                            _cloudhubUpgradeTracker.CpuInstallProgress = cpuProgress;
                                    }

                                    break;
                                // LCD1 follows the same two-step pattern as the CPU case, with its
                                // own status and progress.
                                case Lcd1Id:
                                    if (lastStatusLcd1 != FirmwareStatus.ApplyingLcd1)
                                    {
                                        lastStatusLcd1 = FirmwareStatus.ApplyingLcd1;
                                        _logService.Info("CloudhubFirmwareUpgrade: Installing LCD1 CPU");
                                    }
                                    else
                                    {
                                        if (float.TryParse(d[0], out var lcd1Progress))
                                            _cloudhubUpgradeTracker.Lcd1InstallProgress = lcd1Progress;
                                    }

                                    break;
                                // LCD2 follows the same pattern with its own status and progress.
                                case Lcd2Id:
                                    if (lastStatusLcd2 != FirmwareStatus.ApplyingLcd2)
                                    {
                                        lastStatusLcd2 = FirmwareStatus.ApplyingLcd2;
                                        _logService.Info("CloudhubFirmwareUpgrade: Installing LCD2 CPU");
                                    }
                                    else
                                    {
                                        if (float.TryParse(d[0], out var lcd2Progress))
                                            _cloudhubUpgradeTracker.Lcd2InstallProgress = lcd2Progress;
                                    }

                                    break;
                                // An error line ends the upgrade at once with a failure notice.
                                // The finally block still runs, and the devices stay closed.
                                case "[ERROR]":
                                    _logService.Error("CloudhubFirmwareUpgrade: Error installing firmware - " +
                                                      data[1]);
                                    _cloudhubUpgradeTracker.Upgrading = false;
                                    _notificationService.Publish("CloudHub upgrade failed", NotificationLevel.Warning);
                                    return false;
                            }

                            // Once all three components report Done, the tracker is told the board
                            // is rebooting. The loop keeps waiting for the top-level Finished
                            // message.
                            if (lastStatusLcd1 == FirmwareStatus.Finished &&
                                lastStatusLcd2 == FirmwareStatus.Finished &&
                                lastStatusCpu == FirmwareStatus.Finished)
                                _cloudhubUpgradeTracker.UpdateIsRebooting();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions from the file search, the pushes or the stream are logged here and
                // end in the failure notice below.
                _logService.Error(e, "CloudhubFirmwareUpgrade: Exception when installing firmware - " + e.Message);
            }
            finally
            {
                IgnoreDeviceChange = false;
                _cloudhubUpgradeTracker.Upgrading = false;
            }

            // Reached when a push failed, when the stream ended without Finished, or when an
            // exception was caught.
            _notificationService.Publish("CloudHub upgrade failed", NotificationLevel.Warning);
            return false;
        }

        public override bool IsRpc => true;

        /// <summary>
        /// Returns false, so no device is opened for firmware upgrade from here; Upgrade works
        /// through the gateway stream instead.
        /// </summary>
        public override bool TryOpenForFirmwareUpgrade()
        {
            return false;
        }

        public override bool CanSetupDevices => true;
    }
}
