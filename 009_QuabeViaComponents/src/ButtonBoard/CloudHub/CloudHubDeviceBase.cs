/*
 * Shared base for the cloud hub's USB HID devices, one instance per virtual device, with product
 * and vendor ids fixed by which device it stands for. Subclasses do the actual open, send and
 * close. They report incoming data through the protected Raise methods, which tell them whether a
 * handler was attached and whether it handled the data. The base also keeps USB presence, the
 * sector being erased and a retry budget for memory failures. It formats received packets for the
 * log.
 */
namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    using System;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using C9UsbLibrary;
    using C9UsbLibrary.Events;
    using DrameNix.Common.DialPadState.CloudHub;
    using DrameNix.Common.DialPadState.CloudHub.Packet;
    using DrameNix.Common.Concurrency;
    using DrameNix.Contracts;
    using C9Logging.Contracts;

    public abstract class CloudHubDeviceBase : ICloudHubDevice, IDisposable
    {
        protected readonly ILogService _logService;
        protected readonly ICloudHubDeviceController _controller;
        protected readonly ITaskFactory _taskFactory;

        protected UsbHidPort UsbDevice;

        private byte _currentSectorErasing;
        private int _memoryFailureCounter;

        /// <summary>
        /// Only the three listed devices are accepted; any other value throws before any field is
        /// set.
        /// </summary>
        public CloudHubDeviceBase(ILogService logService, ICloudHubDeviceController controller, VirtualDevice device, ITaskFactory taskFactory)
        {
            switch (device)
            {
                case VirtualDevice.CloudHubDisplay:
                    this.ProductId = 771;
                    this.VendorId = 11394;
                    break;
                case VirtualDevice.Cd:
                    this.ProductId = 772;
                    this.VendorId = 11394;
                    break;
                case VirtualDevice.TouchPanel:
                    this.ProductId = 773;
                    this.VendorId = 11394;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(device), device, null);
            }

            this._logService = logService;
            this._controller = controller;
            this._taskFactory = taskFactory;
            this.Device = device;
        }

        /// <summary>
        /// Handlers return whether they handled the data. With several handlers attached, the raise
        /// methods report the result of the last one.
        /// </summary>
        public event Func<DataReceivedArgs, bool> DataReceived;
        public event Func<DataReceivedUsbPacket, bool> StatusDataReceived;
        public event Action<CloudHubSettings.PlugEventCodes> HandsetPlugChanged;

        protected IntPtr? Handle { get; set; }

        protected bool RaiseDataReceived(DataReceivedArgs args, out bool invokeHandled)
        {
            invokeHandled = false;

            // The delegate is copied to a local before the null check, so a handler removed in
            // between cannot lead to invoking null.
            var dataReceived = this.DataReceived;
            if (dataReceived != null)
            {
                // The return value says whether a handler was attached, and invokeHandled says
                // whether it claimed the data; with no handler both are false.
                invokeHandled = dataReceived?.Invoke(args) ?? false;
                return true;
            }

            return false;
        }

        protected bool RaiseHandsetPlugEvent(CloudHubSettings.PlugEventCodes args)
        {
            // Plug events carry no handled result; the return value only says whether a handler
            // was attached.
            var statusDataReceived = this.HandsetPlugChanged;
            if (statusDataReceived != null)
            {
                statusDataReceived?.Invoke(args);
                return true;
            }

            return false;
        }

        protected bool RaiseStatusDataReceived(DataReceivedUsbPacket args, out bool handled)
        {
            handled = false;

            var statusDataReceived = this.StatusDataReceived;
            if (statusDataReceived != null)
            {
                handled = statusDataReceived?.Invoke(args) ?? false;
                return true;
            }

            return false;
        }

        public VirtualDevice Device { get; }
        public int VendorId { get; private set; }
        public int ProductId { get; private set; }
        public bool IsConnected { get; protected set; }
        /// <summary>
        /// Tracks USB presence through UsbAdded and UsbRemoved, separately from IsConnected, which
        /// subclasses set.
        /// </summary>
        public bool IsOnUsb { get; private set; }

        public abstract int OpenTimeoutSeconds { get; }
        public abstract int VersionCheckTimeoutSeconds { get; }


        public byte SetCurrentSectorErasing(byte value)
        {
            // Returns the value just stored, so a caller can set and read it in one call.
            this._currentSectorErasing = value;
            return this._currentSectorErasing;
        }

        public byte GetCurrentSectorErasing()
        {
            return this._currentSectorErasing;
        }

        public async Task OpenAsync(bool force = false, int timeoutSeconds = 10)
        {
            // A connected device is left alone unless force is set, in which case it is opened
            // again.
            if (this.IsConnected && !force)
            {
                this._logService.Trace($"CloudhubTrace=Cloudhub connection check. Cloudhub already connected.");
                return;
            }

            var timeout = TimeSpan.FromSeconds(timeoutSeconds);
            using (var localCancellationTokenSource = new CancellationTokenSource())
            {
                // The token source cancels itself after timeoutSeconds and is disposed once the
                // subclass's open finishes or throws. Example: with the default, the subclass gets
                // ten seconds.
                localCancellationTokenSource.CancelAfter(timeout);
                await this.OpenAsync(localCancellationTokenSource);
            }
        }

        public abstract Task OpenAsync(CancellationTokenSource cts);

        public void UsbAdded()
        {
            this.IsOnUsb = true;
        }

        public void UsbRemoved()
        {
            this.IsOnUsb = false;
        }

        public void ResetMemoryFailureCounter()
        {
            this._memoryFailureCounter = 0;
        }

        public bool RetryMemoryFailure()
        {
            // After a reset this allows four retries. Calls one to four raise the counter to 4 and
            // return true, and the fifth and later calls return false until
            // ResetMemoryFailureCounter.
            if (this._memoryFailureCounter < 4)
            {
                this._memoryFailureCounter++;
                return true;
            }

            return false;
        }

        protected void LogPacket(DataReceivedUsbPacket packet, int? intendedDevice = null)
        {
            // The checks run in order, and each failing check logs an error and returns: no data,
            // a packet meant for another device, or a packet too short to read.
            if (packet.Data == null)
            {
                this._logService.Error($"{Device}:Invalid Packet--No Data", Loggers.CloudHub);
                return;
            }

            // A packet with an intended target is logged as misrouted with its raw bytes and is
            // not decoded further.
            if (intendedDevice != null)
            {
                this._logService.Error($"{Device}:Packet Not For This Device--Intended Target: {intendedDevice}--RawData:{string.Join(",", packet.Data)}", Loggers.CloudHub);
                return;
            }

            // At least three bytes are needed to read Data[1] and Data[2]. A status packet needs
            // seven because bytes 3 to 6 hold its status value.
            if (packet.Data.Length < 3 || (packet.Component == CloudHubSettings.DeviceComponent.Status && packet.Data.Length < 7))
            {
                this._logService.Error($"{Device}:Invalid Packet--RawData:{string.Join(",", packet.Data)}", Loggers.CloudHub);
                return;
            }

            // Self-test packets with bytes 2 and 3 equal to 127 and 0 are dropped without logging.
            // Data[3] is read only when present, so a self-test packet of exactly three bytes is logged.
            if (packet.Component == CloudHubSettings.DeviceComponent.SelfTest && packet.Data[2] == 127 &&
                packet.Data.Length > 3 && packet.Data[3] == 0)
            {
                return;
            }

            if (packet.Component == CloudHubSettings.DeviceComponent.Firmware && this.Device == VirtualDevice.TouchPanel)
            {
                packet.Component = CloudHubSettings.DeviceComponent.Firmware;
            }

            if (packet.Component == CloudHubSettings.DeviceComponent.Status)
            {
                // The four bytes are read in the machine's byte order as one unsigned value. That
                // value is logged as a GlobalStatus name, next to the component named by byte 1.
                var value = BitConverter.ToUInt32(new[] { packet.Data[3], packet.Data[4], packet.Data[5], packet.Data[6] }, 0);
                this._logService.Info($"{Device}:{(CloudHubSettings.DeviceComponent)packet.Data[1]}:{(CloudHubSettings.GlobalStatus)value}--RawData:{string.Join(",", packet.Data)}", Loggers.CloudHub);
            }
            else
            {
                this._logService.Info($"{Device}:{(CloudHubSettings.DeviceComponent)packet.Data[1]}--RawData:{string.Join(",", packet.Data)}", Loggers.CloudHub);
            }
        }

        public abstract void SendToDevice(byte[] data);
        public abstract void Dispose();
        public abstract void Close();
    }
}
