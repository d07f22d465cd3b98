/*
 * Holds what the HID and bulk transports share: the vendor and product ids, the device state and
 * the events. Each subclass supplies only its kind, its report length and whether reports carry an
 * id prefix. Sending depends on DeviceFound, which OpenAsync clears before reporting false, and
 * which removal and Dispose also clear. Subclasses raise DataReceived and DeviceRemoved through
 * the protected helpers.
 */
using C9Logging.Contracts;
using C9UsbLibrary.Events;
using System;
using System.Threading.Tasks;

namespace C9UsbLibrary
{
    /// <summary>
    /// Shared part of the packet transports. The device link under it is a stand-in that finds no
    /// device: opening reports the device as not found, and sending fails.
    /// </summary>
    public abstract class UsbPacketTransportBase : IUsbPacketTransport
    {
        protected readonly ILogService LogService;

        protected UsbPacketTransportBase(ILogService logService, int vendorId, int productId)
        {
            LogService = logService;
            VendorId = vendorId;
            ProductId = productId;
        }

        public event EventHandler<DataReceivedArgs> DataReceived;
        public event EventHandler DeviceRemoved;
        public event EventHandler DataSend;

        public int VendorId { get; }
        public int ProductId { get; }
        public abstract UsbTransportKind Kind { get; }
        /// <summary>
        /// For a HID transport with vendor 11394 and product 771, this reads "Hid VID=11394
        /// PID=771".
        /// </summary>
        public string Description => $"{Kind} VID={VendorId} PID={ProductId}";
        public abstract int PacketLength { get; }
        public abstract bool HasReportIdPrefix { get; }
        public bool DeviceFound { get; private set; }
        public int? LastOpenWin32Error { get; private set; }
        public string LastOpenErrorMessage { get; private set; }

        public Task<bool> OpenAsync(nint? windowHandle)
        {
            DeviceFound = false;
            return Task.FromResult(false);
        }

        /// <summary>
        /// While DeviceFound is false this returns false and raises nothing; once it is true, each
        /// call raises DataSend and returns true.
        /// </summary>
        public bool TrySendData(byte[] data)
        {
            if (!DeviceFound)
            {
                return false;
            }

            DataSend?.Invoke(this, EventArgs.Empty);
            return true;
        }

        /// <summary>
        /// Forwards to TrySendData, so both methods give the same result for the same state.
        /// </summary>
        public bool BeginSendData(byte[] data)
        {
            return TrySendData(data);
        }

        protected void OnDataReceived(byte[] data)
        {
            DataReceived?.Invoke(this, new DataReceivedArgs(data));
        }

        protected void OnDeviceRemoved()
        {
            // The flag is cleared before the handlers run, so a handler that tries to send gets
            // false.
            DeviceFound = false;
            DeviceRemoved?.Invoke(this, EventArgs.Empty);
        }

        public virtual void Dispose()
        {
            DeviceFound = false;
        }
    }
}
