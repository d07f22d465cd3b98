/*
 * Holds the device-independent part of a CloudHub HID device. The constructor maps a VirtualDevice
 * to a fixed vendor and product ID pair. The class keeps connection, USB-presence and
 * last-open-error state that subclasses set. Subclasses supply the cancellable open, send, close
 * and dispose, and the timeout-based OpenAsync only wraps the cancellable one. Received data
 * reaches consumers through the Raise helpers, which report both whether any handler exists and
 * what it returned, while LogPacket checks a packet's length before writing one log line for it.
 */
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Device;
using C9CloudHub.Contracts.Packets;
using C9Logging.Contracts;
using DrameNix.Common.Concurrency;
using C9UsbLibrary.Events;
using C9UsbLibrary;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace C9CloudHub.Device
{
    /// <summary>
    /// Shared CloudHub HID transport (USB/TCP) and packet utilities. Concrete controls own open timing,
    /// read loops, and vendor handshakes.
    /// </summary>
    public abstract class CloudHubDeviceBase : ICloudHubDevice, IDisposable
    {
        protected readonly ILogService _logService;
        protected readonly ICloudHubDeviceController _controller;
        protected readonly ITaskFactory _taskFactory;
        protected IUsbPacketTransport? UsbDevice;

        /// <summary>
        /// Win32 error codes compared against LastOpenWin32Error so that an open failure can be
        /// flagged as the device being in use.
        /// </summary>
        private const int ErrorAccessDenied = 5;
        private const int ErrorSharingViolation = 32;

        private byte _currentSectorErasing;
        /// <summary>
        /// Counts the retries granted by RetryMemoryFailure since the last
        /// ResetMemoryFailureCounter.
        /// </summary>
        private int _memoryFailureCounter;
        public CloudHubDeviceBase(ILogService logService, ICloudHubDeviceController controller, VirtualDevice device, ITaskFactory taskFactory)
        {
            // Each supported device gets one fixed vendor/product pair, and any other enum value
            // throws before the injected services are stored.
            switch (device)
            {
                case VirtualDevice.DisplayOne:
                    ProductId = 771;
                    VendorId = 11394;
                    break;
                case VirtualDevice.DisplayTwo:
                    ProductId = 772;
                    VendorId = 11394;
                    break;
                case VirtualDevice.IO:
                    ProductId = 773;
                    VendorId = 11394;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(device), device, null);
            }

            _logService = logService;
            _controller = controller;
            _taskFactory = taskFactory;
            this.Device = device;
        }

        protected nint? Handle { get; set; }

        public event Func<DataReceivedArgs, bool>? DataReceived;

        public event Func<DataReceivedUsbPacket, bool>? StatusDataReceived;

        public event Action<CloudHubSettings.PlugEventCodes>? HandsetPlugChanged;

        /// <summary>
        /// Returns false when no handler is subscribed, so the caller can tell "nobody listened"
        /// from "a listener declined". Otherwise it returns true and reports through invokeHandled
        /// what the handler returned; with several subscribers, that is the last one's result.
        /// </summary>
        protected bool RaiseDataReceived(DataReceivedArgs args, out bool invokeHandled)
        {
            invokeHandled = false;
            if (DataReceived == null)
            {
                return false;
            }

            invokeHandled = DataReceived?.Invoke(args) ?? false;
            return true;
        }

        /// <summary>
        /// Returns true only when at least one handler was subscribed and invoked.
        /// </summary>
        protected bool RaiseHandsetPlugEvent(CloudHubSettings.PlugEventCodes args)
        {
            if (HandsetPlugChanged == null)
            {
                return false;
            }

            HandsetPlugChanged?.Invoke(args);
            return true;
        }

        /// <summary>
        /// Same contract as RaiseDataReceived, applied to status packets.
        /// </summary>
        protected bool RaiseStatusDataReceived(DataReceivedUsbPacket args, out bool handled)
        {
            handled = false;
            if (StatusDataReceived == null)
            {
                return false;
            }

            handled = StatusDataReceived?.Invoke(args) ?? false;
            return true;
        }

        public VirtualDevice Device { get; }

        public int VendorId { get; private set; }

        public int ProductId { get; private set; }

        public bool IsConnected { get; protected set; }

        public bool IsOnUsb { get; private set; }

        public int? LastOpenWin32Error { get; protected set; }

        public string? LastOpenErrorMessage { get; protected set; }

        public virtual string? ActiveTransportDescription => UsbDevice?.Description;

        /// <summary>
        /// True only when the last recorded open error is one of the two in-use codes; a null error
        /// yields false.
        /// </summary>
        public bool LastOpenFailedBecauseDeviceInUse =>
            LastOpenWin32Error == ErrorAccessDenied || LastOpenWin32Error == ErrorSharingViolation;

        /// <summary>
        /// Stores the value and hands it back, so a call can be used inline.
        /// </summary>
        public byte SetCurrentSectorErasing(byte value)
        {
            _currentSectorErasing = value;
            return _currentSectorErasing;
        }

        public byte GetCurrentSectorErasing()
        {
            return _currentSectorErasing;
        }

        /// <summary>
        /// Returns at once when already connected unless force is set. Otherwise it bounds the
        /// abstract cancellable open with a token that cancels after timeoutSeconds, so the default
        /// 10 gives a 10-second limit. The source is disposed once that open completes.
        /// </summary>
        public async Task OpenAsync(bool force = false, int timeoutSeconds = 10)
        {
            if (IsConnected && !force)
            {
                _logService.Trace($"CloudhubTrace=Cloudhub connection check. Cloudhub already connected.");
                return;
            }

            var timeSpan = TimeSpan.FromSeconds(timeoutSeconds);
            using var localCancellationTokenSource = new CancellationTokenSource();

            localCancellationTokenSource.CancelAfter(timeSpan);
            await OpenAsync(localCancellationTokenSource);
        }

        public abstract int OpenTimeoutSeconds { get; }

        public abstract int VersionCheckTimeoutSeconds { get; }

        public void UsbAdded()
        {
            IsOnUsb = true;
        }

        public void UsbRemoved()
        {
            IsOnUsb = false;
        }

        public void ResetMemoryFailureCounter()
        {
            _memoryFailureCounter = 0;
        }

        /// <summary>
        /// Grants up to four retries between resets: calls one to four increment the counter and
        /// return true, and the fifth returns false and leaves the counter at 4.
        /// </summary>
        public bool RetryMemoryFailure()
        {
            if (_memoryFailureCounter < 4)
            {
                _memoryFailureCounter++;
                return true;
            }

            return false;
        }

        public abstract Task OpenAsync(CancellationTokenSource cts);

        public abstract void SendToDevice(byte[] data);

        public abstract void Dispose();

        public abstract void Close();

        /// <summary>
        /// Writes at most one log line per packet and returns at the first matching case. A
        /// non-null intendedDevice is logged as an error whatever its value.
        /// </summary>
        protected void LogPacket(DataReceivedUsbPacket packet, int? intendedDevice = null)
        {
            if (packet.Data == null)
            {
                _logService.Error($"{Device}:Invalid Packet--No Data", Loggers.Cloudhub);
                return;
            }

            if (intendedDevice != null)
            {
                _logService.Error($"{Device}:Packet Not For This Device--Intended Target: {intendedDevice}--RawData:{string.Join<byte>(",", packet.Data)}", Loggers.Cloudhub);
                return;
            }

            // Every packet needs bytes 0 to 2, and status packets also need bytes 3 to 6, which
            // the status branch below reads.
            if (packet.Data.Length < 3 || (packet.Component == CloudHubSettings.DeviceComponent.COMPONENT_STATUS && packet.Data.Length < 7))
            {
                _logService.Error($"{Device}:Invalid Packet--RawData:{string.Join<byte>(",", packet.Data)}", Loggers.Cloudhub);
                return;
            }

            // Data[3] is read only when present, since only a 3-byte minimum was checked, so a
            // 3-byte Ready packet is logged.
            if (packet.Component == CloudHubSettings.DeviceComponent.Ready && packet.Data[2] == 127 && packet.Data.Length > 3 && packet.Data[3] == 0)
            {
                return;
            }

            // On DisplayTwo a TouchScreen component is relabeled Audio before the status check;
            // the logged component name still comes from Data[1].
            if (packet.Component == CloudHubSettings.DeviceComponent.TouchScreen && Device == VirtualDevice.DisplayTwo)
            {
                packet.Component = CloudHubSettings.DeviceComponent.Audio;
            }

            if (packet.Component == CloudHubSettings.DeviceComponent.COMPONENT_STATUS)
            {
                // Bytes 3 to 6 form a 32-bit status value in the platform byte order, so on a
                // little-endian machine the bytes 1,0,0,0 read as 1.
                var value = BitConverter.ToUInt32(
                    [packet.Data[3], packet.Data[4], packet.Data[5], packet.Data[6]],
                    0);
                _logService.Info($"{Device}:{(CloudHubSettings.DeviceComponent)packet.Data[1]}:{(CloudHubSettings.GlobalStatus)value}--RawData:{string.Join<byte>(",", packet.Data)}", Loggers.Cloudhub);
                return;
            }

            _logService.Info($"{Device}:{(CloudHubSettings.DeviceComponent)packet.Data[1]}--RawData:{string.Join<byte>(",", packet.Data)}", Loggers.Cloudhub);
        }
    }
}
