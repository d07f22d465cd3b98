/*
 * Connects, version-checks, upgrades and disconnects a set of CloudHub USB devices, and sends
 * serialised packets to them. The constructor relays Prism USB-change and gRPC-recovery events,
 * plus handset plug events from the IO device, into Rx subjects, then filters and throttles them;
 * USB changes are dispatched to TryConnectOrDisconnectDevice. A connect opens each device until it
 * answers a version query, compares that version with the one in fwversion.txt, may offer an
 * upgrade, and ends in ConnectCloudHubService, which sets up the view models and the device
 * service. Every connect, disconnect or upgrade replaces one shared CancellationTokenSource, so an
 * older sequence stops at its next cancellation check.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.CloudHub.Packet;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Events;
using DrameNix.Common.Models;
using DrameNix.Contracts;
using QuabeVia.Components.Settings.CloudHub;
using QuabeVia.Components.Settings.FunctionKeys;
using C9UsbLibrary.Events;
using C9UsbLibrary.Universal;
using FirmwareVersionCheckResult = QuabeVia.Components.ButtonBoard.CloudHub.FirmwareVersionCheckResult;
using Prism.Events;
using C9Logging.Contracts;
using static DrameNix.Common.DialPadState.CloudHub.CloudHubSettings;

namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    public abstract class CloudHubDeviceControllerBase : ICloudHubUpgradeableDeviceController, ICloudHubDeviceController
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IDispatcherProvider _dispatcherProvider;
        protected readonly ILogService _logService;
        private readonly INotificationService _notificationService;
        private readonly ICloudHubSettingsService _cloudHubSettingsService;
        private readonly ICloudHubDeviceService _cloudHubDeviceService;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        private readonly IApplicationParameters _applicationParameters;
        private readonly ISystemIOService _ioService;
        private readonly ICloudHubVersionMismatchSettingsViewModel _cloudHubVersionMismatchSettingsViewModel;
        private readonly ICloudHubSettingsViewModel _viewModel;
        private readonly IFunctionKeySettingsViewModel _fkeyViewModel;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        
        /// <summary>
        /// Receives every UsbDeviceChanged payload relayed from Prism; the Rx chain built in the
        /// constructor decides which of them reach the dispatcher.
        /// </summary>
        private readonly Subject<DeviceInfo> _deviceChangedObservable = new Subject<DeviceInfo>();
        /// <summary>
        /// Fed by GRpcRecoveryDone and throttled by 1.5 s, so a burst of recovery notices leads to
        /// a single refresh and keep-alive restart.
        /// </summary>
        private readonly Subject<string> _gRpcRecoveryDoneObservable = new Subject<string>();
        /// <summary>
        /// Fed by OnHandsetPlugChanged from the IO device; the constructor splits it into two
        /// streams of plug codes, each throttled by 250 ms.
        /// </summary>
        private readonly Subject<PlugEventCodes> _cloudSetChangedObservable = new Subject<PlugEventCodes>();
        
        /// <summary>
        /// Re-entrancy guard for ProcessStatusResponseData. While one speaker reset is waiting out
        /// its delay, further fault packets are reported as not handled.
        /// </summary>
        private bool _processing = false;
        /// <summary>
        /// Counts recent speaker faults. ProcessStatusResponseData raises it for faults that come
        /// close together and lowers it for spaced ones, then uses it to choose the reset delay.
        /// </summary>
        private int _speakerResetCounter = 0;
        /// <summary>
        /// Shared by connect, disconnect and both upgrade paths. Each of them cancels and disposes
        /// the previous source before installing a new one, which also ends any pending delay of
        /// the earlier sequence.
        /// </summary>
        private CancellationTokenSource _initDeviceTokenSource;
        /// <summary>
        /// Time of the previous speaker fault. It is null until the first fault, which
        /// ProcessStatusResponseData then treats as a rapid repeat.
        /// </summary>
        private DateTime? _lastSpeakerReset = null;
        /// <summary>
        /// Implemented by derived classes. Both callers only use the result to decide whether to
        /// log the completion KPI, and then read the device version again.
        /// </summary>
        public abstract Task<bool> Upgrade(CancellationTokenSource cancellationTokenSource);

        public abstract bool IsRpc { get; }
        public abstract bool CanSetupDevices { get; }
        /// <summary>
        /// Checked before every connect and the manual upgrade; false makes those calls return
        /// without touching the devices.
        /// </summary>
        public abstract bool UsbDevicePresent();

        protected ITaskFactory TaskFactory { get; }
        public IGatewayService GatewayService { get; }
        public IVdiModeService VdiModeService { get; }

        /// <summary>
        /// Stores the dependencies and wires the event pipelines. The handset pipelines are built
        /// unconditionally, while the USB and recovery subjects only receive data when the Prism
        /// relays below are registered.
        /// </summary>
        public CloudHubDeviceControllerBase(ILogService logService, 
            IGatewayService gatewayService,
            ITaskFactory taskFactory,
            IApplicationSettingsCacheService applicationSettingsCacheService,
            IEventAggregator eventAggregator,
            IDispatcherProvider dispatcherProvider, 
            INotificationService notificationService,
            ICloudHubSettingsService cloudHubSettingsService,
            ICloudHubDeviceService cloudHubDeviceService,
            ICloudHubVersionMismatchSettingsViewModel cloudHubVersionMismatchSettingsViewModel,
            ICloudHubSettingsViewModel viewModel,
            IFunctionKeySettingsViewModel fkeyViewModel,
            IApplicationParameters applicationParameters,
            ISystemIOService ioService,
            IUserPreferenceCacheService userPreferenceCacheService,
            IVdiModeService vdiModeService)
        {
            _logService = logService;
            TaskFactory = taskFactory;
            GatewayService = gatewayService;
            VdiModeService = vdiModeService;
            _applicationSettingsCacheService = applicationSettingsCacheService;
            _applicationParameters = applicationParameters;
            _ioService = ioService;
            _userPreferenceCacheService = userPreferenceCacheService;

            // With CloudHub connection disabled, no Prism events are relayed, so the USB-change
            // and recovery pipelines below stay idle.
            if (!_applicationParameters.DisableCloudHubConnection)
            {
                eventAggregator.GetEvent<UsbDeviceChanged>().Subscribe(info => _deviceChangedObservable.OnNext(info));
                eventAggregator.GetEvent<GRpcRecoveryDone>().Subscribe(info => _gRpcRecoveryDoneObservable.OnNext(info));
            }
            _eventAggregator = eventAggregator;
            _dispatcherProvider = dispatcherProvider;
            _notificationService = notificationService;
            _cloudHubSettingsService = cloudHubSettingsService;
            _cloudHubDeviceService = cloudHubDeviceService;
            _cloudHubVersionMismatchSettingsViewModel = cloudHubVersionMismatchSettingsViewModel;
            _viewModel = viewModel;
            _fkeyViewModel = fkeyViewModel;

            // An event passes only when all of these hold: TryInitializeDevice has enabled events,
            // derived code is not ignoring changes, and both product and vendor ID match some
            // device in Devices. Unrelated USB hardware is dropped here.
            _deviceChangedObservable.Where(d => _enableUsbEvent
                                                && !IgnoreDeviceChange
                                                && d!= null && Devices.Any(device => device.ProductId == d.ProductId && device.VendorId == d.VendorId))
                .Subscribe(deviceInfo =>
                   {
                       _logService.Info($"CloudHub USB Event - Device: {deviceInfo}");

                       // The lookup is by product ID only; the filter above has already required a
                       // product and vendor match for some device.
                       var device = Devices.FirstOrDefault(d => d.ProductId == deviceInfo.ProductId);
                       if (device != null)
                       {
                           // BeginInvoke only queues the work, so the awaited connect or
                           // disconnect finishes on the dispatcher after this Rx callback has
                           // returned.
                           _dispatcherProvider.Dispatcher.BeginInvoke(new Action(async () =>
                           {
                               // The device's USB state is updated before the All checks below
                               // read IsOnUsb and IsConnected.
                               if (deviceInfo.IsAdded)
                                   device.UsbAdded();

                               if (!deviceInfo.IsAdded)
                               {
                                   device.UsbRemoved();
                                   if (device.IsConnected)
                                   {
                                       // Closing leaves the stale handles unused. PossiblyReset
                                       // then forces a reconnect once the device is back, even
                                       // though the service still reports itself as connected.
                                       device.Close();

                                       // Re-plug behavior detected where device is re-attached as removed and then added
                                       // When device is removed and readded, the handles will be pointing to a closed device that will no longer receive messages
                                       if (CloudHubService?.IsConnected == true)
                                           CloudHubService.PossiblyReset = true;
                                   }
                               }

                               // A connect is triggered only when every device is on USB and the
                               // service is either not connected or flagged as possibly reset.
                               // Clearing the flag first stops a later event from treating the
                               // same re-plug as another reset.
                               if (Devices.All(d => d.IsOnUsb))
                               {
                                   // With no service set, both null-conditional comparisons are
                                   // false, so nothing connects before Init.
                                   if (CloudHubService?.IsConnected == false || CloudHubService?.PossiblyReset == true)
                                   {
                                       _logService.Info($"Connecting - Triggering Device: {device.Device} - Reset flag: {CloudHubService.PossiblyReset}");

                                       CloudHubService.PossiblyReset = false;
                                       
                                       await TryConnectOrDisconnectDevice(true, false);
                                   }
                               }

                               // A disconnect runs when no device is connected any more but the
                               // service still counts as connected, for example after the last
                               // removal closed its device above.
                               if (Devices.All(d => !d.IsConnected))
                               {
                                   if (CloudHubService?.IsConnected == true)
                                   {
                                       // If previously connected was due to being reconnected we must reset this flag so repeated triggers don't interpete this as a error state
                                       CloudHubService.PossiblyReset = false;

                                       await TryConnectOrDisconnectDevice(false, false);
                                   }
                               }
                           }));
                       }

                   });

            // Throttle forwards an event only after 250 ms with no newer event on the same stream,
            // so a bouncing plug contact yields just its final state. The callback runs on Rx's
            // default scheduler, not on the dispatcher.
            _cloudSetChangedObservable
                .Where(e => e == PlugEventCodes.CloudSetLHPlugged || e == PlugEventCodes.CloudSetLHUnplugged)
                .Throttle(TimeSpan.FromMilliseconds(250))
                .Subscribe(async plugEvent =>
                {
                    _cloudHubDeviceService.UpdateRightCloudSetPlugStatus(plugEvent == PlugEventCodes.CloudSetLHPlugged);
                });

            _cloudSetChangedObservable
                .Where(e => e == PlugEventCodes.CloudSetRHPlugged|| e == PlugEventCodes.CloudSetRHUnplugged)
                .Throttle(TimeSpan.FromMilliseconds(250))
                .Subscribe(async plugEvent =>
                {
                    _cloudHubDeviceService.UpdateLeftCloudSetPlugStatus(plugEvent == PlugEventCodes.CloudSetRHPlugged);
                });
            
            // The rows are redrawn and keep-alive is re-enabled on the service 1.5 s after the
            // last recovery notice. With no service set yet, both calls are skipped.
            _gRpcRecoveryDoneObservable
                .Throttle(TimeSpan.FromMilliseconds(1500))
                .Subscribe(s =>
                {
                    // After recovery the rows have to be refreshed again
                    CloudHubService?.ModeFactory.CurrentMode.RefreshAll(CloudHubService);
                    CloudHubService?.ToggleKeepAlive(true);
                });
        }

        /// <summary>
        /// Set by derived classes. While it is true, the constructor's filter drops every USB
        /// change event.
        /// </summary>
        protected bool IgnoreDeviceChange { get; set; }

        /// <summary>
        /// Must run before any connect, disconnect or log-off, because those paths use
        /// CloudHubService without a null check.
        /// </summary>
        public void Init(ICloudHubService cloudHubService)
        {
            CloudHubService = cloudHubService;
        }

        public ICloudHubService CloudHubService { get; private set; }

        /// <summary>
        /// Filled by the derived class. Sends, opens and the USB event filter all enumerate it, so
        /// it must be set before events are enabled.
        /// </summary>
        public IList<ICloudHubDevice> Devices { get; protected set; }

        /// <summary>
        /// Serialises the packet and routes it to the display device that matches the virtual
        /// device. This overload also catches and logs serialisation failures.
        /// </summary>
        public void SendToDevice(VirtualDevice device, PageUsbPacket packet)
        {
            var bytes = packet.ToBytes().ToArray();
            try
            {
                SendToDevice(device, bytes);
                _logService.Trace($"Cloudhub PageUsbPacket sent to device={device}, deviceType={device.GetType()}");
            }
            catch (Exception ex)
            {
                _logService.Error(ex, "SendToDevice packet failed");
            }
        }

        /// <summary>
        /// Routed the same way as the page overload, but an exception from ToBytes propagates to
        /// the caller. Send failures are still caught by the private byte overload.
        /// </summary>
        public void SendToDevice(VirtualDevice device, ButtonUsbPacket packet)
        {
            var bytes = packet.ToBytes().ToArray();
            SendToDevice(device, bytes);
            _logService.Trace($"Cloudhub ButtonUsbPacket sent to device={device}, deviceType={device.GetType()}");
        }

        public void SendToDevice(VirtualDevice device, ButtonSimpleUsbPacket packet)
        {
            var bytes = packet.ToBytes().ToArray();
            SendToDevice(device, bytes);
            _logService.Trace($"Cloudhub ButtonSimpleUsbPacket sent to device={device}, deviceType={device.GetType()}");
        }

        public void SendToDevice(VirtualDevice device, HistoryButtonUsbPacket packet)
        {
            var bytes = packet.ToBytes().ToArray();
            SendToDevice(device, bytes);
            _logService.Trace($"Cloudhub HistoryButtonUsbPacket sent to device={device}, deviceType={device.GetType()}");
        }

        public void SendToDevice(VirtualDevice device, RemoveButtonPacket packet)
        {
            var bytes = packet.ToBytes().ToArray();
            SendToDevice(device, bytes);
            _logService.Trace($"Cloudhub RemoveButtonPacket sent to device={device}, deviceType={device.GetType()}");
        }


        public void SendToDevice(VirtualDevice device, SimpleCallWellUsbPacket packet)
        {
            var bytes = packet.ToBytes().ToArray();
            SendToDevice(device, bytes);
            _logService.Trace($"Cloudhub SimpleCallWellUsbPacket sent to device={device}, deviceType={device.GetType()}");
        }

        public void SendToDevice(VirtualDevice device, RowUsbPacket packet)
        {
            var bytes = packet.ToBytes().ToArray();
            SendToDevice(device, bytes);
            _logService.Trace($"Cloudhub RowUsbPacket sent to device={device}, deviceType={device.GetType()}");
        }

        public void SendToDevice(VirtualDevice device, VolumeUsbPacket packet)
        {
            var bytes = packet.ToBytes().ToArray();
            SendToDevice(device, bytes);
            _logService.Trace($"Cloudhub VolumeUsbPacket sent to device={device}, deviceType={device.GetType()}");
        }

        /// <summary>
        /// A blank row serialises into several byte chunks, and each chunk is sent as its own
        /// write, in order.
        /// </summary>
        public void SendToDevice(VirtualDevice device, BlankRowPacket packet)
        {
            foreach (var bytes in packet.ToBytes())
            {
                var array = bytes.ToArray();
                SendToDevice(device, array);
                _logService.Trace($"Cloudhub BlankRowPacket sent to device={device}, deviceType={device.GetType()}");
            }
        }

        public void SendToDevice(VirtualDevice device, BannerUsbPacket packet)
        {
            var bytes = packet.ToBytes().ToArray();
            SendToDevice(device, bytes);
            _logService.Trace($"Cloudhub BannerUsbPacket sent to device={device}, deviceType={device.GetType()}");
        }

        /// <summary>
        /// LED packets go to the first IO device rather than to a display device. With no IO device
        /// nothing is sent, but the trace line is still written with null fields.
        /// </summary>
        public void SendToDevice(LedUsbPacket packet)
        {
            var ioDevice = Devices.OfType<ICloudHubIODevice>().FirstOrDefault();
            var bytes = packet.ToBytes().ToArray();
            ioDevice?.SendToDevice(bytes);
            _logService.Trace($"Cloudhub LedUsbPacket sent to device={ioDevice?.Device}, deviceType={ioDevice?.GetType()}");
        }

        /// <summary>
        /// Amp reset and mic toggle are both registration packets, so they go to the IO device with
        /// the trigger packet in front.
        /// </summary>
        public void ResetInternalAmp(RegistrationUsbPacket packet)
        {
            SendRegistrationPacketToIoDevice(packet);
            _logService.Trace("Cloudhub RegistrationUsbPacket sent to IoDevice, ResetInternalAmp.");
        }

        public void ToggleMic(RegistrationUsbPacket micPacket)
        {
            SendRegistrationPacketToIoDevice(micPacket);
            _logService.Trace("Cloudhub MicRegistrationUsbPacket sent to IoDevice, ToggleMic.");
        }

        /// <summary>
        /// Manual upgrade path: opens any closed device and gives up with an error if one stays
        /// closed. It then runs Upgrade with a fresh token and reconnects using a post-install
        /// version check.
        /// </summary>
        public async Task UpgradeFirmwareFromViewModel()
        {
            _logService.Info("Cloudhub: Upgrading Cloudhub from settings");

            if (!UsbDevicePresent())
                return;

            var disconnectedDevices = Devices.Where(d => !d.IsConnected);
            foreach (var disconnectedDevice in disconnectedDevices)
            {
                // This is a plain OpenAsync, without the retrying version handshake that the
                // connect path uses.
                await disconnectedDevice.OpenAsync(false, 10);
            }
            
            if (Devices.Any(d => !d.IsConnected))
            {
                _notificationService.Publish("Can't establish stable CloudHub device connection, device setup failed", NotificationLevel.Error, true);
                return;
            }
            
            // need fresh source, issue a cancel then dispose it
            _initDeviceTokenSource?.Cancel();
            _initDeviceTokenSource?.Dispose();

            _initDeviceTokenSource = new CancellationTokenSource();
            var localTokenSource = _initDeviceTokenSource;
            
            // Handset events are detached for the upgrade. ConnectCloudHubService reattaches them
            // only when the resulting version supports plug detection.
            var ioDevice = GetIODevice();
            if (ioDevice != null)
                ioDevice.HandsetPlugChanged -= OnHandsetPlugChanged;
            
            var upgraded = await Upgrade(localTokenSource);
            if (upgraded)
            {
                _logService.Kpi("User Completed Firmware Update");
            }

            // Passing isPostInstall as true makes IsUpgradeRequired ignore the configured
            // override, so the version actually on the device decides the connect mode.
            FirmwareVersionCheckResult versionCheckResult = await IsUpgradeRequired(_initDeviceTokenSource, true);
            await ConnectCloudHubService(_initDeviceTokenSource, versionCheckResult, false);
        }

        /// <summary>
        /// With connect true it runs the full open, version check, optional upgrade prompt and
        /// connect. With connect false it closes every open device and clears the service and
        /// view-model state. On connect, onLogin also marks every device as added and is passed
        /// through to the final ConnectCloudHub.
        /// </summary>
        public async Task TryConnectOrDisconnectDevice(bool connect, bool onLogin)
        {
            _logService.Debug("TryConnectOrDisconnect CloudHub Device: " + connect);
            
            // Disconnect is also called by _USBEvent.
            if (connect)
            {
                // Nothing is cancelled when the hardware is absent or connection is disabled, so
                // any sequence already running keeps going.
                if (!UsbDevicePresent() || _applicationParameters.DisableCloudHubConnection)
                {
                    return;
                }
                
                // need fresh source, issue a cancel then dispose it
                _initDeviceTokenSource?.Cancel();
                _initDeviceTokenSource?.Dispose();

                _initDeviceTokenSource = new CancellationTokenSource();
                // The local copy lets this sequence and its notification callbacks test their own
                // source, even after a later call replaces the field.
                var localTokenSource = _initDeviceTokenSource;

                // Need to open the device at this point so that we are able to check the main CPU version
                var disconnectedDevices = Devices.Where(d => !d.IsConnected);
                // Each closed device is opened with the version handshake, one after another, so
                // the total wait can reach the sum of their open timeouts.
                foreach (var disconnectedDevice in disconnectedDevices)
                {
                    await OpenDeviceWithResponseAsync(disconnectedDevice, localTokenSource);
                }

                if (Devices.Any(d => !d.IsConnected))
                {
                    // A VDI session without USB redirection, for a user not previously seen with a
                    // CloudHub, is expected to lack the device and is only logged. Any other
                    // failure to open raises an error notification.
                    if (VdiModeService.VdiMode == VdiMode.Vdi
                        && !_applicationSettingsCacheService.UseUsbRedirect
                        && !_userPreferenceCacheService.General.ExpectedCloudHub)
                    {
                        _logService.Info($"CloudHub not opened, " +
                                         $"VDI={VdiModeService.VdiMode}, " +
                                         $"UseUsbRedirect={_applicationSettingsCacheService.UseUsbRedirect}, " +
                                         $"ExpectedCloudHub={_userPreferenceCacheService.General.ExpectedCloudHub}");
                        return;
                    }
                    else
                    {
                        _notificationService.Publish("Can't establish stable CloudHub device connection, device setup failed", NotificationLevel.Error, true);
                        return;
                    }
                }

                // To prevent keep-alive keeping the registry highlighted when launch with it.
                ToggleKeepAlive(enable: false, timeSpanInSeconds: 44);

                // Keep-alive has just been switched off; the 44 s value is not sent, because only
                // an enable writes data. A cancellation during this check means a newer call took
                // over, so this sequence only warns if a device dropped and then returns.
                var versionCheckResult = await IsUpgradeRequired(localTokenSource);
                if (localTokenSource.IsCancellationRequested)
                {
                    if (Devices.Any(d => !d.IsConnected))
                        _notificationService.Publish("CloudHub connection is interrupted", NotificationLevel.Warning, true);

                    return;
                }

                // If nothing launches from this response, keep things closed.
                if (!versionCheckResult.DeviceDetected)
                    return;

                // On login every device is marked as added, because TryInitializeDevice runs
                // before USB events are enabled, so no add event has been handled yet.
                if (onLogin)
                {
                    foreach (var vm in Devices)
                        vm.UsbAdded();
                }
                var hardwareVersion = versionCheckResult.HardwareFirmwareVersion;
                // Recorded now so the service already has the version while the user is still
                // deciding on an upgrade.
                CloudHubService.CloudHubFirmwareVersion = hardwareVersion;

                // The notification offers Update or Skip, and both actions run on the dispatcher
                // and finish in ConnectCloudHubService. The call after this if-chain also runs at
                // once, so the service first connects in firmware-mismatch mode while the prompt
                // is open.
                if (versionCheckResult.RequireUpgrade)
                {
                    _notificationService.Publish(
                        "Update available. Choosing to update now will temporarily make your CloudHub devices unavailable but you can continue using DORBEDEX Trader.",
                        "Update",
                        string.Empty,
                        () =>
                        {
                            _logService.Kpi("User Started Firmware Update");
                            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(async () =>
                            {
                                // The handset handler is detached during the upgrade, as from settings.
                                var ioDevice = GetIODevice();
                                if (ioDevice != null)
                                    ioDevice.HandsetPlugChanged -= OnHandsetPlugChanged;

                                // Uses the token source captured when the prompt was raised. If a
                                // later connect or disconnect has cancelled it,
                                // ConnectCloudHubService returns at its first check.
                                var upgraded = await Upgrade(localTokenSource);
                                if (upgraded)
                                {
                                    _logService.Kpi("User Completed Firmware Update");
                                }

                                // The version is read again without the override, so a successful
                                // upgrade switches the connect mode to Application.
                                var postUpgradeResult = await IsUpgradeRequired(localTokenSource, true);
                                await ConnectCloudHubService(localTokenSource, postUpgradeResult, onLogin);
                            }));
                        },
                        NotificationLevel.Warning,
                        autoClose: false,
                        skippable: true,
                        skipAction: () =>
                        {
                            _logService.Kpi("User Skipped Firmware Update");
                            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(async () =>
                            {
                                // Skipping connects with the original result, where RequireUpgrade
                                // keeps the devices in firmware-mismatch mode.
                                await ConnectCloudHubService(localTokenSource, versionCheckResult, onLogin);
                            }));
                        });
                }
                else if (versionCheckResult.CurrentVersionFailedToReturn)
                {
                    // Version read failures are reported, but they do not stop the connect below,
                    // which runs in the mode that ConnectCloudHubService derives.
                    _notificationService.Publish(
                        "Unable to retrieve current CloudHub firmware version. Your CloudHub is offline and only can be used as an audio device. Please contact help desk.",
                        NotificationLevel.Error, true);
                }
                else if (versionCheckResult.TargetVersionFailedToReturn)
                {
                    // A missing target leaves RequireUpgrade false, so ConnectCloudHubService
                    // treats the version as matched and uses Application mode.
                    _notificationService.Publish(
                        "Unable to retrieve target CloudHub firmware version. Your CloudHub is offline and only can be used as an audio device. Please contact help desk.",
                        NotificationLevel.Error, true);
                }

                // Trigger the rest, including showing up the tabs
                await ConnectCloudHubService(localTokenSource, versionCheckResult, onLogin);
            }
            else
            {
                // ReSharper disable once MethodHasAsyncOverload
                _initDeviceTokenSource?.Cancel();
                // ReSharper disable once MethodHasAsyncOverload
                _initDeviceTokenSource?.Dispose();

                // A fresh source is installed so that the next connect or disconnect can cut the
                // 3-second delay below short.
                _initDeviceTokenSource = new CancellationTokenSource();
                var localTokenSource = _initDeviceTokenSource;

                var onlineDevices = Devices.Where(d => d.IsConnected);
                foreach (var onlineDevice in onlineDevices)
                {
                    // The handset handler is removed only from the LCD1 device, matching
                    // CloseOnLogOff.
                    if (onlineDevice.Device == VirtualDevice.LCD1)
                        onlineDevice.HandsetPlugChanged -= OnHandsetPlugChanged;
                    onlineDevice.Close();
                }

                // Service and view-model state are cleared before the delay, so the CloudHub
                // settings are hidden at once.
                CloudHubService.DisconnectDevice(this);
                SetupViewmodels(false, false, string.Empty, string.Empty, true);

                // On reset behavior, we need to delay the reconnection.
                try
                {
                    // A newer call that cancels this source during the 3 s wait ends the method
                    // before DisconnectCloudHub, so a quick re-plug does not tear down the device
                    // service.
                    await Task.Delay(TimeSpan.FromSeconds(3), localTokenSource.Token);
                }
                catch
                {
                    return;
                }
                _cloudHubDeviceService?.DisconnectCloudHub();
            }
        }

        /// <summary>
        /// Final connect step shared by the connect path, both prompt actions and the manual
        /// upgrade. It builds the tabs and view models, loads function keys and firmware settings,
        /// reads the handset state, waits 3 s and then connects the device service. A cancellation
        /// stops it at the checks between these steps.
        /// </summary>
        private async Task ConnectCloudHubService(CancellationTokenSource localTokenSource,
            FirmwareVersionCheckResult versionCheckResult, bool onLogin)
        {
            if (localTokenSource.IsCancellationRequested)
            {
                return;
            }
            // Matched means a device was detected, its version was read and no upgrade is
            // required; a missing target version does not count against it. Example: version read,
            // target file missing, RequireUpgrade false, Application mode.
            var versionMatched = versionCheckResult.DeviceDetected && !versionCheckResult.CurrentVersionFailedToReturn && !versionCheckResult.RequireUpgrade;
            var hardwareVersion = versionCheckResult.HardwareFirmwareVersion;

            CloudHubService.CloudHubFirmwareVersion = hardwareVersion;
            //1. Build UI tabs
            CloudHubService.ConnectDevice(this, versionMatched ? CloudHubDeviceConnectMode.Application : CloudHubDeviceConnectMode.FirmwareVersionMismatch);
            //2. Setup other VMs
            SetupViewmodels(versionMatched, versionCheckResult.CurrentVersionFailedToReturn || versionCheckResult.TargetVersionFailedToReturn, versionCheckResult.HardwareFirmwareVersion, versionCheckResult.RequiredFirmwareVersion);

            // Checked again because the steps above still run after a cancellation; in that case
            // the tabs and view models are built, but nothing is connected.
            if (!localTokenSource.IsCancellationRequested)
            {
                //3. Setup the function keys mapping from cached setting
                //Need to do this prior to connecting cloudhub device as cached settings contain settings that need to be in place
                //when device reports its status during connection process
                await _cloudHubSettingsService.LoadFunctionKeys();

                await _cloudHubSettingsService.SetupFirmwareVersion(hardwareVersion);

                // v0.0.36 and above support handset plug/unplug detection
                var isLeftCloudSetConnected = false;
                var isRightCloudSetConnected = false;

                // The && keeps new Version from parsing "Unknown", which IsUpgradeRequired stores
                // when the version read failed.
                if (!versionCheckResult.CurrentVersionFailedToReturn && new Version(hardwareVersion) >= new Version("0.0.36"))
                {
                    // Each side is queried through SendInfoPacketToDevice, and any failure or
                    // timeout counts as not plugged.
                    isLeftCloudSetConnected = await GetHandsetStatus(true);
                    isRightCloudSetConnected = await GetHandsetStatus(false);

                    var ioDevice = GetIODevice();
                    if (ioDevice != null)
                    {
                        // Removing the handler before adding it keeps at most one subscription,
                        // however many times a connect runs.
                        ioDevice.HandsetPlugChanged -= OnHandsetPlugChanged;
                        ioDevice.HandsetPlugChanged += OnHandsetPlugChanged;
                    }
                }

                //4. Delay before connecting
                try
                {
                    // A cancelled or failed delay ends the method here, so only the newest
                    // sequence reaches ConnectCloudHub.
                    await TaskFactory.Delay(TimeSpan.FromSeconds(3), localTokenSource.Token);
                }
                catch
                {
                    return;
                }
                //5. Connect to CloudHub
                _cloudHubDeviceService.ConnectCloudHub(versionMatched ? CloudHubDeviceConnectMode.Application : CloudHubDeviceConnectMode.FirmwareVersionMismatch, 
                    onLogin, isLeftCloudSetConnected, isRightCloudSetConnected);
            }
        }

        /// <summary>
        /// Only pushes the code into the subject; throttling and the status updates happen in the
        /// constructor's pipelines.
        /// </summary>
        private void OnHandsetPlugChanged(PlugEventCodes plugEvent)
        {
            _cloudSetChangedObservable.OnNext(plugEvent);
        }

        /// <summary>
        /// Asks the IO device for one handset's status. It returns true only when the reply equals
        /// the plugged code paired with the command sent; a null reply, a timeout or an exception
        /// gives false.
        /// </summary>
        private async Task<bool> GetHandsetStatus(bool lhs)
        {
            try
            {
                var result = await SendInfoPacketToDevice(new InfoUsbPacket(DeviceComponent.CloudHub,
                    lhs ? RegistrationCommandCodes.GetCloudSetRHStatus : RegistrationCommandCodes.GetCloudSetLHStatus));
                if (result.HasValue)
                {
                    return lhs ? 
                        result.Value == PlugEventCodes.CloudSetRHPlugged : 
                        result.Value == PlugEventCodes.CloudSetLHPlugged;
                }
                
                _logService.Error($"Cloudhub device returned empty handset status result");
                return false;
            }
            catch (Exception e)
            {
                _logService.Error(e, "Failed to obtain handset result");
                return false;
            }
        }

        /// <summary>
        /// Sends a trigger packet, waits 200 ms, sends the info packet and waits up to 2 s for the
        /// first CloudHub-component reply. It returns that reply's first non-zero payload byte as a
        /// plug code, or null when there is no IO device or no reply arrives.
        /// </summary>
        public async Task<PlugEventCodes?> SendInfoPacketToDevice(InfoUsbPacket packet)
        {
            var ioDevice = Devices.OfType<ICloudHubIODevice>().FirstOrDefault();
            if (ioDevice == null)
                return null;
            
            // For get version request always send trigger packets before sending info packets
            var triggerPacket = new RegistrationPageUsbPacket(true);
            ioDevice.SendToDevice(triggerPacket.ToBytes().ToArray());

            await TaskFactory.Delay(TimeSpan.FromMilliseconds(200)); // We need to have a 200ms latch between send again.

            var tcs = new TaskCompletionSource<DataReceivedArgs>();
            // Expected response data
            Func<DataReceivedArgs, bool> GetResponseData = data =>
            {
                // Any packet whose component is CloudHub completes the wait, whatever it answers,
                // so the first such packet after the send is taken as the reply.
                if (data.ToPacket().Component == DeviceComponent.CloudHub)
                {
                    tcs.SetResult(data);
                    return true;
                }

                return false;
            };
            
            // The handler is subscribed before the send so a fast reply is not missed, and it is
            // removed after the wait whether or not a reply came.
            ioDevice.DataReceived += GetResponseData;
            ioDevice.SendToDevice(packet.ToBytes().ToArray());
            _logService.Trace(
                $"Cloudhub RegistrationInfoUsbPacket sent to {ioDevice?.Device}, deviceType={ioDevice?.GetType()}, SendRegistrationInfoPacketToIoDevice.");
            await TaskFactory.WhenAny(
                tcs.Task,
                TaskFactory.Delay(TimeSpan.FromSeconds(2)));

            ioDevice.DataReceived -= GetResponseData;

            if (tcs.Task.IsCompleted)
            {
                // Takes at most 60 bytes after the first three and drops zeros. Example: payload
                // bytes 0, 0, 5, 0 give [5], so the code is 5. If all of them are zero the array
                // is empty and indexing throws, which GetHandsetStatus turns into false.
                byte[] response = tcs.Task.Result.Data
                    .Skip(3).Take(60).Where(b => b != 0).ToArray();
                return (PlugEventCodes)response[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// With disable true it hides the settings and firmware pages and marks the service
        /// disconnected. Otherwise it marks the service connected and shows either the application
        /// settings or the firmware-mismatch page, depending on versionMatched.
        /// </summary>
        private void SetupViewmodels(bool versionMatched, bool versionRetrieveError, string currentVersion, string targetVersion, bool disable = false)
        {
            if (disable)
            {
                // Application Settings
                _viewModel.Enabled = false;
                _viewModel.Visible = false;
                CloudHubService.IsConnected = false;

                // Function Key Settings
                _fkeyViewModel.CloudHubOn = false;

                // Firmware Upgrade Settings
                _cloudHubVersionMismatchSettingsViewModel.Enabled = false;
                _cloudHubVersionMismatchSettingsViewModel.Visible = false;

                return;
            }

            // Application Settings
            _viewModel.Enabled = versionMatched;
            _viewModel.Visible = versionMatched;
            CloudHubService.IsConnected = true;

            // Function Key Settings
            _fkeyViewModel.CloudHubOn = versionMatched;

            // Firmware Upgrade Settings
            _cloudHubVersionMismatchSettingsViewModel.Enabled = !versionMatched;
            _cloudHubVersionMismatchSettingsViewModel.Visible = !versionMatched;
            // The mismatch page receives both version strings, the retrieval-error flag and a
            // reference to this controller.
            _cloudHubVersionMismatchSettingsViewModel.CurrentFirmwareVersion = currentVersion;
            _cloudHubVersionMismatchSettingsViewModel.NeededFirmwareVersion = targetVersion;
            _cloudHubVersionMismatchSettingsViewModel.VersionRetrieveError = versionRetrieveError;
            _cloudHubVersionMismatchSettingsViewModel.DeviceController = this;
        }

        /// <summary>
        /// Bootloader packets go to the IO device without a trigger packet, unlike registration
        /// packets. Errors are logged, not thrown.
        /// </summary>
        public void SendBootloaderPacketToIoDevice(BootloaderUsbPacket packet)
        {
            try
            {
                var ioDevice = Devices.OfType<ICloudHubIODevice>().FirstOrDefault();
                if (ioDevice == null)
                    return;

                ioDevice?.SendToDevice(packet.ToBytes().ToArray());
                _logService.Trace($"Cloudhub BootLoaderUsbPacket sent to {ioDevice?.Device}, deviceType={ioDevice?.GetType()}, SendBootLoaderPacketToIoDevice.");
            }
            catch (Exception ex)
            {
                _logService.Error(ex, "SendPacketToIoDevice failed");
            }
        }

        /// <summary>
        /// Same as the IO variant, but for a caller-chosen device; a null device sends nothing.
        /// </summary>
        public void SendBootloaderPacketToDevice(BootloaderUsbPacket packet, ICloudHubDevice device)
        {
            try
            {
                if (device == null)
                    return;

                device?.SendToDevice(packet.ToBytes().ToArray());
                _logService.Trace($"Cloudhub BootLoaderUsbPacket sent to {device?.Device}, deviceType={device?.GetType()}, SendBootLoaderPacketToDisplayDevice.");
            }
            catch (Exception ex)
            {
                _logService.Error(ex, "SendBootloaderPacketToDevice failed");
            }
        }

        /// <summary>
        /// False until TryInitializeDevice has made its attempt, and false again after OnLogOff. It
        /// gates the USB change pipeline in the constructor.
        /// </summary>
        private bool _enableUsbEvent = false;

        /// <summary>
        /// The trigger packet always goes to the same device right before the registration packet.
        /// Keep-alive, amp reset and mic toggle all rely on this pairing.
        /// </summary>
        public void SendRegistrationPacketToIoDevice(RegistrationUsbPacket packet)
        {
            try
            {
                var ioDevice = Devices.OfType<ICloudHubIODevice>().FirstOrDefault();
                if (ioDevice == null)
                    return;
                
                // For registration packets we always need to send trigger packets before sending information packets
                var triggerPacket = new RegistrationPageUsbPacket(true);
                ioDevice?.SendToDevice(triggerPacket.ToBytes().ToArray());
                ioDevice?.SendToDevice(packet.ToBytes().ToArray());
                _logService.Trace($"Cloudhub RegistrationUsbPacket sent to {ioDevice?.Device}, deviceType={ioDevice?.GetType()}, SendRegistrationPacketToIoDevice.");
            }
            catch (Exception ex)
            {
                _logService.Error(ex, "SendRegistrationPacketToIoDevice failed");
            }
        }

        /// <summary>
        /// LCD variant of the same trigger-then-packet pairing, sent to the device the caller
        /// gives.
        /// </summary>
        public void SendRegistrationPacketToLcdDevice(RegistrationUsbPacketLcd packet, ICloudHubDevice device)
        {
            try
            {
                if (device == null)
                    return;

                // For registration packets we always need to send trigger packets before sending information packets
                var triggerPacket = new RegistrationPageUsbPacket(true);
                device?.SendToDevice(triggerPacket.ToBytes().ToArray());
                device?.SendToDevice(packet.ToBytes().ToArray());
                _logService.Trace($"Cloudhub RegistrationUsbPacket sent to {device?.Device}, deviceType={device?.GetType()}, SendRegistrationPacketToLcdDevice.");
            }
            catch (Exception ex)
            {
                _logService.Error(ex, "SendRegistrationPacketToLcdDevice failed");
            }
        }

        /// <summary>
        /// Only connected display devices receive the packet. A single try surrounds the whole
        /// loop, so an exception on one device skips the devices after it.
        /// </summary>
        private void SendRegistrationPacketToDisplayDevices(RegistrationUsbPacket packet)
        {
            try
            {
                foreach (var displayDevice in Devices.OfType<ICloudHubDisplayDevice>().Where(d => d.IsConnected))
                {
                    // For registration packets we always need to send trigger packets before sending information packets
                    var triggerPacket = new RegistrationPageUsbPacket(true);
                    displayDevice?.SendToDevice(triggerPacket.ToBytes().ToArray());
                    displayDevice?.SendToDevice(packet.ToBytes().ToArray());
                    _logService.Trace($"Cloudhub RegistrationUsbPacket sent to {displayDevice?.Device}, deviceType={displayDevice?.GetType()}, SendRegistrationPacketToDisplayDevices.");
                }
            }
            catch (Exception ex)
            {
                _logService.Error(ex, "Failed to send Registration packet to display devices");
            }
        }

        /// <summary>
        /// Sends a trigger and a version request to one device and waits for a matching reply. The
        /// wait lasts up to the device's VersionCheckTimeoutSeconds or until cts is cancelled. It
        /// returns the parsed version, or null when no parsable reply arrives.
        /// </summary>
        protected async Task<string> GetFirmwareVersionOfDevice(ICloudHubDevice device,
            RegistrationInfoUsbPacket packet, CancellationTokenSource cts)
        {
            // For get version request always send trigger packets before sending info packets
            var triggerPacket = new RegistrationPageUsbPacket(false);
            device.SendToDevice(triggerPacket.ToBytes().ToArray());

            _logService.Info($"Cloudhub RegistrationPageUsbPacket sent to {device.Device}, deviceType={device.GetType()}, GetFirmwareVersionOfDevice.", Loggers.Console);

            var tcs = new TaskCompletionSource<string>();
            // Expected response data
            Func<DataReceivedArgs, bool>
                GetResponseData = data =>
                {
                    // Only version check response, not general registration response
                    if (data.Data[1] == (byte)DeviceComponent.CloudHub && data.Data[2] == 0x81)
                    {
                        // The payload is the bytes after index 2 with zeros dropped, read as ASCII
                        // and parsed by ParseVersion. A reply that fails to parse is still
                        // claimed, but it leaves the wait running until the timeout.
                        var versionString = data.Data
                            .Skip(3).Take(60).Where(b => b != 0).ToArray();
                        
                        var response = Encoding.ASCII.GetString(versionString);
                        var result = ParseVersion(response);
                        if (!string.IsNullOrEmpty(result))
                        {
                            _logService.Info($"Cloudhub RegistrationInfoUsbPacket response from {device.Device}, deviceType={device.GetType()}, interpreted as: {result}.", Loggers.Console);
                            tcs.SetResult(result);
                        }
                        
                        return true;
                    }

                    return false;
                };

            // The handler is subscribed before the request is sent, so a fast reply is not lost.
            device.DataReceived += GetResponseData;

            device.SendToDevice(packet.ToBytes().ToArray());
            _logService.Info($"Cloudhub RegistrationInfoUsbPacket sent to {device.Device}, deviceType={device.GetType()}, GetFirmwareVersionOfDevice.", Loggers.Console);


            await TaskFactory.WhenAny(
                tcs.Task,
                TaskFactory.Delay(TimeSpan.FromSeconds(device.VersionCheckTimeoutSeconds), cts.Token));

            // The handler is removed on every path, so later packets from the device are not
            // consumed by this request.
            device.DataReceived -= GetResponseData;

            if (tcs.Task.IsCompleted)
                return tcs.Task.Result;
            else
                return null;
        }

        /// <summary>
        /// Opens the device and asks for its version, closing and retrying until a version arrives
        /// or OpenTimeoutSeconds has passed. On the final timeout the device is left as it is, and
        /// callers check IsConnected afterwards to judge success.
        /// </summary>
        protected async Task OpenDeviceWithResponseAsync(ICloudHubDevice device, CancellationTokenSource cts)
        {
            var connectionTime = TimeSpan.FromSeconds(device.OpenTimeoutSeconds);
            using (var localCancellationTokenSource = new CancellationTokenSource())
            {
                localCancellationTokenSource.CancelAfter(connectionTime); // Total timeout of handshake
                using (var combinedCancellationToken = CancellationTokenSource.CreateLinkedTokenSource(localCancellationTokenSource.Token, cts.Token))
                {
                    bool hasResponse;
                    do
                    {
                        await device.OpenAsync(combinedCancellationToken);
                        hasResponse = !string.IsNullOrEmpty(await GetFirmwareVersionOfDevice(device, new RegistrationInfoUsbPacket(DeviceComponent.CloudHub, 0x01), combinedCancellationToken));
                        if (!hasResponse && !localCancellationTokenSource.IsCancellationRequested) // This is for total timeout of handshake
                        {
                            _logService.Info($"Cloudhub {device.Device} did not respond on opening.");
                            device.Close();
                        }
                    } while (!hasResponse && !localCancellationTokenSource.IsCancellationRequested);
                }
            }
        }

        /// <summary>
        /// Sends the keep-alive registration command to the IO device and to each connected display
        /// device, each preceded by its trigger packet.
        /// </summary>
        public void SendKeepAlive()
        {
            var packet = new RegistrationUsbPacket(DeviceComponent.CloudHub, RegistrationCommandCodes.KeepAlive);
            _logService.Trace("Cloudhub SendKeepAlive to IoDevice and DisplayDevices.");
            SendRegistrationPacketToIoDevice(packet);
            SendRegistrationPacketToDisplayDevices(packet);
        }

        /// <summary>
        /// On enable, the seconds value becomes the packet data as decimal text (44 becomes "44")
        /// through GetBytes(60, true). On disable no data is set, so timeSpanInSeconds is ignored.
        /// </summary>
        public void ToggleKeepAlive(bool enable, int timeSpanInSeconds)
        {
            var command = enable
                ? RegistrationCommandCodes.EnableKeepAlive
                : RegistrationCommandCodes.DisableKeepAlive;
            var packet = new RegistrationUsbPacket(DeviceComponent.CloudHub, command);
            if(enable)
                packet.Data = timeSpanInSeconds.ToString().GetBytes(60, true);
            SendRegistrationPacketToIoDevice(packet);
            SendRegistrationPacketToDisplayDevices(packet);
        }

        /// <summary>
        /// Events are gated off first, so USB change events are ignored from now until
        /// TryInitializeDevice runs again.
        /// </summary>
        public void OnLogOff()
        {
            _enableUsbEvent = false;
            IsFirmwareMode = false;
            CloseOnLogOff();
        }

        /// <summary>
        /// Handles status event 0xbc by waiting and then resetting the internal amp through the
        /// service, spacing resets by how often faults recur. It returns false for other packets,
        /// while a reset is already in progress, or when an exception is caught.
        /// </summary>
        protected async Task<bool> ProcessStatusResponseData(DataReceivedUsbPacket dataReceivedUsbPacket)
        {
            var handled = false;

            if (dataReceivedUsbPacket.Packet.StatusEvent == 0xbc && !_processing)
            {
                _processing = true;
                var now = DateTime.Now;
                int delay = 500;
                try
                {
                    // Seconds since the previous fault. With none recorded, int.MinValue is below
                    // every threshold, so the first fault counts as a rapid repeat.
                    var lastResetDiff = !_lastSpeakerReset.HasValue ? int.MinValue : (now - _lastSpeakerReset.Value).TotalSeconds;
                    // Counter bands: from 0 to 4, gaps under 3 s raise the counter and longer gaps
                    // lower it, with a 500 ms delay. From 5 to 63 the window is 10 s and the delay
                    // 1 s. Example: five faults 1 s apart take the counter from 0 to 5, so the
                    // sixth uses the 1 s delay.
                    if (_speakerResetCounter > 4 && _speakerResetCounter < 64)
                    {
                        if (lastResetDiff < 10)
                            _speakerResetCounter++;
                        else
                            _speakerResetCounter = Math.Max(0, _speakerResetCounter - 1);
                        delay = 1000;
                    }
                    else if (_speakerResetCounter >= 64)
                    {
                        _logService.Error("CloudHub Reset failing reset attempts, backing off reset");

                        // lastResetDiff is in seconds, so this window is 240 s, which is 4 minutes.
                        if (lastResetDiff < 4 * 60)
                        {
                            delay = 60000;
                            _speakerResetCounter++;
                        }
                        else
                        {
                            // A fault more than 4 minutes after the previous one restarts the
                            // counter at zero, and that reset uses the default 500 ms delay.
                            _speakerResetCounter = 0;
                        }
                    }
                    else if (lastResetDiff < 3)
                        _speakerResetCounter++;
                    else
                        _speakerResetCounter = Math.Max(0, _speakerResetCounter - 1);

                    // Updated on every fault, so all the windows above measure the gap between
                    // consecutive faults.
                    _lastSpeakerReset = now;

                    _logService.Error("CloudHub Speaker fault detected");

                    if (CloudHubService != null)
                    {
                        // The delay runs while _processing is set, so faults that arrive meanwhile
                        // are dropped, not queued.
                        await Task.Delay(delay);
                        CloudHubService.ResetInternalAmp();

                        _logService.Info("CloudHub Speaker reset");
                    }

                    handled = true;
                }
                catch (Exception ex)
                {
                    _logService.Error(ex, "Failed to reset CloudHub Speaker");
                }
                finally
                {
                    Console.WriteLine(_speakerResetCounter);
                    _processing = false;
                }
            }

            return handled;
        }

        /// <summary>
        /// Closes every device and marks it removed, detaching the handset handler from LCD1. It
        /// then disconnects the service and hides the CloudHub settings.
        /// </summary>
        public void CloseOnLogOff()
        {
            foreach (var device in Devices)
            {
                if (device.Device == VirtualDevice.LCD1)
                    device.HandsetPlugChanged -= OnHandsetPlugChanged;
                device.Close();
                device.UsbRemoved();
            }

            CloudHubService.DisconnectDevice(this);
            SetupViewmodels(false, false, string.Empty, string.Empty, true);
        }

        public void PressButton(ButtonType buttonType, bool pressed, uint index)
        {
            CloudHubService.PressButton(this, buttonType, pressed, index);
        }

        /// <summary>
        /// Registration goes through the first IO device only; with no IO device the call does
        /// nothing.
        /// </summary>
        public void RegisterUsbDeviceNotification(IntPtr windowHandle)
        {
            var ioDevice = Devices.OfType<ICloudHubIODevice>().FirstOrDefault();
            ioDevice?.RegisterUsbDeviceNotification(windowHandle);
        }

        /// <summary>
        /// Looks up the display device for the given virtual device. An unmatched target sends
        /// nothing, a disconnected device is skipped, and send exceptions are logged, not thrown.
        /// </summary>
        private void SendToDevice(VirtualDevice device, byte[] packet)
        {
            var deviceUsb = Devices.OfType<ICloudHubDisplayDevice>().FirstOrDefault(d => d.Device == device);
            if (deviceUsb != null && !deviceUsb.IsConnected)
                return;

            try
            {
                deviceUsb?.SendToDevice(packet);
            }
            catch (Exception ex)
            {
                _logService.Error(ex, "SendToDevice bytes failed");
            }
        }

        /// <summary>
        /// Cleared on log-off; derived classes set it.
        /// </summary>
        public bool IsFirmwareMode { get; protected set; }

        /// <summary>
        /// Outside standalone mode, compares actual detection with the ExpectedCloudHub preference.
        /// Expected but missing raises an error notification. Detected but not expected stores the
        /// preference, which later makes a failed open in VDI raise the error instead of being
        /// silently skipped.
        /// </summary>
        private void CloudhubWrongSessionWarning()
        {
            if (VdiModeService.VdiMode != VdiMode.Standalone)
            {
                if (!_cloudHubDeviceService.CloudHubDetected() && _userPreferenceCacheService.General.ExpectedCloudHub)
                {
                    _notificationService.Publish("CloudHub not detected. If you have a CloudHub connected to this PC, please restart DORBEDEX Trader on your first VDI session.",
                        NotificationLevel.Error, true, true);
                    _logService.Error("CloudHub not detected in VDI mode while being expected.");
                }
                else if (_cloudHubDeviceService.CloudHubDetected() && !_userPreferenceCacheService.General.ExpectedCloudHub)
                {
                    _userPreferenceCacheService.General.ExpectedCloudHub = true;
                    _logService.Error("Set General.ExpectedCloudHub to True");
                }
            }
        }

        /// <summary>
        /// Login entry point: connects with onLogin true when hardware is present and allowed, then
        /// checks the session expectation. USB events are enabled once that attempt returns, even
        /// when no hardware was present.
        /// </summary>
        public async Task TryInitializeDevice()
        {
            if (UsbDevicePresent() && !_applicationParameters.DisableCloudHubConnection)
            {
                await TryConnectOrDisconnectDevice(true, true);
                CloudhubWrongSessionWarning();
            }
            _enableUsbEvent = true;
        }

        public bool CanEnableKeepAlive => true;

        /// <summary>
        /// Derived classes that can open devices for an upgrade override this; the base reports
        /// false.
        /// </summary>
        public virtual bool TryOpenForFirmwareUpgrade()
        {
            return false;
        }

        public IEnumerable<ICloudHubDisplayDevice> GetDisplayDevices()
        {
            return Devices.OfType<ICloudHubDisplayDevice>();
        }

        /// <summary>
        /// Returns the first IO device in Devices, or null when there is none.
        /// </summary>
        public ICloudHubIODevice GetIODevice()
        {
            return Devices.OfType<ICloudHubIODevice>().FirstOrDefault();
        }

        /// <summary>
        /// Marks the device as detected unconditionally, then asks the IO device for its version. A
        /// null reply, or any exception such as the one raised when there is no IO device, sets
        /// CurrentVersionFailedToReturn instead.
        /// </summary>
        public async Task GetMainCpuVersion(FirmwareVersionCheckResult result, CancellationTokenSource cts)
        {
            result.DeviceDetected = true;

            try
            {
                var mainCpuVersion =
                    await GetFirmwareVersionOfDevice(GetIODevice(), new RegistrationInfoUsbPacket(DeviceComponent.CloudHub, 0x01), cts);
                if (mainCpuVersion != null)
                {
                    _logService.Info("Cloudhub device returned version result as " + mainCpuVersion);
                    result.HardwareFirmwareVersion = mainCpuVersion;
                }
                else
                {
                    _logService.Error("Cloudhub device returned empty version result");
                    result.CurrentVersionFailedToReturn = true;
                }
            }
            catch (Exception e)
            {
                _logService.Error(e, "Failed to obtain firmware version result");
                result.CurrentVersionFailedToReturn = true;
            }
        }

        /// <summary>
        /// Parses the reply as a decimal integer, writes it as eight hex digits and turns each pair
        /// of digits into a version part. Example: 256 gives hex 100, padded to 00000100, split
        /// into 00, 00, 01, 00, giving 0.0.1.0. Text that is not an integer returns null.
        /// </summary>
        private string ParseVersion(string versionString)
        {
            // The device reports a decimal number whose hex digits form the version
            if (int.TryParse(versionString, out var number))
            {
                // The digits are reversed, copied over a zero buffer and reversed back, which
                // left-pads the hex string with zeros to eight characters.
                var chars = number.ToString("X").Reverse().ToArray();
                var hexChars = "00000000".ToArray();
                for (int i = 0; i < chars.Length; i++)
                {
                    if (hexChars.Length < i)
                        break;

                    hexChars[i] = chars[i];
                }
                return ParseVersion(hexChars.Reverse());
            }
            else return null;
        }

        /// <summary>
        /// Each two-character pair is parsed as decimal, so a pair holding A to F throws and
        /// returns null. Example: 10 gives 0000000A, and "0A" fails to parse.
        /// </summary>
        private string ParseVersion(IEnumerable<char> versionChars)
        {
            var version = String.Join("", versionChars);
            var parts = SplitInParts(version, 2).ToArray();
            try
            {
                return new Version(int.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]), int.Parse(parts[3])).ToString();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Yields consecutive pieces of partLength characters and keeps a shorter tail. Example:
        /// "12345" split into pieces of 2 gives 12, 34 and 5.
        /// </summary>
        private IEnumerable<string> SplitInParts(string s, Int32 partLength)
        {
            for (var i = 0; i < s.Length; i += partLength)
                yield return s.Substring(i, Math.Min(partLength, s.Length - i));
        }

        /// <summary>
        /// Reads the trimmed first line of fwversion.txt in the application base directory. A
        /// missing file, an empty file or any read error returns null, which IsUpgradeRequired
        /// records as a target lookup failure.
        /// </summary>
        private string GetTargetFirmwareVersion()
        {
            try
            {
                // BaseDirectory normally ends with a separator, so GetDirectoryName returns the
                // base directory itself rather than its parent.
                var versionPath = _ioService.PathCombine(Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory), "fwversion.txt");
                if (File.Exists(versionPath))
                {
                    var version = File.ReadLines(versionPath).First().Trim();

                    _logService.Info("Cloudhub target firmware version is " + version);

                    return version;
                }
                else
                {
                    _logService.Error("Can not find fwversion.txt");
                    return null;
                }
            }
            catch (Exception e)
            {
                _logService.Error(e, "Loading fwversion.txt failed");
                return null;
            }
        }

        /// <summary>
        /// Reads the device version, applies the configured override unless isPostInstall is set,
        /// loads the target version and sets RequireUpgrade when the two differ. A cancelled read
        /// returns early, and a failed read returns with HardwareFirmwareVersion set to "Unknown".
        /// </summary>
        protected async Task<FirmwareVersionCheckResult> IsUpgradeRequired(CancellationTokenSource cts, bool isPostInstall = false)
        {
            var result = new FirmwareVersionCheckResult();

            _logService.Info("checking firmware version");

            var overrideFirmwareVersion = _applicationSettingsCacheService.FirmwareSettings.OverrideFirmwareVersion;

            await GetMainCpuVersion(result, cts);

            if (cts.IsCancellationRequested)
            {
                return result;
            }

            if (!result.DeviceDetected || result.CurrentVersionFailedToReturn)
            {
                result.HardwareFirmwareVersion = "Unknown";
                return result;
            }

            _logService.Info("Cloudhub main CPU version is [" + result.HardwareFirmwareVersion + "] from hardware", Loggers.File, Loggers.KPI);

            // The override replaces the reported version both in the comparison and in what the UI
            // shows. It is skipped after an install, so a finished upgrade is judged on the
            // version actually on the device.
            if (!String.IsNullOrEmpty(overrideFirmwareVersion) && !isPostInstall)
            {
                _logService.Info("Cloudhub main CPU version is override to [" + overrideFirmwareVersion + "] from .ini file");

                result.HardwareFirmwareVersion = overrideFirmwareVersion;
            }

            result.RequiredFirmwareVersion = GetTargetFirmwareVersion();

            if (String.IsNullOrEmpty(result.RequiredFirmwareVersion))
            {
                result.TargetVersionFailedToReturn = true;
            }
            else
            {
                result.RequireUpgrade = result.HardwareFirmwareVersion != result.RequiredFirmwareVersion;
            }

            return result;
        }

        /// <summary>
        /// The base behaviour only publishes a not-supported error; derived classes may override
        /// it.
        /// </summary>
        public virtual void SendArbitraryCommand(ICloudHubDevice targetDevice, RegistrationCommandCodes command,
            RegistrationCommandCodesLcd lcdCommand)
        {
            _notificationService.Publish("Sending Commands to this device Not Supported", NotificationLevel.Error, true);
        }
    }
}
