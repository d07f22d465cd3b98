/*
 * Keeps a set of hub USB devices, an IO unit and displays, in step with the hub service. It opens
 * the devices, checks firmware versions against a required version, offers and runs upgrades,
 * connects or disconnects the service, and routes outgoing packets to the right device. USB change
 * events from the event aggregator and a 2-second bulk-presence poll both feed one Subject. Rx
 * subscriptions throttle that stream and hand the work to the UI dispatcher, which updates
 * per-device state and then calls TryConnectOrDisconnectDevice, either directly or through a
 * throttled re-evaluation. A connect runs in this order: PrepareDevicesForFirmwarePreflight opens
 * the devices, IsUpgradeRequired reads the versions, notices are published, and
 * ConnectCloudHubService connects the service. These paths share _initDeviceTokenSource, which
 * each new run cancels and replaces, the service's PossiblyReset flag, and _enableUsbEvent, which
 * TryInitializeDevice sets and OnLogOff clears.
 */
using C9Logging.Contracts;
using C9UsbLibrary;
using C9UsbLibrary.Events;
using C9UsbLibrary.Universal;
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Audio;
using static C9CloudHub.Contracts.CloudHubSettings;
using C9CloudHub.Contracts.Device;
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Contracts.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reactive.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Concurrency;
using Prism.Events;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Models;
using DrameNix.Common.Events;
using System.Runtime.InteropServices;
using System.Reactive.Subjects;
using DrameNix.Common.Components.OS;

namespace C9CloudHub.Device
{
    /// <summary>
    /// Subclasses supply Devices and implement Upgrade, IsRpc, CanSetupDevices and
    /// UsbDevicePresent. Init must be called with the service before any connect, disconnect,
    /// logoff or mic-LED path runs, because those paths dereference CloudHubService directly.
    /// Devices must be set before USB events are enabled, because the event filters and most send
    /// paths enumerate it without a null check.
    /// </summary>
    public abstract class CloudHubDeviceControllerBase : ICloudHubUpgradeableDeviceController
    {
        /// <summary>
        /// These notice texts serve two purposes. They are published as notification messages, and
        /// they are also the keys by which RemoveCloudHubNotifications finds and deletes those
        /// notices through exact string equality. A notice therefore has to be published from the
        /// same constant for the removal to match it.
        /// </summary>
        protected const string CloudHubFirmwareSignalFailureMessage = "CloudHub did not start correctly. Please power-cycle the CloudHub and try again.";
        protected const string CloudHubFirmwareUpgradeFailureMessage = "CloudHub upgrade failed. Please power-cycle the CloudHub and try again.";
        protected const string CloudHubFatalRecoveryFailureMessage = "CloudHub recovery failed. Please contact support.";
        protected const string CloudHubDeviceInUseMessage = "It looks like another program is using your CloudHub device. Close the other program and try again.";
        private const string PartialCloudHubFailureMessage = "Partial CloudHub failure detected. You will need to power-cycle the CloudHub to recover it.";
        /// <summary>
        /// This version string stands in for a version when a device answers with a
        /// bootloader-component reply instead of a registration version reply. IsUpgradeRequired
        /// compares against it to fill _devicesInBootloaderMode. It also uses it to keep the
        /// configured version override away from an IO unit in bootloader.
        /// </summary>
        protected const string BootloaderVersionSentinel = "0.0.0.99";
        private readonly IEventAggregator _eventAggregator;
        private readonly IDispatcherProvider _dispatcherProvider;
        protected readonly ILogService _logService;
        private readonly INotificationService _notificationService;
        private readonly ICloudHubSettingsService _cloudHubSettingsService;
        private readonly ICloudHubDeviceService _cloudHubDeviceService;
        private readonly ICloudHubStatusService _cloudHubStatusService;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        private readonly IApplicationParameters _applicationParameters;
        private readonly ISystemIOService _ioService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        /// <summary>
        /// Used for the errored-child check behind the partial-failure notice and for the hub
        /// connection-speed query.
        /// </summary>
        protected readonly IUsbChildDeviceChecker UsbChildDeviceChecker;
        private bool _processing;
        /// <summary>
        /// Band counter for speaker-fault resets. ProcessStatusResponseData raises or lowers it by
        /// how close together the faults come. It starts at 0 and never drops below 0.
        /// </summary>
        private int _speakerResetCounter;
        /// <summary>
        /// Replaced at the start of every connect, disconnect and view-model upgrade. Each run
        /// keeps its own local reference to the source it created. When a newer run cancels this
        /// field's source, the older run sees cancellation through that local copy.
        /// </summary>
        private CancellationTokenSource? _initDeviceTokenSource;
        /// <summary>
        /// Stays null until the first speaker fault, which the reset logic treats as a rapid
        /// repeat.
        /// </summary>
        private DateTime? _lastSpeakerReset;
        /// <summary>
        /// Stays false until TryInitializeDevice has made its first connect attempt, and is set
        /// back to false by OnLogOff. While false, both device-change subscriptions and the bulk
        /// poll drop every event.
        /// </summary>
        private bool _enableUsbEvent;
        /// <summary>
        /// Records whether the partial-failure notice is currently shown. Because of it the notice
        /// is published once when the errored state begins and removed once when that state ends.
        /// </summary>
        private bool _hadUnenumerableDevices;
        private static readonly TimeSpan BulkDevicePollInterval = TimeSpan.FromSeconds(2);
        private static readonly TimeSpan BulkDevicePollFailureLogInterval = TimeSpan.FromMinutes(1);

        /// <summary>
        /// Result of opening devices before the version check. NoDevice means no hub is present.
        /// Ready means every device opened. Failed means at least one device is still closed.
        /// FailedAlreadyNotified means an in-use notice was already shown, so the caller must not
        /// add a second notice.
        /// </summary>
        protected enum CloudHubDevicePreparationStatus
        {
            NoDevice,
            Ready,
            Failed,
            FailedAlreadyNotified
        }

        /// <summary>
        /// C# runs field initializers before the constructor body, so the Subject fields below
        /// already exist when these subscriptions are made. The subscriptions are set up even when
        /// the connection is disabled, but in that case nothing feeds the USB or gRPC subjects.
        /// </summary>
        public CloudHubDeviceControllerBase(ILogService logService, IGatewayService gatewayService, ITaskFactory taskFactory,
            IApplicationSettingsCacheService applicationSettingsCacheService, IEventAggregator eventAggregator,
            IDispatcherProvider dispatcherProvider, INotificationService notificationService, ICloudHubSettingsService cloudHubSettingsService,
            ICloudHubDeviceService cloudHubDeviceService, ICloudHubStatusService cloudHubStatusService, ICloudHubFirmwareSourceProvider firmwareSourceProvider, IApplicationParameters applicationParameters, ISystemIOService ioService, IUserPreferenceCacheService userPreferenceCacheService, IVdiModeService vdiModeService, IUsbChildDeviceChecker usbChildDeviceChecker)
        {
            _logService = logService;
            TaskFactory = taskFactory;
            GatewayService = gatewayService;
            VdiModeService = vdiModeService;
            _applicationSettingsCacheService = applicationSettingsCacheService;
            _applicationParameters = applicationParameters;
            _ioService = ioService;
            _userPreferenceCacheService = userPreferenceCacheService;
            UsbChildDeviceChecker = usbChildDeviceChecker;

            // With the connection disabled, neither the USB change event nor the gRPC recovery
            // event is subscribed. The throttled pipelines below then receive nothing from the
            // aggregator.
            if (!_applicationParameters.DisableCloudHubConnection)
            {
                eventAggregator.GetEvent<UsbDeviceChanged>().Subscribe(PublishDeviceChanged);
                // The recovery payload is pushed into a Subject so that the 1.5-second throttle
                // below can collapse bursts.
                eventAggregator.GetEvent<GRpcRecoveryDone>().Subscribe(info => _gRpcRecoveryDoneObservable.OnNext(info));
            }
            _eventAggregator = eventAggregator;
            _dispatcherProvider = dispatcherProvider;
            _notificationService = notificationService;
            _cloudHubSettingsService = cloudHubSettingsService;
            _cloudHubDeviceService = cloudHubDeviceService;
            _cloudHubStatusService = cloudHubStatusService;
            FirmwareSourceProvider = firmwareSourceProvider;

            // Throttled by 2 seconds so a burst of USB events yields one check. The
            // partial-failure notice is shown only on the change into the errored state and
            // removed on the change out of it.
            _deviceChangedObservable.Where(d => _enableUsbEvent && !IgnoreDeviceChange && d != null)
                   .Throttle(TimeSpan.FromSeconds(2))
                   .Subscribe(deviceInfo =>
                   {
                       // Rx Throttle emits on a timer thread, so the errored-child check and the
                       // notice changes are marshalled to the UI dispatcher.
                       dispatcherProvider.Dispatcher.BeginInvoke(() =>
                       {
                           var anyUnenumerableChildren = CheckForUnenumerableDevices();
                           // If Devices is null, the IO check counts as false, so an errored child
                           // alone is enough to raise the notice.
                           var anyIoConnected = Devices?.Any(d => d.Device == VirtualDevice.IO && d.IsOnUsb) ?? false;

                           // An errored child hub with no IO unit on USB counts as a partial
                           // failure. Once the IO unit is back, the notice is cleared.
                           if (!_hadUnenumerableDevices && anyUnenumerableChildren && !anyIoConnected)
                           {
                               // For example, an event arrives while a child hub is errored and no
                               // IO device is on USB. The flag goes from false to true and the
                               // notice is published once. Further events in that state change
                               // nothing until the IO unit returns or the errored child clears.
                               _hadUnenumerableDevices = true;
                               NotifyAboutUnenumerableDevices();
                           }
                           else if (_hadUnenumerableDevices && (!anyUnenumerableChildren || anyIoConnected))
                           {
                               _hadUnenumerableDevices = false;
                               RemoveUnenumerableDevicesNotice();
                           }
                       });
                   });

            // Only events for one of this controller's own devices by vendor and product id pass.
            // There is no throttle here, so each add or remove is applied in order.
            _deviceChangedObservable.Where(d => _enableUsbEvent && !IgnoreDeviceChange && d != null && Devices.Any(device => device.ProductId == d.ProductId && device.VendorId == d.VendorId))
                .Subscribe(deviceInfo =>
                {
                    // From here on the matched device's USB state is updated first. Only after
                    // that does the code decide whether to connect or disconnect.
                    _logService.Info($"CloudHub USB Event - Device: {deviceInfo}");
                    // Looks up by product id only; the vendor id was already matched by the
                    // filter.
                    var device = Devices.FirstOrDefault(d => d.ProductId == deviceInfo.ProductId);
                    if (device != null)
                    {
                        // The handler is async and runs on the dispatcher, so its awaits on
                        // TryConnectOrDisconnectDevice resume there. _connectGate keeps the
                        // connect runs started by separate events from interleaving.
                        dispatcherProvider.Dispatcher.BeginInvoke(async () =>
                        {
                            _logService.Debug(
                                $"CloudHub USB event state: device={device.Device}, isAdded={deviceInfo.IsAdded}, isRpc={IsRpc}, " +
                                $"deviceConnected={device.IsConnected}, cloudHubConnected={CloudHubService?.IsConnected}, " +
                                $"possiblyReset={CloudHubService?.PossiblyReset}, anyOnUsb={Devices.Any(d => d.IsOnUsb)}, " +
                                $"deviceStates=[{string.Join(", ", Devices.Select(d => $"{d.Device}:conn={d.IsConnected}:onUsb={d.IsOnUsb}"))}]");

                            if (deviceInfo.IsAdded)
                            {
                                // Marks the device as present on USB. The connect decision further
                                // down reads that state through IsOnUsb.
                                device.UsbAdded();
                            }
                            if (!deviceInfo.IsAdded)
                            {
                                // The removal is recorded on the device before the connect and
                                // disconnect checks below, so those checks already see the device
                                // as off USB.
                                device.UsbRemoved();
                                // A connected device that vanished is closed, and the hub is
                                // flagged as possibly reset so the next connect reopens
                                // everything.
                                if (device.IsConnected)
                                {
                                    device.Close();
                                    if (CloudHubService?.IsConnected == true)
                                    {
                                        CloudHubService.PossiblyReset = true;
                                    }
                                }
                            }

                            // In RPC mode, connection decisions are deferred to the throttled
                            // re-evaluation instead of being made here.
                            if (IsRpc)
                            {
                                // The bool value is ignored. Only the arrival of a value matters,
                                // and the 2-second throttle turns many events into one
                                // ReevaluateDeviceConnection call.
                                _deviceConnectionReevaluateObservable.OnNext(true);
                                return;
                            }

                            // Connects when anything is on USB and the service is not connected or
                            // may have been reset. The flag is cleared first so the connect
                            // attempt does not loop on it.
                            if (Devices.Any(d => d.IsOnUsb) &&
                                (CloudHubService?.IsConnected == false || (CloudHubService?.PossiblyReset == true)))
                            {
                                // For example, the IO unit is plugged in while the service is
                                // disconnected. It is now on USB and IsConnected is false, so a
                                // connect starts. With the service connected but flagged reset,
                                // the flag is logged as true here and then cleared.
                                _logService.Info($"Connecting - Triggering Device: {device.Device} - Reset flag: {CloudHubService.PossiblyReset}");
                                CloudHubService.PossiblyReset = false;
                                // This await waits behind _connectGate if another connect or
                                // disconnect is still running, including that run's 3-second
                                // delays.
                                await TryConnectOrDisconnectDevice(true, false);
                            }

                            // Disconnects only once every device is closed while the service still
                            // thinks it is connected.
                            if (Devices.All(d => !d.IsConnected) && CloudHubService?.IsConnected == true)
                            {
                                CloudHubService.PossiblyReset = false;
                                // The disconnect closes only devices that are still open and then
                                // tells the device service after a cancellable 3-second wait.
                                await TryConnectOrDisconnectDevice(false, false);
                            }
                        });
                    }
                });

            // A left plug event updates the right CloudSet status, and the right event the left.
            // This pairs with the swapped queries in GetHandsetStatus. The 250 ms throttle keeps
            // only the last event of a burst.
            _cloudSetChangedObservable.Where(e => e == PlugEventCodes.LhsPinPressed || e == PlugEventCodes.LhsPinReleased).Throttle(TimeSpan.FromMilliseconds(250)).Subscribe(async (plugEvent) =>
            {
                // A pressed pin maps to true and a released pin to false.
                _cloudHubDeviceService.UpdateRightCloudSetPlugStatus(plugEvent == PlugEventCodes.LhsPinPressed);
            });

            _cloudSetChangedObservable.Where(e => e == PlugEventCodes.RhsPinPressed || e == PlugEventCodes.RhsPinReleased).Throttle(TimeSpan.FromMilliseconds(250)).Subscribe(async (plugEvent) =>
            {
                _cloudHubDeviceService.UpdateLeftCloudSetPlugStatus(plugEvent == PlugEventCodes.RhsPinPressed);
            });

            // A gRPC recovery burst is collapsed to one refresh after 1.5 seconds, which redraws
            // the mode and re-enables keep-alive.
            _gRpcRecoveryDoneObservable.Throttle(TimeSpan.FromMilliseconds(1500)).Subscribe(s =>
            {
                // The null-conditional call makes a recovery event that arrives before Init a
                // no-op.
                CloudHubService?.ModeFactory.CurrentMode.RefreshAll(CloudHubService);
                CloudHubService?.ToggleKeepAlive(true);
            });

            // Throttled to one re-evaluation per 2 seconds, run on the dispatcher.
            _deviceConnectionReevaluateObservable.Throttle(TimeSpan.FromSeconds(2)).Subscribe(_ =>
            {
                dispatcherProvider.Dispatcher.BeginInvoke(async () =>
                {
                    await ReevaluateDeviceConnection();
                });
            });

            if (!_applicationParameters.DisableCloudHubConnection)
            {
                // Polls every 2 seconds for bulk-transport presence, because such devices may
                // raise no device-change event. Results feed the same device-changed stream.
                Observable.Interval(BulkDevicePollInterval)
                    .Where(_ => _enableUsbEvent && !IgnoreDeviceChange)
                    .Subscribe(_ => PublishBulkDevicePresenceChanges());
            }
        }

        /// <summary>
        /// While true, both device-change subscriptions and the bulk poll drop every event, so no
        /// connect or disconnect is triggered by USB activity.
        /// </summary>
        protected bool IgnoreDeviceChange { get; set; }

        /// <summary>
        /// Fed only through PublishDeviceChanged. Two filtered subscriptions read from it: a
        /// throttled check for errored children and an unthrottled per-device handler.
        /// </summary>
        private readonly Subject<DeviceInfo> _deviceChangedObservable = new();
        /// <summary>
        /// Guards OnNext on the subject above, because the aggregator callback and the poll timer
        /// can fire on different threads.
        /// </summary>
        private readonly object _deviceChangedObservableLock = new();
        private readonly Subject<string> _gRpcRecoveryDoneObservable = new();
        private readonly Subject<PlugEventCodes> _cloudSetChangedObservable = new();
        private readonly Subject<bool> _deviceConnectionReevaluateObservable = new();
        /// <summary>
        /// Cleared and refilled by each IsUpgradeRequired call. IO and display devices that
        /// answered with the bootloader sentinel are added. Subclasses can read it after a check.
        /// </summary>
        protected readonly HashSet<VirtualDevice> _devicesInBootloaderMode = new();
        /// <summary>
        /// Initial and maximum count of 1 make this a single-holder lock. It is not reentrant, so
        /// code running inside TryConnectOrDisconnectDevice must not call that method again.
        /// ReevaluateDeviceConnection calls it from outside the gate.
        /// </summary>
        private readonly SemaphoreSlim _connectGate = new(1, 1);
        /// <summary>
        /// Last known bulk-interface presence keyed by product id. Two devices with the same
        /// product id would share one entry.
        /// </summary>
        private readonly Dictionary<int, bool> _bulkDevicePresenceByProductId = new();
        private readonly object _bulkDevicePresenceLock = new();
        /// <summary>
        /// Starts at DateTime.MinValue so that the first poll failure is always logged.
        /// </summary>
        private DateTime _lastBulkDevicePollFailureLogUtc = DateTime.MinValue;

        /// <summary>
        /// Returns true when the upgrade succeeded. Callers then run a post-install version check
        /// and reconnect the service; on false they return without reconnecting.
        /// </summary>
        public abstract Task<bool> Upgrade(CancellationTokenSource cancellationTokenSource);

        public abstract bool IsRpc { get; }

        public abstract bool CanSetupDevices { get; }

        public abstract Task<bool> UsbDevicePresent();

        protected ITaskFactory TaskFactory { get; }

        public IGatewayService GatewayService { get; }

        public IVdiModeService VdiModeService { get; }
        protected ICloudHubFirmwareSourceProvider FirmwareSourceProvider { get; }

        public void Init(ICloudHubService cloudHubService)
        {
            // Must run before any connect path, because ConnectCloudHubService, the disconnect
            // branch and CloseOnLogOff dereference CloudHubService without a null check.
            CloudHubService = cloudHubService;
        }

        public ICloudHubService? CloudHubService { get; private set; }

        /// <summary>
        /// Set by subclasses. The event filter, the send paths and the connect logic all enumerate
        /// it directly.
        /// </summary>
        public IList<ICloudHubDevice>? Devices { get; protected set; }

        public void SendToDevice(VirtualDevice device, PageUsbPacket packet)
        {
            // The packet is serialised outside the try, so an exception from ToBytes reaches the
            // caller. Send failures are caught both here and in the private byte overload.
            var bytes = packet.ToBytes().ToArray();
            try
            {
                // The private overload delivers only to a connected display whose Device matches
                // the target. Passing the IO target sends nothing and raises no error.
                SendToDevice(device, bytes);
                _logService.Trace($"Cloudhub PageUsbPacket sent to device={device}, deviceType={device.GetType()}");
            }
            catch (Exception e)
            {
                _logService.Error(e, "SendToDevice packet failed");
            }
        }

        public void SendToDevice(VirtualDevice device, ButtonUsbPacket packet)
        {
            var bytes = packet.ToBytes().ToArray();
            // Unlike the page overload, this one has no catch of its own. It relies on the private
            // byte overload, which catches send failures.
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

        public void SendToDevice(VirtualDevice device, BlankRowPacket packet)
        {
            // A blank-row packet serialises to several byte chunks. Each chunk is sent in order
            // and traced separately.
            foreach (var pkt in packet.ToBytes())
            {
                var bytes = pkt.ToArray();
                SendToDevice(device, bytes);
                _logService.Trace($"Cloudhub BlankRowPacket sent to device={device}, deviceType={device.GetType()}");
            }
        }

        public void SendToDevice(VirtualDevice device, BannerUsbPacket packet)
        {
            var bytes = packet.ToBytes().ToArray();
            SendToDevice(device, bytes);
            _logService.Trace($"Cloudhub BannerUsbPacket sent to device={device}, deviceType={device.GetType()}");
        }

        public void SendToDevice(LedUsbPacket packet)
        {
            // LED packets bypass the display routing and go straight to the first IO device. With
            // no IO device nothing is sent, but the trace still runs with null device fields.
            var ioDevice = Devices.OfType<ICloudHubIODevice>().FirstOrDefault();
            var bytes = packet.ToBytes().ToArray();
            ioDevice?.SendToDevice(bytes);
            _logService.Trace($"Cloudhub LedUsbPacket sent to device={ioDevice?.Device}, deviceType={ioDevice?.GetType()}");
        }

        public void ResetInternalAmp(RegistrationUsbPacket packet)
        {
            // Goes through the registration path, which sends the page packet first and swallows
            // send errors.
            SendRegistrationPacketToIoDevice(packet);
            _logService.Trace("Cloudhub RegistrationUsbPacket sent to IoDevice, ResetInternalAmp.");
        }

        public void SetMicLed()
        {
            // The LED is on only when all four hold: mic input routed to the hub, mic on, not
            // muted, not on hold. For example, a muted mic selects MicLedOff even if the other
            // three hold.
            var micLedPulldown = CloudHubService.Storage.MicInputSetToCloudHub && CloudHubService.Storage.MicOn && !CloudHubService.Storage.MicMuted && !CloudHubService.Storage.MicHolding ? RegistrationCommandCodes.MicLedOn : RegistrationCommandCodes.MicLedOff;
            var packet = new RegistrationUsbPacket(DeviceComponent.COMPONENT_COMMAND_INTERFACE, micLedPulldown);
            SendRegistrationPacketToIoDevice(packet);
            _logService.Trace("Cloudhub MicRegistrationUsbPacket sent to IoDevice, SetMicLed.");
        }

        /// <summary>
        /// Runs the same preparation and version check as a connect but does not take _connectGate.
        /// It cancels and replaces the init token, so an in-flight connect run stops at its next
        /// cancellation check. Returns true only when the upgrade ran and the post-install check
        /// passed with no upgrade still needed.
        /// </summary>
        public async Task<bool> UpgradeFirmwareFromViewModel()
        {
            _logService.Info("Cloudhub: Upgrading Cloudhub from settings");
            if (_applicationParameters.DisableCloudHubConnection)
            {
                return false;
            }
            _initDeviceTokenSource?.Cancel();
            _initDeviceTokenSource = new CancellationTokenSource();
            var localTokenSource = _initDeviceTokenSource;
            var prepareDevicesResult = await PrepareDevicesForFirmwarePreflight(localTokenSource);
            // No hub present, or a newer run cancelled this one, ends quietly without a notice.
            if (prepareDevicesResult == CloudHubDevicePreparationStatus.NoDevice || localTokenSource.IsCancellationRequested)
            {
                return false;
            }

            if (prepareDevicesResult == CloudHubDevicePreparationStatus.Failed)
            {
                // The failure notice also flags the service as possibly reset, so the next USB
                // event reopens every device.
                NotifyCloudHubFirmwareSignalFailure();
                return false;
            }

            if (prepareDevicesResult == CloudHubDevicePreparationStatus.FailedAlreadyNotified)
            {
                return false;
            }

            // The version check runs only after every device opened, because it queries each
            // display.
            var versionCheckResult = await IsUpgradeRequired(localTokenSource);
            if (localTokenSource.IsCancellationRequested)
            {
                return false;
            }

            if (!FirmwareUpgradePreflightSucceeded(versionCheckResult))
            {
                // Even when the preflight fails, the service is still connected below, in warning
                // mode, so the hub stays usable. The method still returns false.
                NotifyFirmwareUpgradePreflightFailure(versionCheckResult);
                await ConnectCloudHubService(localTokenSource, versionCheckResult, false);
                return false;
            }

            // Remove the event handlers before performing the upgrade, otherwise the plug event from the upgrade process
            // becomes stuck processing
            var io = GetIODevice();
            if (io != null)
            {
                io.HandsetPlugChanged -= OnHandsetPlugChanged;
            }

            // On a failed upgrade the method returns without reconnecting. The plug handler stays
            // detached until a later ConnectCloudHubService attaches it again.
            if (await Upgrade(localTokenSource))
            {
                _logService.Kpi("User Completed Firmware Update");
            }
            else
            {
                return false;
            }

            // isPostInstall is true here, so the configured version override is not applied and
            // the real installed version is compared with the target.
            var versionPostInstallCheckResult = await IsUpgradeRequired(localTokenSource, true);
            await ConnectCloudHubService(localTokenSource, versionPostInstallCheckResult, false);
            // Succeeds only if not cancelled, the post-install check fully passed and no upgrade
            // is still needed.
            return !localTokenSource.IsCancellationRequested && FirmwareUpgradePreflightSucceeded(versionPostInstallCheckResult) && !versionPostInstallCheckResult.RequireUpgrade;
        }

        /// <summary>
        /// _connectGate lets only one connect or disconnect run at a time. Each run cancels the
        /// previous init token, so an older in-flight run stops at its next cancellation check.
        /// </summary>
        public async Task TryConnectOrDisconnectDevice(bool connect, bool onLogin)
        {
            // Waits with no timeout. A queued caller proceeds only after the current holder has
            // finished, including any 3-second delay it awaits.
            await _connectGate.WaitAsync();
            try
            {
                _logService.Debug("TryConnectOrDisconnect CloudHub Device: " + connect);
                if (connect)
                {
                    if (_applicationParameters.DisableCloudHubConnection)
                    {
                        return;
                    }
                    // Cancelling first makes any older connect, disconnect or upgrade flow that
                    // captured the previous source stop at its next check.
                    _initDeviceTokenSource?.Cancel();
                    _initDeviceTokenSource = new CancellationTokenSource();
                    // Everything after this reads the local copy, because a newer run may replace
                    // the field while this run is awaiting.
                    var localTokenSource = _initDeviceTokenSource;

                    // Opens only the devices that are closed. Devices that are already open are
                    // kept as they are.
                    var prepareDevicesResult = await PrepareDevicesForFirmwarePreflight(localTokenSource);
                    if (prepareDevicesResult == CloudHubDevicePreparationStatus.NoDevice || localTokenSource.IsCancellationRequested)
                    {
                        return;
                    }

                    if (prepareDevicesResult == CloudHubDevicePreparationStatus.Failed)
                    {
                        // In VDI without USB redirect and with no hub expected, a failed open is
                        // only logged, with no notification.
                        if (VdiModeService.VdiMode == VdiMode.Vdi && !_applicationSettingsCacheService.UseUsbRedirect && !_userPreferenceCacheService.General.ExpectedCloudHub)
                        {
                            _logService.Info($"CloudHub not opened, VDI={VdiModeService.VdiMode}, UseUsbRedirect={_applicationSettingsCacheService.UseUsbRedirect}, ExpectedCloudHub={_userPreferenceCacheService.General.ExpectedCloudHub}");
                            return;
                        }
                        else
                        {
                            NotifyCloudHubFirmwareSignalFailure();
                        }
                        return;
                    }

                    if (prepareDevicesResult == CloudHubDevicePreparationStatus.FailedAlreadyNotified)
                    {
                        return;
                    }

                    // Keep-alive is turned off before the version check. The argument is only used
                    // when enabling.
                    ToggleKeepAlive(false, 44);
                    var versionCheckResult = await IsUpgradeRequired(localTokenSource);

                    if (localTokenSource.IsCancellationRequested)
                    {
                        // A cancelled check with some device still closed tells the user the
                        // connection was interrupted.
                        if (Devices.Any(d => !d.IsConnected))
                        {
                            _notificationService.Publish("CloudHub connection is interrupted", NotificationLevel.Info, true);
                        }
                        return;
                    }

                    // Without a detected device the run ends with no notice and no service
                    // connect.
                    if (!versionCheckResult.DeviceDetected)
                    {
                        return;
                    }

                    // At login no USB add events were seen, so each device is marked as added
                    // here.
                    if (onLogin)
                    {
                        // Marking devices as added here lets the later USB-removal and
                        // re-evaluation logic treat them as present on USB.
                        foreach (var device in Devices)
                        {
                            device.UsbAdded();
                        }
                    }

                    var hardwareVersion = versionCheckResult.HardwareFirmwareVersion;
                    // Stored before the update offer is shown, so the version is readable while
                    // the notification waits for the user.
                    CloudHubService.CloudHubFirmwareVersion = hardwareVersion;
                    if (versionCheckResult.RequireUpgrade)
                    {
                        // The offer does not stop this run. Execution falls through and
                        // ConnectCloudHubService below connects in warning mode now. Choosing
                        // Update or Skip later connects again with the same token source.
                        PublishFirmwareUpdateNotification(
                            "Update available. Choosing to update now will temporarily make your CloudHub devices unavailable but you can continue using Dalmemex.",
                            localTokenSource, versionCheckResult, onLogin);
                    }
                    else if (versionCheckResult.CurrentVersionFailedToReturn)
                    {
                        NotifyCloudHubFirmwareSignalFailure(versionCheckResult.FirmwareSignalFailureMessage);
                    }
                    else if (versionCheckResult.TargetVersionFailedToReturn)
                    {
                        // The target version could not be resolved. After this warning the service
                        // is still connected below in warning mode.
                        _notificationService.Publish("Unable to retrieve target CloudHub firmware version. Your CloudHub is offline and only can be used as an audio device. Please contact help desk.",
                            NotificationLevel.Warning, true);
                    }

                    // Every path that reaches this line connects the service. versionCheckResult
                    // decides whether that happens in warning mode.
                    await ConnectCloudHubService(localTokenSource, versionCheckResult, onLogin);
                }
                else
                {
                    _initDeviceTokenSource?.Cancel();

                    // A fresh source is created even for a disconnect, so the delay below can be
                    // cut short by the next connect or disconnect.
                    _initDeviceTokenSource = new CancellationTokenSource();
                    var localTokenSource = _initDeviceTokenSource;

                    foreach (var device in Devices.Where(d => d.IsConnected))
                    {
                        if (device.Device == VirtualDevice.IO)
                        {
                            // The IO plug handler is detached before closing, so a closing IO unit
                            // cannot push plug events into the CloudSet subject.
                            device.HandsetPlugChanged -= OnHandsetPlugChanged;
                        }
                        device.Close();
                    }
                    // The service-side disconnect and IsConnected take effect right away. Only the
                    // device-service disconnect waits for the delay below.
                    CloudHubService.DisconnectDevice(this);
                    CloudHubService.IsConnected = false;
                    _cloudHubStatusService.Setup(this, false, false, string.Empty, string.Empty, true);

                    // Waits 3 seconds before telling the device service to disconnect. A newer
                    // connect or disconnect cancels this, and then the device-service disconnect
                    // is skipped.
                    try
                    {
                        await Task.Delay(TimeSpan.FromSeconds(3), localTokenSource.Token);
                    }
                    catch
                    {
                        return;
                    }

                    _cloudHubDeviceService?.DisconnectCloudHub();
                }
            }
            finally
            {
                // Released in finally, so every early return above, including a cancelled delay,
                // frees the gate for the next caller.
                _connectGate.Release();
            }
        }

        /// <summary>
        /// Called on the dispatcher from the 2-second throttled subject in RPC mode. For example,
        /// if every device leaves USB while the service is connected, the else branch disconnects.
        /// If the IO unit is on USB but closed, the first branch reconnects.
        /// </summary>
        private async Task ReevaluateDeviceConnection()
        {
            if (_applicationParameters.DisableCloudHubConnection)
            {
                return;
            }

            var anyOnUsb = Devices.Any(d => d.IsOnUsb);
            var anyOnUsbNotConnected = Devices.Any(d => d.IsOnUsb && !d.IsConnected);
            var possiblyReset = CloudHubService?.PossiblyReset == true;

            _logService.Debug(
                $"CloudHub connection re-evaluation: anyOnUsb={anyOnUsb}, anyOnUsbNotConnected={anyOnUsbNotConnected}, " +
                $"cloudHubConnected={CloudHubService?.IsConnected}, possiblyReset={possiblyReset}, " +
                $"deviceStates=[{string.Join(", ", Devices.Select(d => $"{d.Device}:conn={d.IsConnected}:onUsb={d.IsOnUsb}"))}]");

            // Reconnects when something on USB is unopened, or when the service is disconnected or
            // flagged reset. If flagged reset, open devices are closed first so all of them
            // reopen.
            if (anyOnUsbNotConnected || (anyOnUsb && (CloudHubService?.IsConnected == false || possiblyReset)))
            {
                // A flagged reset closes the devices that are still open. The connect that follows
                // then reopens all of them, because PrepareDevicesForFirmwarePreflight opens only
                // closed devices.
                if (possiblyReset)
                {
                    foreach (var device in Devices.Where(d => d.IsConnected))
                    {
                        if (device.Device == VirtualDevice.IO)
                        {
                            device.HandsetPlugChanged -= OnHandsetPlugChanged;
                        }
                        device.Close();
                    }
                }

                if (CloudHubService != null)
                {
                    CloudHubService.PossiblyReset = false;
                }
                // Awaited outside _connectGate. The connect call takes the gate itself, so this
                // call waits for any run already in progress.
                await TryConnectOrDisconnectDevice(true, false);
            }
            else if (Devices.All(d => !d.IsOnUsb) && CloudHubService?.IsConnected == true)
            {
                if (CloudHubService != null)
                {
                    CloudHubService.PossiblyReset = false;
                }
                await TryConnectOrDisconnectDevice(false, false);
            }
        }

        /// <summary>
        /// Counts as success only when a device was detected and both the current and the target
        /// version were read. Whether an upgrade is needed is not part of it.
        /// </summary>
        private static bool FirmwareUpgradePreflightSucceeded(FirmwareVersionCheckResult versionCheckResult)
        {
            return versionCheckResult.DeviceDetected &&
                !versionCheckResult.CurrentVersionFailedToReturn &&
                !versionCheckResult.TargetVersionFailedToReturn;
        }

        /// <summary>
        /// Mirrors the notice branches of the connect path. No device means no notice, and a
        /// missing current version takes priority over a missing target.
        /// </summary>
        private void NotifyFirmwareUpgradePreflightFailure(FirmwareVersionCheckResult versionCheckResult)
        {
            if (!versionCheckResult.DeviceDetected)
            {
                return;
            }

            if (versionCheckResult.CurrentVersionFailedToReturn)
            {
                NotifyCloudHubFirmwareSignalFailure(versionCheckResult.FirmwareSignalFailureMessage);
                return;
            }

            if (versionCheckResult.TargetVersionFailedToReturn)
            {
                _notificationService.Publish("Unable to retrieve target CloudHub firmware version. Your CloudHub is offline and only can be used as an audio device. Please contact help desk.",
                    NotificationLevel.Warning, true);
            }
        }

        /// <summary>
        /// Connects the service even after a failed version check, in warning mode. The later steps
        /// run only while the run is not cancelled: loading function keys, setting up the firmware
        /// version, reading handset status and the final device-service connect.
        /// </summary>
        private async Task ConnectCloudHubService(CancellationTokenSource localTokenSource, FirmwareVersionCheckResult versionCheckResult, bool onLogin)
        {
            if (localTokenSource.IsCancellationRequested)
            {
                return;
            }

            // Connects with a warning unless a device answered its version and no upgrade is
            // needed. The service is connected either way, even on failure.
            var versionMatched = versionCheckResult.DeviceDetected &&
                !versionCheckResult.CurrentVersionFailedToReturn &&
                !versionCheckResult.RequireUpgrade;
            // A successful IO version reply counts as proof that the hub recovered, so the
            // power-cycle notices are cleared.
            if (versionCheckResult.DeviceDetected && !versionCheckResult.CurrentVersionFailedToReturn)
            {
                RemoveCloudHubPowerCycleNotices();
            }

            var hardwareVersion = versionCheckResult.HardwareFirmwareVersion;
            CloudHubService.CloudHubFirmwareVersion = hardwareVersion;
            // This connects the service immediately. The device-service connect comes 3 seconds
            // later, unless a newer run cancels it.
            CloudHubService.ConnectDevice(this, versionMatched ? CloudHubDeviceConnectMode.NoWarning : CloudHubDeviceConnectMode.Warning);
            CloudHubService.IsConnected = true;
            _cloudHubStatusService.Setup(this, versionMatched, versionCheckResult.CurrentVersionFailedToReturn || versionCheckResult.TargetVersionFailedToReturn, versionCheckResult.HardwareFirmwareVersion, versionCheckResult.RequiredFirmwareVersion, false);
            if (!localTokenSource.IsCancellationRequested)
            {
                await _cloudHubSettingsService.LoadFunctionKeys();
                await _cloudHubSettingsService.SetupFirmwareVersion(hardwareVersion);
                var isLeftCloudSetConnected = false;
                var isRightCloudSetConnected = false;
                // Handset status and plug events are used only from IO firmware 0.0.36 on. new
                // Version throws on a text like "Unknown", which is skipped by the failed-version
                // guard.
                if (!versionCheckResult.CurrentVersionFailedToReturn && new Version(hardwareVersion) >= new Version("0.0.36"))
                {
                    // Both reads query the IO unit one after the other. Each can take up to its
                    // 200 ms pause plus a 2-second wait, and each returns false on failure.
                    isLeftCloudSetConnected = await GetHandsetStatus(true);
                    isRightCloudSetConnected = await GetHandsetStatus(false);

                    var io = GetIODevice();
                    if (io != null)
                    {
                        // Remove existing event handler in case this event gets connected twice
                        io.HandsetPlugChanged -= OnHandsetPlugChanged;
                        io.HandsetPlugChanged += OnHandsetPlugChanged;
                    }
                }
                try
                {
                    // Waits 3 seconds before announcing the connection. A new connect or
                    // disconnect cancels this, and then the announcement is skipped.
                    await TaskFactory.Delay(TimeSpan.FromSeconds(3), localTokenSource.Token);
                }
                catch
                {
                    return;
                }
                // Passes the version-matched mode, the login flag and the two handset states read
                // above. Both handset states stay false when the firmware was too old to query.
                _cloudHubDeviceService.ConnectCloudHub(
                    versionMatched ? CloudHubDeviceConnectMode.NoWarning : CloudHubDeviceConnectMode.Warning, onLogin: onLogin,
                    isLeftCloudSetConnected, isRightCloudSetConnected);
            }
        }

        /// <summary>
        /// Forwards into a Subject so that the 250 ms throttled subscriptions can coalesce plug
        /// bursts.
        /// </summary>
        private void OnHandsetPlugChanged(PlugEventCodes plugEvent)
        {
            _cloudSetChangedObservable.OnNext(plugEvent);
        }

        /// <summary>
        /// For example, lhs true sends GetRhsStatus and returns true only when the reply code is
        /// RhsPinPressed. A null reply and any exception, including an empty payload, give false.
        /// </summary>
        private async Task<bool> GetHandsetStatus(bool lhs)
        {
            try
            {
                var plugEventCode = await SendInfoPacketToDevice(
                    new InfoUsbPacket(DeviceComponent.COMPONENT_COMMAND_INTERFACE,
                        lhs ? RegistrationCommandCodes.GetRhsStatus : RegistrationCommandCodes.GetLhsStatus));
                if (plugEventCode != null)
                {
                    return lhs ? plugEventCode.Value == PlugEventCodes.RhsPinPressed : plugEventCode.Value == PlugEventCodes.LhsPinPressed;
                }
                _logService.Error("Cloudhub device returned empty handset status result");
                return false;
            }
            catch (Exception e)
            {
                _logService.Error(e, "Failed to obtain handset result");
                return false;
            }
        }

        public async Task<PlugEventCodes?> SendInfoPacketToDevice(InfoUsbPacket packet)
        {
            // Without an IO device the method returns null and nothing is sent.
            var ioDevice = Devices.OfType<ICloudHubIODevice>().FirstOrDefault();
            if (ioDevice == null)
            {
                return null;
            }

            // The registration page packet goes first and is followed by a 200 ms pause before the
            // info request, so the IO unit is ready to answer.
            var response = new RegistrationPageUsbPacket(true);
            ioDevice.SendToDevice(response.ToBytes().ToArray());
            await TaskFactory.Delay(TimeSpan.FromMilliseconds(200));

            var tcs = new TaskCompletionSource<DataReceivedArgs>();
            // Only replies from the command-interface component are taken. Returning true marks
            // the packet as taken, and the first such reply sets the result.
            bool GetResponseData(DataReceivedArgs data)
            {
                if (data.ToPacket().Component == DeviceComponent.COMPONENT_COMMAND_INTERFACE)
                {
                    if (!tcs.TrySetResult(data))
                    {
                        _logService.Debug("Ignoring duplicate Cloudhub info packet response.");
                    }
                    return true;
                }
                return false;
            }

            try
            {
                ioDevice.DataReceived += GetResponseData;
                ioDevice.SendToDevice(packet.ToBytes().ToArray());
                _logService.Trace($"Cloudhub RegistrationInfoUsbPacket sent to {ioDevice?.Device}, deviceType={ioDevice?.GetType()}, SendRegistrationInfoPacketToIoDevice.");
                // Waits up to 2 seconds. If no audio-subsystem reply comes, null is returned.
                await TaskFactory.WhenAny(new Task[] { tcs.Task, TaskFactory.Delay(TimeSpan.FromSeconds(2)) });
            }
            finally
            {
                // The handler is detached in finally, so a reply that arrives after the timeout
                // can no longer complete tcs.
                ioDevice.DataReceived -= GetResponseData;
            }

            if (tcs.Task.IsCompleted)
            {
                // The first non-zero byte of the payload is taken as the plug event code. An
                // all-zero payload leaves the array empty and indexing it throws, which
                // GetHandsetStatus catches as false.
                var responseData = tcs.Task.Result.Data.Skip(3).Take(60).Where(b => b != 0).ToArray();
                // The byte is cast to PlugEventCodes without checking that it is a defined value
                // of that enum.
                return (PlugEventCodes)responseData[0];
            }
            return null;
        }

        /// <summary>
        /// Sends a bootloader packet to the first IO device unless it is using the bulk transport.
        /// All errors are logged and swallowed.
        /// </summary>
        public void SendBootloaderPacketToIoDevice(BootloaderUsbPacket packet)
        {
            try
            {
                var ioDevice = Devices.OfType<ICloudHubIODevice>().FirstOrDefault();
                if (ioDevice == null) return;
                // Bootloader packets are not sent over the bulk transport.
                if (ioDevice is CloudHubLocalDeviceBase localDevice &&
                    localDevice.ActiveTransportKind == UsbTransportKind.WinUsbBulk)
                {
                    _logService.Debug(
                        $"Cloudhub BootLoaderUsbPacket skipped for {ioDevice.Device}; active transport is bulk. " +
                        "SendBootLoaderPacketToIoDevice.");
                    return;
                }

                ioDevice?.SendToDevice(packet.ToBytes().ToArray());
                _logService.Trace($"Cloudhub BootLoaderUsbPacket sent to {ioDevice?.Device}, deviceType={ioDevice?.GetType()}, SendBootLoaderPacketToIoDevice.");
            }
            catch (Exception e)
            {
                _logService.Error(e, "SendPacketToIoDevice failed");
            }
        }

        /// <summary>
        /// Same rules as the IO variant, but for a caller-chosen device. A null device or a bulk
        /// transport sends nothing.
        /// </summary>
        public void SendBootloaderPacketToDevice(BootloaderUsbPacket packet, ICloudHubDevice device)
        {
            try
            {
                if (device == null) return;
                if (device is CloudHubLocalDeviceBase localDevice &&
                    localDevice.ActiveTransportKind == UsbTransportKind.WinUsbBulk)
                {
                    _logService.Debug(
                        $"Cloudhub BootLoaderUsbPacket skipped for {device.Device}; active transport is bulk. " +
                        "SendBootLoaderPacketToDisplayDevice.");
                    return;
                }

                device?.SendToDevice(packet.ToBytes().ToArray());
                _logService.Trace($"Cloudhub BootLoaderUsbPacket sent to {device?.Device}, deviceType={device?.GetType()}, SendBootLoaderPacketToDisplayDevice.");
            }
            catch (Exception e)
            {
                _logService.Error(e, "SendBootloaderPacketToDevice failed");
            }
        }

        public void SendRegistrationPacketToIoDevice(RegistrationUsbPacket packet)
        {
            try
            {
                var ioDevice = Devices.OfType<ICloudHubIODevice>().FirstOrDefault();
                if (ioDevice == null) return;

                // The page packet is sent right before the command with no pause, unlike the 200
                // ms pause in the info-request path.
                var response = new RegistrationPageUsbPacket(true);
                ioDevice?.SendToDevice(response.ToBytes().ToArray());
                ioDevice?.SendToDevice(packet.ToBytes().ToArray());
                _logService.Trace($"Cloudhub RegistrationUsbPacket sent to {ioDevice?.Device}, deviceType={ioDevice?.GetType()}, SendRegistrationPacketToIoDevice.");
            }
            catch (Exception e)
            {
                _logService.Error(e, "SendRegistrationPacketToIoDevice failed");
            }
        }

        /// <summary>
        /// Sends the CloudHub VDI high-speed mode override.
        /// </summary>
        public bool SetCloudHubHighSpeedMode(bool enabled)
        {
            var packet = new RegistrationUsbPacket(
                DeviceComponent.COMPONENT_COMMAND_INTERFACE,
                enabled ? RegistrationCommandCodes.UsbHub1EnableHighSpeed : RegistrationCommandCodes.UsbHub1DisableHighSpeed);

            try
            {
                var ioDevice = Devices.OfType<ICloudHubIODevice>().FirstOrDefault();
                if (ioDevice == null)
                {
                    _logService.Warn("Cloudhub HS mode command skipped; no IO device is available.");
                    return false;
                }

                var response = new RegistrationPageUsbPacket(true);
                ioDevice.SendToDevice(response.ToBytes().ToArray());
                ioDevice.SendToDevice(packet.ToBytes().ToArray());
                _logService.Kpi($"Cloudhub HS mode command sent. Enabled={enabled}.");
                return true;
            }
            catch (Exception e)
            {
                _logService.Error(e, "SetCloudHubHighSpeedMode failed");
                return false;
            }
        }

        /// <summary>
        /// Sends an LCD registration packet to one caller-chosen device, with the page packet
        /// first. A null device sends nothing and all errors are logged.
        /// </summary>
        public void SendRegistrationPacketToLcdDevice(RegistrationUsbPacketLcd packet, ICloudHubDevice device)
        {
            try
            {
                if (device == null) return;

                var response = new RegistrationPageUsbPacket(true);
                device?.SendToDevice(response.ToBytes().ToArray());
                device?.SendToDevice(packet.ToBytes().ToArray());
                _logService.Trace($"Cloudhub RegistrationUsbPacket sent to {device?.Device}, deviceType={device?.GetType()}, SendRegistrationPacketToLcdDevice.");
            }
            catch (Exception e)
            {
                _logService.Error(e, "SendRegistrationPacketToLcdDevice failed");
            }
        }

        /// <summary>
        /// Reaches only displays that are connected at the moment. Each one gets its own page
        /// packet before the command, and the first exception stops the remaining displays.
        /// </summary>
        private void SendRegistrationPacketToDisplayDevices(RegistrationUsbPacket packet)
        {
            try
            {
                foreach (var displayDevice in Devices.OfType<ICloudHubDisplayDevice>().Where(d => d.IsConnected))
                {
                    var response = new RegistrationPageUsbPacket(true);
                    displayDevice?.SendToDevice(response.ToBytes().ToArray());
                    displayDevice?.SendToDevice(packet.ToBytes().ToArray());
                    _logService.Trace($"Cloudhub RegistrationUsbPacket sent to {displayDevice?.Device}, deviceType={displayDevice?.GetType()}, SendRegistrationPacketToDisplayDevices.");
                }
            }
            catch (Exception e)
            {
                _logService.Error(e, "Failed to send Registration packet to display devices");
            }
        }

        /// <summary>
        /// Returns the version text, the bootloader sentinel, or null. Null comes from a timeout or
        /// from cancelling cts. The handler accepts the first reply that completes tcs, so a
        /// bootloader answer that arrives before the version reply wins.
        /// </summary>
        protected async Task<string> GetFirmwareVersionOfDevice(ICloudHubDevice device, RegistrationInfoUsbPacket packet, CancellationTokenSource cts)
        {
            // This request uses page flag false, while the command paths send a page packet with
            // flag true.
            var registrationPacketPage = new RegistrationPageUsbPacket(false);
            device.SendToDevice(registrationPacketPage.ToBytes().ToArray());
            _logService.Info($"Cloudhub RegistrationPageUsbPacket sent to {device.Device}, deviceType={device.GetType()}, GetFirmwareVersionOfDevice.", Loggers.Hardware);

            var tcs = new TaskCompletionSource<string>();

            Func<DataReceivedArgs, bool> GetResponseData = (data) =>
            {
                // A reply with bytes 9 and 129 at positions 1 and 2 carries an ASCII version in
                // bytes 3 to 62. Zero bytes are dropped before parsing.
                if (data.Data?.Length > 2 && data.Data[1] == 9 && data.Data[2] == 129)
                {
                    var otherData = data.Data.Skip(3).Take(60).Where(b => b != 0).ToArray();
                    var otherVersion = Encoding.ASCII.GetString(otherData);
                    var version = ParseVersion(otherVersion);
                    // An unparseable reply is still consumed (returns true) but does not complete
                    // the wait, so a later valid reply can still set the version.
                    if (!string.IsNullOrEmpty(version) && !tcs.Task.IsCompleted)
                    {
                        _logService.Info($"Cloudhub RegistrationInfoUsbPacket response from {device.Device}, deviceType={device.GetType()}, interpreted as: {version}.", Loggers.Hardware);
                        if (!tcs.TrySetResult(version))
                        {
                            _logService.Debug($"Ignoring duplicate firmware version response from {device.Device}.");
                        }
                    }
                    return true;
                }
                else if (data.ToPacket().Component == DeviceComponent.COMPONENT_BOOTLOADER)
                {
                    // Any bootloader-component packet counts as the answer. The first reply to
                    // complete tcs decides the result, and later replies are only logged.
                    if (!tcs.TrySetResult(BootloaderVersionSentinel))
                    {
                        _logService.Debug($"Ignoring duplicate bootloader firmware version sentinel response from {device.Device}.");
                    }
                    _logService.Info($"Cloudhub BTLDR_CMD_GET_CURR_FW_VER response from {device.Device}, deviceType={device.GetType()}, data: {BitConverter.ToString(data.Data)}.", Loggers.Hardware);
                    return true;
                }
                return false;
            };

            try
            {
                device.DataReceived += GetResponseData;
                device.SendToDevice(packet.ToBytes().ToArray());
                _logService.Info($"Cloudhub RegistrationInfoUsbPacket sent to {device.Device}, deviceType={device.GetType()}, GetFirmwareVersionOfDevice.", Loggers.Hardware);
                // Over the bulk transport the bootloader connect command is not sent; only the
                // registration version request goes out.
                if (device is CloudHubLocalDeviceBase localDevice &&
                    localDevice.ActiveTransportKind == UsbTransportKind.WinUsbBulk)
                {
                    _logService.Info(
                        $"Cloudhub BTLDR_CMD_CONNECT skipped for {device.Device}, " +
                        $"deviceType={device.GetType()}, transport={localDevice.ActiveTransportKind}, GetFirmwareVersionOfDevice.", Loggers.Hardware);
                }
                else
                {
                    // On the non-bulk transport a bootloader connect command follows the version
                    // request. A device running its bootloader can then answer through the
                    // bootloader branch of the handler.
                    var bootloaderPacketData = new BootloaderUsbPacket
                    {
                        Header = (byte)DeviceComponent.COMPONENT_BOOTLOADER,
                        BootloaderData = new BtldrData()
                    };
                    bootloaderPacketData.BootloaderData.bcmd = 0x01; //command = connect
                    bootloaderPacketData.BootloaderData.dir = 0x00;
                    bootloaderPacketData.BootloaderData.status = 0x00;
                    device.SendToDevice(bootloaderPacketData.ToBytes().ToArray());
                    _logService.Info($"Cloudhub BTLDR_CMD_CONNECT sent to {device.Device}, deviceType={device.GetType()}, GetFirmwareVersionOfDevice.", Loggers.Hardware);
                }
                // The wait ends on a reply or on VersionCheckTimeoutSeconds. Cancelling cts makes
                // Delay throw, which returns null below.
                await TaskFactory.WhenAny(new Task[] { tcs.Task, TaskFactory.Delay(TimeSpan.FromSeconds(device.VersionCheckTimeoutSeconds), cts.Token) });
            }
            catch (OperationCanceledException)
            {
                // Cancellation through cts also reports no version, the same as a timeout.
                return null;
            }
            finally
            {
                device.DataReceived -= GetResponseData;
            }

            // Null means no reply within the timeout.
            return tcs.Task.IsCompleted ? tcs.Task.Result : null;
        }

        /// <summary>
        /// The base version makes a single attempt. Subclasses can override it to retry. Both
        /// IsUpgradeRequired and GetMainCpuVersion go through this hook.
        /// </summary>
        protected virtual Task<string> GetFirmwareVersionOfDeviceWithRetry(ICloudHubDevice device, RegistrationInfoUsbPacket packet, CancellationTokenSource cts)
        {
            return GetFirmwareVersionOfDevice(device, packet, cts);
        }

        /// <summary>
        /// Opens the device and retries until it answers a version request or OpenTimeoutSeconds
        /// runs out. For example, with OpenTimeoutSeconds of 10 and each silent attempt waiting its
        /// VersionCheckTimeoutSeconds of 3, only about three attempts fit. Cancellation is
        /// swallowed, and callers judge the result from IsConnected.
        /// </summary>
        protected async Task OpenDeviceWithResponseAsync(ICloudHubDevice device, CancellationTokenSource cts)
        {
            try
            {
                var timeSpan = TimeSpan.FromSeconds(device.OpenTimeoutSeconds);
                // The local source carries only the open timeout. It is linked below with the
                // caller's token, so either one stops the open.
                using var localCancellationTokenSource = new CancellationTokenSource();

                localCancellationTokenSource.CancelAfter(timeSpan);

                using (var combinedCancellationToken = CancellationTokenSource.CreateLinkedTokenSource(
                    localCancellationTokenSource.Token, cts.Token))
                {
                    // Opens and asks for the version repeatedly until a version comes back or
                    // OpenTimeoutSeconds runs out. A silent device is closed before each retry so
                    // OpenAsync starts fresh.
                    bool interrogated;
                    do
                    {
                        // The linked token goes to both the open and the version query, so an
                        // outer cancel also interrupts the wait for the version reply.
                        await device.OpenAsync(combinedCancellationToken);
                        interrogated = !string.IsNullOrEmpty(await GetFirmwareVersionOfDevice(device,
                            new RegistrationInfoUsbPacket(DeviceComponent.COMPONENT_COMMAND_INTERFACE, RegistrationInfoTypes.FirmwareVersion),
                            combinedCancellationToken));
                        // After the local timeout fires the device is left open. Callers then see
                        // it as connected or not from IsConnected.
                        if (!interrogated && !localCancellationTokenSource.IsCancellationRequested)
                        {
                            _logService.Info($"Cloudhub {device.Device} did not respond on opening.");
                            device.Close();
                        }
                    }
                    while (!interrogated && !localCancellationTokenSource.IsCancellationRequested);
                    return;
                }
            }
            catch (OperationCanceledException)
            {
                // A cancel or timeout is only logged. The device keeps whatever state OpenAsync
                // left it in.
                _logService.Info($"Cloudhub {device.Device} open cancelled.");
            }
            catch (ObjectDisposedException)
            {
                _logService.Info($"Cloudhub {device.Device} open aborted: cancellation source disposed.");
            }
        }

        public void SendKeepAlive()
        {
            // Sent to the IO unit and to every connected display, each with its own page packet.
            var packet = new RegistrationUsbPacket(DeviceComponent.COMPONENT_COMMAND_INTERFACE, RegistrationCommandCodes.KeepAlive);
            _logService.Trace("Cloudhub SendKeepAlive to IoDevice and DisplayDevices.");
            SendRegistrationPacketToIoDevice(packet);
            SendRegistrationPacketToDisplayDevices(packet);
        }

        public void ToggleKeepAlive(bool enable, int timeSpanInSeconds)
        {
            var command = enable ? RegistrationCommandCodes.KeepAliveEnable : RegistrationCommandCodes.KeepAliveDisable;
            var packet = new RegistrationUsbPacket(DeviceComponent.COMPONENT_COMMAND_INTERFACE, command);
            // For example, 44 seconds is sent as the two characters 4 and 4. A disable packet
            // carries no data.
            if (enable)
            {
                // The keep-alive timeout is sent as text in a 60-byte field.
                packet.Data = timeSpanInSeconds.ToString().GetBytes(Constants.REGIF_MAX_SIZE_DATA_IN_PKT, true);
            }
            SendRegistrationPacketToIoDevice(packet);
            SendRegistrationPacketToDisplayDevices(packet);
        }

        public void OnLogOff()
        {
            // Events are disabled before the devices are closed, so the removals during logoff do
            // not trigger a reconnect.
            _enableUsbEvent = false;
            IsFirmwareMode = false;
            CloseOnLogOff();
        }

        /// <summary>
        /// Handles only the last-speaker-reset status event, and only one at a time. For example,
        /// faults arriving under 3 seconds apart take the counter from 0 to 5 with a 500 ms delay
        /// each. From then on the delay is 1 second until the counter passes 63, then 60 seconds.
        /// Returns true only when the reset step completed without an exception.
        /// </summary>
        protected async Task<bool> ProcessStatusResponseData(DataReceivedUsbPacket dataReceivedUsbPacket)
        {
            var handled = false;
            // _processing drops speaker-reset events that arrive while a reset is already in
            // progress, so only one amp reset runs at a time.
            if (dataReceivedUsbPacket.Packet.StatusEvent == (uint)hru_status_t.LAST_SPEAKER_RESET && !_processing)
            {
                _processing = true;
                // Uses local wall-clock time, so a clock change between faults alters the measured
                // gap.
                var now = DateTime.Now;
                var miliSecondsDelay = 500;
                try
                {
                    // First fault: no previous reset, so the span is int.MinValue, which is below
                    // every threshold and counts as a rapid repeat.
                    var secondsSpan = !_lastSpeakerReset.HasValue ? int.MinValue : (now - _lastSpeakerReset.Value).TotalSeconds;
                    _lastSpeakerReset = now;
                    // Counter bands: 0-4 climbs on resets under 3 seconds apart, 5-63 climbs on
                    // resets under 10 seconds apart with a 1 second delay, 64 and up backs off
                    // with a 60 second delay. Any slower fault decrements, never below zero.
                    if (_speakerResetCounter > 4 && _speakerResetCounter < 64)
                    {
                        if (secondsSpan < 10)
                        {
                            _speakerResetCounter++;
                        }
                        else
                        {
                            // For example, at counter 10 a fault 15 seconds after the previous one
                            // lowers the counter to 9, and the delay is still 1000 ms.
                            _speakerResetCounter = Math.Max(0, _speakerResetCounter - 1);
                        }
                        miliSecondsDelay = 1000;
                    }
                    else if (_speakerResetCounter >= 64)
                    {
                        _logService.Error("CloudHub Reset failing reset attempts, backing off reset");
                        // The span is in seconds, so this compares against 240 seconds (4 minutes).
                        // Only a gap at least that long resets the counter to zero from the
                        // back-off band.
                        if (secondsSpan < 4 * 60)
                        {
                            miliSecondsDelay = 60000;
                            _speakerResetCounter++;
                        }
                        else
                        {
                            // In this case the counter drops to 0, and the delay stays at the 500
                            // ms default.
                            _speakerResetCounter = 0;
                        }
                    }
                    else if (secondsSpan < 3)
                    {
                        _speakerResetCounter++;
                    }
                    else
                    {
                        _speakerResetCounter = Math.Max(0, _speakerResetCounter - 1);
                    }
                    _logService.Error("CloudHub Speaker fault detected");
                    if (CloudHubService != null)
                    {
                        // The delay (500, 1000 or 60000 ms by band) runs before the amp reset, so
                        // a faulting speaker is not reset in a tight loop.
                        await Task.Delay(miliSecondsDelay);
                        // Without a service the delay and the reset are skipped, but the event
                        // still counts as handled.
                        CloudHubService.ResetInternalAmp();
                        _logService.Info("CloudHub Speaker reset");
                    }
                    handled = true;
                }
                catch (Exception e)
                {
                    _logService.Error(e, "Failed to reset CloudHub Speaker");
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
        /// Closes and marks removed every device, whether or not it was open. After logoff a device
        /// is treated as on USB again only after a new add event, or after the login path marks it
        /// added.
        /// </summary>
        public void CloseOnLogOff()
        {
            foreach (var device in Devices)
            {
                if (device.Device == VirtualDevice.IO)
                {
                    device.HandsetPlugChanged -= OnHandsetPlugChanged;
                }
                device.Close();
                device.UsbRemoved();
            }
            // Assumes Init ran. The service disconnect, IsConnected and the status reset happen
            // immediately, with none of the delayed device-service disconnect that the disconnect
            // branch uses.
            CloudHubService.DisconnectDevice(this);
            CloudHubService.IsConnected = false;
            _cloudHubStatusService.Setup(this, false, false, string.Empty, string.Empty, true);
        }

        public void PressButton(ButtonType buttonType, bool pressed, uint index)
        {
            // Forwards the press with this controller as the source, so the service can tell which
            // controller raised it.
            CloudHubService.PressButton(this, buttonType, pressed, index);
        }

        public void RegisterUsbDeviceNotification(IntPtr windowHandle)
        {
            var ioDevice = Devices.OfType<ICloudHubIODevice>().FirstOrDefault();
            // Only the first IO device registers for window notifications. Without an IO device
            // nothing is registered.
            ioDevice?.RegisterUsbDeviceNotification(windowHandle);
        }

        /// <summary>
        /// Runs on the Rx interval timer thread every 2 seconds. For example, the first poll finds
        /// a device present and publishes an add. Later polls stay quiet while it remains present
        /// and on USB. An unplug changes the stored presence and publishes a removal.
        /// </summary>
        private void PublishBulkDevicePresenceChanges()
        {
            try
            {
                var localDevices = Devices?.OfType<CloudHubLocalDeviceBase>().ToArray();
                if (localDevices == null || localDevices.Length == 0)
                {
                    return;
                }

                foreach (var localDevice in localDevices)
                {
                    // An unknown presence, caused by a failed lookup, skips the device and leaves
                    // its stored value untouched, so no false removal is published.
                    if (!TryGetBulkDevicePresence(localDevice, out var present))
                    {
                        continue;
                    }

                    var shouldPublish = false;
                    lock (_bulkDevicePresenceLock)
                    {
                        // First sighting publishes only when present, so absent devices raise no
                        // removal at startup. Afterward only changes publish. A device still
                        // present but not marked on USB is re-published each poll until it is.
                        if (!_bulkDevicePresenceByProductId.TryGetValue(localDevice.ProductId, out var priorPresent))
                        {
                            _bulkDevicePresenceByProductId[localDevice.ProductId] = present;
                            shouldPublish = present;
                        }
                        else if (priorPresent != present)
                        {
                            _bulkDevicePresenceByProductId[localDevice.ProductId] = present;
                            shouldPublish = true;
                        }
                        else if (present && !localDevice.IsOnUsb)
                        {
                            shouldPublish = true;
                        }
                    }

                    if (shouldPublish)
                    {
                        _logService.Info(
                            $"CloudHub bulk USB Event - Device: {localDevice.Device}, ProductId={localDevice.ProductId}, " +
                            $"VendorId={localDevice.VendorId}, IsAdded={present}.");
                        // The synthetic event goes through the same filters as aggregator events,
                        // so the per-device handler matches it by vendor and product id.
                        PublishDeviceChanged(new DeviceInfo(localDevice.VendorId, localDevice.ProductId, present));
                    }
                }
            }
            catch (Exception ex)
            {
                _logService.Error(ex, "CloudHub bulk device poll failed.");
            }
        }

        private bool TryGetBulkDevicePresence(CloudHubLocalDeviceBase device, out bool present)
        {
            present = false;
            try
            {
                // The device counts as present when at least one bulk interface path exists for
                // its vendor and product id.
                present = WinUsbBulkPathLocator.FindBulkInterfacePaths(device.VendorId, device.ProductId).Count > 0;
                return true;
            }
            catch (Exception ex)
            {
                var now = DateTime.UtcNow;
                // Poll failures are logged at most once a minute to avoid flooding the log every 2
                // seconds.
                if (now - _lastBulkDevicePollFailureLogUtc >= BulkDevicePollFailureLogInterval)
                {
                    _lastBulkDevicePollFailureLogUtc = now;
                    _logService.Warn(
                        $"CloudHub bulk device poll failed. ProductId={device.ProductId}, " +
                        $"VendorId={device.VendorId}, message={ex.Message}");
                }
                return false;
            }
        }

        private void PublishDeviceChanged(DeviceInfo deviceInfo)
        {
            // The lock serialises OnNext from the event aggregator and the poll timer, because a
            // Subject must not be called concurrently.
            lock (_deviceChangedObservableLock)
            {
                _deviceChangedObservable.OnNext(deviceInfo);
            }
        }

        private void SendToDevice(VirtualDevice device, byte[] packet)
        {
            // Packets go only to a display matching the target. A non-display target or a closed
            // display sends nothing.
            var display = Devices.OfType<ICloudHubDisplayDevice>().FirstOrDefault(d => d.Device == device);
            // A closed display gets nothing. A target with no matching display makes display null,
            // and the null-conditional send below does nothing.
            if (display != null && !display.IsConnected)
            {
                return;
            }

            try
            {
                display?.SendToDevice(packet);
            }
            catch (Exception e)
            {
                _logService.Error(e, "SendToDevice bytes failed");
            }
        }

        /// <summary>
        /// Cleared on logoff and otherwise set by subclasses.
        /// </summary>
        public bool IsFirmwareMode { get; protected set; }

        /// <summary>
        /// Null when there is no IO device or when the IO device is not a CloudHubDeviceBase.
        /// </summary>
        public string? ActiveIoTransportDescription =>
            GetIODevice() is CloudHubDeviceBase deviceBase
                ? deviceBase.ActiveTransportDescription
                : null;

        private void CloudhubWrongSessionWarning()
        {
            // Runs only in VDI modes. Outside VDI nothing is warned and the expectation preference
            // is not changed.
            if (VdiModeService.VdiMode != VdiMode.NoneVdi)
            {
                // In VDI, warns when a hub was expected but not found, and records that a hub is
                // expected once one is seen.
                if (!_cloudHubDeviceService.CloudHubDetected() && _userPreferenceCacheService.General.ExpectedCloudHub)
                {
                    // Expected but not detected: the warning tells the user, and the preference is
                    // left as is.
                    _notificationService.Publish("CloudHub not detected. If you have a CloudHub connected to this PC, please restart Dalmemex on your first VDI session.", NotificationLevel.Warning, true, true);
                    _logService.Log(LogLevel.Info, "CloudHub not detected in VDI mode while being expected.");
                }
                else if (_cloudHubDeviceService.CloudHubDetected() && !_userPreferenceCacheService.General.ExpectedCloudHub)
                {
                    // Once a hub is seen in VDI, the preference persists. Later sessions that find
                    // no hub then get the warning above.
                    _userPreferenceCacheService.General.ExpectedCloudHub = true;
                    _logService.Log(LogLevel.Info, "Set General.ExpectedCloudHub to True");
                }
            }
        }

        /// <summary>
        /// The login entry point. The presence check runs before the disable flag is tested, so
        /// UsbDevicePresent is called even when the connection is disabled.
        /// </summary>
        public async Task TryInitializeDevice()
        {
            if (await ShouldAttemptCloudHubConnection() && !_applicationParameters.DisableCloudHubConnection)
            {
                await TryConnectOrDisconnectDevice(true, true);
                // Runs after the connect has finished, so the detection result reflects this
                // login's attempt.
                CloudhubWrongSessionWarning();
            }
            else if (!_applicationParameters.DisableCloudHubConnection && CheckForUnenumerableDevices())
            {
                // Setting the flag lets the throttled USB handler remove the notice once the
                // errored child clears or the IO unit appears.
                _hadUnenumerableDevices = true;
                NotifyAboutUnenumerableDevices();
            }

            // USB events are handled only after the first connect attempt, so startup opening does
            // not race event-driven connects.
            _enableUsbEvent = true;
        }

        private bool CheckForUnenumerableDevices()
        {
            if (this.VdiModeService.VdiMode != VdiMode.NoneVdi)
            {
                return false;
            }

            // Always false in VDI modes. Otherwise it looks for errored children of the hub's
            // fixed vendor and product ids.
            var children = UsbChildDeviceChecker.FindErroredChildren(0x2C82, 0x0301, _logService);
            return children.Count > 0;
        }

        /// <summary>
        /// Published as a persistent warning and removed by RemoveUnenumerableDevicesNotice or by
        /// the power-cycle cleanup.
        /// </summary>
        private void NotifyAboutUnenumerableDevices()
        {
            _notificationService.Publish(PartialCloudHubFailureMessage, NotificationLevel.Warning, true, true);
        }

        protected void MarkCloudHubRequiresPowerCycle()
        {
            // Before Init the service is null and nothing is flagged.
            if (CloudHubService != null)
            {
                CloudHubService.PossiblyReset = true;
            }
        }

        protected void RemoveCloudHubPowerCycleNotices()
        {
            // All five power-cycle style notices are removed, including the partial-failure
            // notice, but the flag _hadUnenumerableDevices is left unchanged.
            string[] messages =
            {
                CloudHubFirmwareSignalFailureMessage,
                CloudHubFirmwareUpgradeFailureMessage,
                CloudHubFatalRecoveryFailureMessage,
                CloudHubDeviceInUseMessage,
                PartialCloudHubFailureMessage
            };
            RemoveCloudHubNotifications(messages);
        }

        private void RemoveCloudHubNotifications(params string[] messages)
        {
            // Matching uses exact message equality. The filtered items are copied into an array
            // first, because removing items while enumerating the live collection would throw.
            foreach (var notification in _notificationService.NotificationItemList.Where(n => messages.Contains(n.Message)).ToArray())
            {
                notification.RemoveItem();
            }

            // Pending notices are dropped too, so a queued copy does not appear after the
            // condition has cleared.
            foreach (var notification in _notificationService.PendingNotificationItems.Where(n => messages.Contains(n.Message)).ToArray())
            {
                _notificationService.PendingNotificationItems.Remove(notification);
            }
        }

        private void RemoveUnenumerableDevicesNotice()
        {
            // Matches by substring and checks only the shown list, not the pending items.
            foreach (var notification in _notificationService.NotificationItemList.Where(n => n.Message?.Contains(PartialCloudHubFailureMessage) ?? false).ToList())
            {
                notification.RemoveItem();
            }
        }

        protected void NotifyCloudHubFirmwareSignalFailure(string? failureMessage = null)
        {
            // The detail text is only logged. The user always sees the fixed signal-failure
            // notice.
            if (!string.IsNullOrWhiteSpace(failureMessage))
            {
                _logService.Warn($"CloudHub firmware signal failure: {failureMessage.Trim()}");
            }
            // Flags the hub as possibly reset so the next USB event or re-evaluation reopens every
            // device.
            MarkCloudHubRequiresPowerCycle();
            _notificationService.Publish(
                CloudHubFirmwareSignalFailureMessage,
                NotificationLevel.Warning,
                true,
                true);
        }

        protected void NotifyCloudHubFatalRecoveryFailure(string? failureMessage = null)
        {
            if (!string.IsNullOrWhiteSpace(failureMessage))
            {
                _logService.Error($"CloudHub fatal recovery failure: {failureMessage.Trim()}");
            }
            // A fatal failure replaces the other power-cycle notices, so only this one stays
            // shown.
            RemoveCloudHubNotifications(CloudHubFirmwareSignalFailureMessage, CloudHubFirmwareUpgradeFailureMessage, CloudHubDeviceInUseMessage, PartialCloudHubFailureMessage);
            // Flags the hub as possibly reset, so the next USB event or re-evaluation closes and
            // reopens every device.
            MarkCloudHubRequiresPowerCycle();
            _notificationService.Publish(
                CloudHubFatalRecoveryFailureMessage,
                NotificationLevel.Warning,
                true,
                true);
        }

        /// <summary>
        /// Returns true after publishing one in-use notice that lists each blocked device with its
        /// Win32 error. Devices of other types are never counted.
        /// </summary>
        protected bool NotifyIfCloudHubDeviceOpenBlocked(IEnumerable<ICloudHubDevice> devices)
        {
            // Only CloudHubDeviceBase devices report an in-use open failure. Others never count as
            // blocked.
            var blockedDevices = devices.OfType<CloudHubDeviceBase>()
                .Where(device => device.LastOpenFailedBecauseDeviceInUse)
                .ToArray();
            if (!blockedDevices.Any())
            {
                return false;
            }

            _logService.Warn(
                "CloudHub device open blocked, likely by another application. " +
                $"Devices={string.Join(", ", blockedDevices.Select(device => $"{device.Device}:Win32Error={device.LastOpenWin32Error}"))}");
            _notificationService.Publish(CloudHubDeviceInUseMessage, NotificationLevel.Warning, true);
            return true;
        }

        private void PublishFirmwareUpdateNotification(string message, CancellationTokenSource localTokenSource, FirmwareVersionCheckResult versionCheckResult, bool onLogin)
        {
            // Showing the update offer clears stale power-cycle notices. Update upgrades and then
            // reconnects with fresh versions; Skip connects with the versions already checked.
            RemoveCloudHubPowerCycleNotices();
            _notificationService.Publish(message,
                "Update", "", () =>
                {
                    _logService.Kpi("User Started Firmware Update");
                    _dispatcherProvider.Dispatcher.BeginInvoke(async () =>
                    {
                        // Remove the event handlers before performing the upgrade, otherwise the plug event from the upgrade process
                        // becomes stuck processing
                        var io = GetIODevice();
                        if (io != null)
                        {
                            io.HandsetPlugChanged -= OnHandsetPlugChanged;
                        }

                        if (await Upgrade(localTokenSource))
                        {
                            _logService.Kpi("User Completed Firmware Update");
                        }
                        else
                        {
                            // A failed upgrade leaves the service as it was connected earlier in
                            // the connect run, and the plug handler stays detached.
                            return;
                        }

                        var versionPostInstallCheckResult = await IsUpgradeRequired(localTokenSource, true);
                        await ConnectCloudHubService(localTokenSource, versionPostInstallCheckResult, onLogin);
                    });

                }, NotificationLevel.Info, false, true, null, false, () =>
                {
                    _logService.Kpi("User Skipped Firmware Update");
                    _dispatcherProvider.Dispatcher.BeginInvoke(async () =>
                    {
                        // Skip reconnects with the result from the original check. If a newer run
                        // cancelled the token in the meantime, the call returns immediately.
                        await ConnectCloudHubService(localTokenSource, versionCheckResult, onLogin);
                    });
                });
        }

        protected virtual Task<bool> ShouldAttemptCloudHubConnection()
        {
            // Subclasses can change what counts as a hub being present. The base version asks
            // UsbDevicePresent.
            return UsbDevicePresent();
        }

        protected virtual async Task<CloudHubDevicePreparationStatus> PrepareDevicesForFirmwarePreflight(CancellationTokenSource localTokenSource)
        {
            // The presence check comes first, so no device is opened when no hub is present.
            if (!await ShouldAttemptCloudHubConnection())
            {
                return CloudHubDevicePreparationStatus.NoDevice;
            }

            // Only closed devices are opened, in parallel. A device still closed afterward makes
            // the result Failed unless an in-use block was already notified.
            await Task.WhenAll(Devices.Where(d => !d.IsConnected).Select(device => OpenDeviceWithResponseAsync(device, localTokenSource)));

            // An in-use block takes priority over the plain Failed result, so only the in-use
            // notice is shown.
            if (NotifyIfCloudHubDeviceOpenBlocked(Devices))
            {
                return CloudHubDevicePreparationStatus.FailedAlreadyNotified;
            }

            return Devices.Any(d => !d.IsConnected)
                ? CloudHubDevicePreparationStatus.Failed
                : CloudHubDevicePreparationStatus.Ready;
        }

        public IEnumerable<ICloudHubDisplayDevice> GetDisplayDevices()
        {
            // Enumerates Devices lazily on each call and includes displays that are not connected.
            return Devices.OfType<ICloudHubDisplayDevice>();
        }

        public ICloudHubIODevice? GetIODevice()
        {
            // Returns the first IO device in Devices order, or null when there is none.
            return Devices.OfType<ICloudHubIODevice>().FirstOrDefault();
        }

        /// <summary>
        /// Step1 - Get Main Cpu Version, ALWAYS!! - This uses IO devices!!
        /// </summary>
        public async Task GetMainCpuVersion(FirmwareVersionCheckResult result, CancellationTokenSource cts)
        {
            // Set before the query, so an IO unit that does not answer is reported as detected
            // with CurrentVersionFailedToReturn. Without an IO device the version call throws, and
            // the catch below records the failure.
            result.DeviceDetected = true;
            try
            {
                var ioDeviceCpuVersion = await GetFirmwareVersionOfDeviceWithRetry(GetIODevice(),
                    new RegistrationInfoUsbPacket(DeviceComponent.COMPONENT_COMMAND_INTERFACE, RegistrationInfoTypes.FirmwareVersion),
                    cts);
                if (ioDeviceCpuVersion != null)
                {
                    _logService.Info("Cloudhub device returned version result as " + ioDeviceCpuVersion);
                    result.HardwareFirmwareVersion = ioDeviceCpuVersion;
                }
                else
                {
                    _logService.Error("Cloudhub device returned empty version result");
                    result.CurrentVersionFailedToReturn = true;
                    result.FirmwareSignalFailureMessage = "CloudHub IO did not respond.";
                }
            }
            catch (Exception e)
            {
                _logService.Error(e, "Failed to obtain firmware version result");
                result.CurrentVersionFailedToReturn = true;
                result.FirmwareSignalFailureMessage = "CloudHub IO did not respond.";
            }
        }

        private string? ParseVersion(string versionString)
        {
            // Only whole decimal numbers are accepted. Dotted text such as 1.2.3 fails TryParse
            // and gives null.
            if (int.TryParse(versionString, out var versionNumber))
            {
                // The decimal number is re-rendered in hex and right-aligned into eight
                // characters, then split into four two-character parts. For example 1638 is hex
                // 666, padded to 00000666, giving parts 00, 00, 06, 66 and version 0.0.6.66.
                var numChars = versionNumber.ToString("X").Reverse().ToArray();
                var zerosChar = "00000000".ToArray();
                for (var i = 0; i < numChars.Length; i++)
                {
                    // The check is zerosChar.Length < i, so a hex string longer than eight
                    // characters is not stopped here.
                    if (zerosChar.Length < i)
                    {
                        break;
                    }
                    zerosChar[i] = numChars[i];
                }
                // The padded characters are reversed back into reading order before they are split
                // into two-character parts.
                return ParseVersion(zerosChar.Reverse());
            }
            return null;
        }

        private string GetTargetFirmwareVersion()
        {
            // The required version comes from the firmware source provider, and an empty result is
            // treated by IsUpgradeRequired as a missing target.
            return FirmwareSourceProvider.GetRequiredFirmwareVersion();
        }

        protected async Task<FirmwareVersionCheckResult> IsUpgradeRequired(CancellationTokenSource cts, bool isPostInstall = false)
        {
            var result = new FirmwareVersionCheckResult();
            // Bootloader tracking is rebuilt on every check.
            _devicesInBootloaderMode.Clear();
            _logService.Info($"checking firmware version");

            var firmwareVersionOverride = _applicationSettingsCacheService.FirmwareSettings.OverrideFirmwareVersion;

            await GetMainCpuVersion(result, cts);

            if (cts.IsCancellationRequested)
            {
                // A cancelled run returns the partial result. Callers check the token before they
                // use it.
                return result;
            }

            if (!result.DeviceDetected || result.CurrentVersionFailedToReturn)
            {
                // The text Unknown is not a valid version. The handset check in
                // ConnectCloudHubService is guarded by CurrentVersionFailedToReturn, so it does
                // not parse this value.
                result.HardwareFirmwareVersion = "Unknown";
                return result;
            }

            if (result.HardwareFirmwareVersion == BootloaderVersionSentinel)
            {
                // The IO unit answered as a bootloader. This allows an upgrade even when a display
                // is closed.
                _devicesInBootloaderMode.Add(GetIODevice().Device);
            }

            _logService.Info("Cloudhub main CPU version is [" + result.HardwareFirmwareVersion + "] from hardware", Loggers.Session, Loggers.Usage);
            // The configured override replaces the reported version, but never after an install
            // and never for a unit in its bootloader.
            if (!string.IsNullOrEmpty(firmwareVersionOverride) && !isPostInstall && result.HardwareFirmwareVersion != BootloaderVersionSentinel)
            {
                _logService.Info("Cloudhub main CPU version is override to [" + firmwareVersionOverride + "] from .ini file");
                result.HardwareFirmwareVersion = firmwareVersionOverride;
            }

            result.RequiredFirmwareVersion = GetTargetFirmwareVersion();
            // An empty target version means the target could not be found, and upgrade stays
            // false.
            if (string.IsNullOrEmpty(result.RequiredFirmwareVersion))
            {
                result.TargetVersionFailedToReturn = true;
            }
            else
            {
                // Any version mismatch, IO or display, requires an upgrade.
                result.RequireUpgrade = result.HardwareFirmwareVersion != result.RequiredFirmwareVersion;

                // Displays are queried one at a time. Each can take up to its version-check
                // timeout.
                foreach (var displayDevice in GetDisplayDevices())
                {
                    if (cts.IsCancellationRequested)
                    {
                        return result;
                    }

                    // A closed display blocks the update unless some unit is in its bootloader. In
                    // that case the update is allowed so it can recover the hub.
                    if (!displayDevice.IsConnected)
                    {
                        if (_devicesInBootloaderMode.Any())
                        {
                            _logService.Warn($"Cloudhub {displayDevice.Device} is not connected while firmware component(s) are in bootloader mode " +
                                $"[{string.Join(", ", _devicesInBootloaderMode)}]; allowing user-approved firmware update to recover.");
                            result.RequireUpgrade = true;
                            continue;
                        }

                        _logService.Error($"Cloudhub {displayDevice.Device} is not connected; firmware update cannot start safely.");
                        result.CurrentVersionFailedToReturn = true;
                        result.FirmwareSignalFailureMessage =
                            "CloudHub " + FormatFirmwareComponentName(displayDevice.Device) + " did not respond.";
                        result.RequireUpgrade = false;
                        return result;
                    }

                    var firmwareVersion = await GetFirmwareVersionOfDeviceWithRetry(displayDevice,
                        new RegistrationInfoUsbPacket(DeviceComponent.COMPONENT_COMMAND_INTERFACE, RegistrationInfoTypes.FirmwareVersion),
                        cts);

                    _logService.Info($"Cloudhub {displayDevice.Device} version is [{firmwareVersion ?? "Unknown"}]");
                    // A silent display marks the check failed and clears the upgrade flag so no
                    // update starts.
                    if (firmwareVersion == null)
                    {
                        _logService.Error($"Cloudhub {displayDevice.Device} did not return firmware version or bootloader response; firmware update cannot start safely.");
                        result.CurrentVersionFailedToReturn = true;
                        result.FirmwareSignalFailureMessage =
                            "CloudHub " + FormatFirmwareComponentName(displayDevice.Device) + " did not respond.";
                        result.RequireUpgrade = false;
                        return result;
                    }
                    if (firmwareVersion == BootloaderVersionSentinel)
                    {
                        _devicesInBootloaderMode.Add(displayDevice.Device);
                    }

                    // The check is skipped once the upgrade flag is already set, but the remaining
                    // displays are still queried, so closed or silent ones are still caught.
                    if (!result.RequireUpgrade && firmwareVersion != result.RequiredFirmwareVersion)
                    {
                        _logService.Info($"Cloudhub {displayDevice.Device} version mismatch, requiring upgrade.");
                        result.RequireUpgrade = true;
                    }
                }
            }

            return result;
        }

        protected static string FormatFirmwareComponentName(VirtualDevice device)
        {
            // Used in the did-not-respond messages. Any other device falls back to its enum name.
            switch (device)
            {
                case VirtualDevice.IO:
                    return "IO";
                case VirtualDevice.DisplayOne:
                    return "Display 1";
                case VirtualDevice.DisplayTwo:
                    return "Display 2";
                default:
                    return device.ToString();
            }
        }

        public virtual void SendArbitraryCommand(ICloudHubDevice targetDevice, RegistrationCommandCodes command, RegistrationCommandCodesLcd lcdCommand)
        {
            // The base version sends nothing and only shows a warning. Subclasses that support
            // commands override it.
            _notificationService.Publish("Sending Commands to this device Not Supported", NotificationLevel.Warning, true);
        }

        public bool CanEnableKeepAlive => true;

        public virtual bool TryOpenForFirmwareUpgrade()
        {
            // The base version never opens for an upgrade. Subclasses that can do so override it.
            return false;
        }

        /// <summary>
        /// For example, 00000666 splits into 00, 00, 06 and 66, and int.Parse drops the leading
        /// zeros, which gives 0.0.6.66. Hex letters fail: 43981 becomes 0000ABCD, the part AB does
        /// not parse, and the result is null.
        /// </summary>
        private string ParseVersion(IEnumerable<char> versionChars)
        {
            var version = string.Join("", versionChars);
            var versionParts = SplitInParts(version, 2).ToArray();
            try
            {
                // Fewer than four parts or a non-numeric part throws and yields null, which the
                // caller treats as no version.
                return (new Version(int.Parse(versionParts[0]), int.Parse(versionParts[1]), int.Parse(versionParts[2]), int.Parse(versionParts[3]))).ToString();
            }
            catch (Exception e)
            {
                return null;
            }
        }

        private IEnumerable<string> SplitInParts(string s, int partLength)
        {
            // For example, with parts of 2, the text 12345 gives 12, 34 and 5, and the last part
            // is shorter. Parts are produced lazily as the caller enumerates.
            var i = 0;
            while (i < s.Length)
            {
                yield return s.Substring(i, Math.Min(partLength, s.Length - i));
                i += partLength;
            }
        }

        public UsbHubConnectionSpeed GetHubConnectionSpeed(
            int cloudHubHubVendorId,
            int cloudHubHubProductId,
            ILogService logService)
        {
            // Passes the caller's vendor id, product id and logger straight to the child-device
            // checker, with no logic of its own.
            return UsbChildDeviceChecker.GetHubConnectionSpeed(
                cloudHubHubVendorId,
                cloudHubHubProductId,
                logService
            );
        }
    }
}
